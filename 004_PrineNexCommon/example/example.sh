#!/bin/sh
# Compiles and runs Example.cs against the built PrineNex.Common (build the solution first).
set -e
cd "$(dirname "$0")"
bin=../bin/Debug
mcs -nologo -out:$bin/Example.exe -r:$bin/PrineNex.Common.dll Example.cs
exec mono $bin/Example.exe
