#!/bin/sh
# Runs the tests area by area, each in its own test process: WinForms on Mono keeps one X11
# driver per process, and windows left by one area's tests can block another area's.
# Run from the repository root after `dotnet build PrineNex.sln`, under xvfb-run.
set -e
for area in Common SharePoint Gantt ILOGViews RichEditForms FilterEditor WebSqlClient GarraToData TorvaNo Setup ReportService Windows WindowsGrid WindowsGantt WindowsOutlook; do
  echo "== $area"
  dotnet test tests/PrineNex.Tests/PrineNex.Tests.csproj --no-build --filter "FullyQualifiedName~PrineNex.Tests.$area." "$@"
done
