#!/bin/sh
# Serves an ASP.NET site folder on port $PORT (8080 by default) with the host stand-in Server.cs (see
# there why not xsp4): lays out SITE/bin from the given bin folders (their assemblies, .config files
# and native stand-in libraries), builds Server.cs into SITE/bin/Server.exe, then runs it until killed.
# Usage: stubs/AspNetHost/serve.sh SITE [BIN...]     (build the parts first: dotnet build)
set -e
if [ $# -lt 1 ]; then
    echo "usage: $0 SITE [BIN...]" >&2
    exit 2
fi
here=$(cd "$(dirname "$0")" && pwd)
site=$1
shift
mkdir -p "$site/bin"
for bin in "$@"; do
    for file in "$bin"/*.dll "$bin"/*.dll.config "$bin"/*.so; do
        if [ -f "$file" ]; then
            cp "$file" "$site/bin/"
        fi
    done
done
if [ ! "$site/bin/Server.exe" -nt "$here/Server.cs" ]; then
    mcs -nologo -out:"$site/bin/Server.exe" -r:System.Web "$here/Server.cs"
fi
exec mono "$site/bin/Server.exe" --root "$site" --port "${PORT:-8080}"
