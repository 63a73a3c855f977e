#!/bin/sh
# Serves host/ (the page holding the dialog) on port $PORT (8080 by default): lays out host/bin from
# the build output (bin/Debug) and the server stand-in (Server.cs, see there why not xsp4), then runs it.
# Build first: dotnet build DevExpress.Web.ASPxRichEdit.Forms.csproj
set -e
cd "$(dirname "$0")"
mkdir -p host/bin
cp bin/Debug/*.dll host/bin/
mcs -nologo -out:host/bin/Server.exe -r:System.Web Server.cs
exec mono host/bin/Server.exe --root host --port "${PORT:-8080}"
