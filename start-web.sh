#!/bin/bash
# Starts the web console on 127.0.0.1: builds it if needed, creates the database from
# web/App_Data/schema.sql when the file is missing (with this machine as its scanning server), then runs fastcgi-mono-server4 behind nginx.
# Settings (environment): PORT (8080), FCGI_PORT (PORT+1000), SITE_ROOT (web/), STATE_DIR (SITE_ROOT/../.run).
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
site="$(cd "${SITE_ROOT:-$root/web}" && pwd)"
port="${PORT:-8080}"
fcgi_port="${FCGI_PORT:-$((port + 1000))}"
state="${STATE_DIR:-$site/../.run}"
mkdir -p "$state"
state="$(cd "$state" && pwd)"
export MONO_IOMAP=all

[ -f "$root/web/bin/GARTATRO.dll" ] || bash "$root/build.sh"
db="$site/App_Data/ralvorix.sdf"
if [ -f "$site/App_Data/schema.sql" ] && [ ! -f "$db" ]; then
  sqlite3 "$db" < "$site/App_Data/schema.sql"
  # This machine is the scanning server, as the scanning service's setup registers it.
  sqlite3 "$db" "INSERT INTO tsysASServers (Servername) VALUES ('$(hostname)')"
fi

fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:"$fcgi_port" \
  > "$state/fastcgi.log" 2>&1 &
echo $! > "$state/fastcgi.pid"
for i in $(seq 60); do (echo > /dev/tcp/127.0.0.1/"$fcgi_port") 2>/dev/null && break; sleep 1; done
sed -e "s|@STATE@|$state|g" -e "s|@PORT@|$port|g" -e "s|@FCGI_PORT@|$fcgi_port|g" -e "s|@SITE@|$site|g" \
  "$root/host/nginx.conf" > "$state/nginx.conf"
nginx -c "$state/nginx.conf" -p "$state" 2>/dev/null
echo "web console: http://127.0.0.1:$port/ (stop with stop-web.sh)"
