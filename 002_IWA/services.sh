#!/bin/sh
# Starts or stops the services "GarraTo Reporting" and "GarraTo Notification" of the built
# IWA.WindowsServices.exe (the file name 003's installer installs) under mono-service, the service
# host here (one process per service: mono-service runs one service of a program). Lock files and
# each service's event log go to $GARRATO_RUN (default /tmp/garrato).
#   002_IWA/services.sh start|stop [Debug|Release]
cd "$(dirname "$0")/bin/${2:-Debug}" || exit 1
run=${GARRATO_RUN:-/tmp/garrato}
mkdir -p "$run"
case "$1" in
  start)
    for name in "GarraTo Reporting" "GarraTo Notification"; do
      id=$(echo "$name" | tr ' ' '_')
      MONO_IOMAP=all MONO_EVENTLOG_TYPE="local:$run/eventlog/$id" \
        nohup mono /usr/lib/mono/4.5/mono-service.exe "-l:$run/$id.lock" "-n:$name" IWA.WindowsServices.exe >/dev/null 2>&1 &
    done
    ;;
  stop)
    for lock in "$run"/*.lock; do
      [ -f "$lock" ] && kill "$(cat "$lock")"
    done
    ;;
  *)
    echo "usage: $0 start|stop [Debug|Release]" >&2
    exit 1
    ;;
esac
