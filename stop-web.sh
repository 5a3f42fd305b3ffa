#!/bin/bash
# Stops the web console that start-web.sh started (same SITE_ROOT / STATE_DIR settings).
root="$(cd "$(dirname "$0")" && pwd)"
site="${SITE_ROOT:-$root/web}"
state="${STATE_DIR:-$site/../.run}"
for p in nginx fastcgi; do
  [ -f "$state/$p.pid" ] && kill "$(cat "$state/$p.pid")" 2>/dev/null
  rm -f "$state/$p.pid"
done
exit 0
