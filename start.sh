#!/usr/bin/env bash
# Builds site/bin/xmls.dll, then serves site/ at http://127.0.0.1:8080/ until stopped (Ctrl+C).
set -e
cd "$(dirname "$0")"
dotnet build xmls -nologo -v q
echo "XMLS tools: http://127.0.0.1:8080/tools/default.aspx"
exec host/host.sh site 8080
