#!/bin/sh
# Compiles and runs Example.cs against the built PrineNex.Common.WebSqlClient (build the solution
# first, and start the web server's stand-in, stubs/WebSqlServer, as the README says).
set -e
cd "$(dirname "$0")"
bin=../bin/Debug
mcs -nologo -out:$bin/Example.exe -r:System.Data.dll -r:$bin/PrineNex.Common.WebSqlClient.dll Example.cs
cp Example.exe.config $bin/
exec mono $bin/Example.exe "$@"
