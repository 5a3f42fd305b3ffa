#!/bin/bash
# Stops the web console that start-web.sh started (same SITE_ROOT / STATE_DIR settings) and waits
# until both processes have ended, so that a start right after finds the ports free.
root="$(cd "$(dirname "$0")" && pwd)"
site="${SITE_ROOT:-$root/web}"
state="${STATE_DIR:-$site/../.run}"
for p in nginx fastcgi; do
  pid="$(cat "$state/$p.pid" 2>/dev/null)" || continue
  kill "$pid" 2>/dev/null
  for i in $(seq 300); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
  rm -f "$state/$p.pid"
done
exit 0
