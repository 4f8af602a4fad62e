#!/usr/bin/env bash
# Builds site/bin/xmls.dll, starts the SQL Server stand-in on 127.0.0.1:14330 (databases in
# stubs/data/), then serves site/ at http://127.0.0.1:8080/ until stopped (Ctrl+C).
set -e
cd "$(dirname "$0")"
dotnet build xmls -nologo -v q
python3 stubs/tds_server.py 14330 stubs/data &
echo "SQL Server stand-in: 127.0.0.1,14330"
echo "XMLS tools: http://127.0.0.1:8080/tools/default.aspx"
exec host/host.sh site 8080
