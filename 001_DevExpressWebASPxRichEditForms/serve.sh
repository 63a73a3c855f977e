#!/bin/sh
# Serves host/ (the page holding the dialog) on port $PORT (8080 by default) with the shared ASP.NET
# host stand-in, stubs/AspNetHost/serve.sh, which lays out host/bin from the build output (bin/Debug).
# Build first: dotnet build DevExpress.Web.ASPxRichEdit.Forms.csproj
set -e
cd "$(dirname "$0")"
exec ../stubs/AspNetHost/serve.sh host bin/Debug
