#!/usr/bin/env bash
# Serves SITE at http://127.0.0.1:PORT/ with nginx in front of fastcgi-mono-server4, until stopped.
# Usage: host/host.sh SITE PORT
set -e
site=$(cd "$1" && pwd)
run=$(mktemp -d)
sed -e "s|@SITE@|$site|g" -e "s|@PORT@|$2|g" -e "s|@RUN@|$run|g" "$(dirname "$0")/nginx.conf" > "$run/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$run"' EXIT
fastcgi-mono-server4 /applications=/:"$site" /socket=unix:"$run/fastcgi.sock" &
nginx -p "$run" -c "$run/nginx.conf" -g 'daemon off;' &
wait -n
