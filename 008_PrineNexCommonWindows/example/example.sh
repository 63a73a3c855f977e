#!/bin/sh
# Compiles and runs Example.cs against the built PrineNex.Common.Windows (build the solution first).
# Run under Xvfb: xvfb-run -a 008_PrineNexCommonWindows/example/example.sh [--png file.png]
set -e
cd "$(dirname "$0")"
bin=../bin/Debug
mcs -nologo -out:$bin/Example.exe -r:System.Windows.Forms.dll -r:System.Drawing.dll \
    -r:$bin/PrineNex.Common.dll -r:$bin/PrineNex.Common.Windows.dll -r:$bin/DevExpress.dll Example.cs
exec mono $bin/Example.exe "$@"
