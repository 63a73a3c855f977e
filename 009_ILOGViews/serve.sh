#!/bin/sh
# Serves site/ (the page holding the web TreeTable) on port $PORT (8080 by default) with the shared
# ASP.NET host stand-in, stubs/AspNetHost/serve.sh, which lays out site/bin from the build output
# (bin/Debug). The table is a WinForms control drawn to an image: run under a display (xvfb-run -a).
# Build first: dotnet build ILOG.Views.csproj
set -e
cd "$(dirname "$0")"
exec ../stubs/AspNetHost/serve.sh site bin/Debug
