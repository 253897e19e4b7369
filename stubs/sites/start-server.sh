# Sourced by start.sh and test.sh: starts the site stand-in (server.py) on free loopback ports and
# points the browser's host names at it through WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS.
#   . stubs/sites/start-server.sh [data file]    -> SITES_PID, SITES_HTTPS_PORT, SITES_HTTP_PORT
sites_log=$(mktemp)
python3 -u "$(dirname "${BASH_SOURCE[0]}")/server.py" --https-port 0 --http-port 0 ${1:+--data "$1"} > "$sites_log" 2>&1 &
SITES_PID=$!
for _ in $(seq 100); do grep -q "^https on" "$sites_log" && break; sleep 0.1; done
SITES_HTTPS_PORT=$(sed -n 's/^https on 127.0.0.1:\([0-9]*\),.*/\1/p' "$sites_log")
SITES_HTTP_PORT=$(sed -n 's/.*http (images) on 127.0.0.1:\([0-9]*\),.*/\1/p' "$sites_log")
[ -n "$SITES_HTTPS_PORT" ] || { cat "$sites_log" >&2; return 1; }
rules=""
for host in jp.mercari.com paypayfleamarket.yahoo.co.jp fril.jp item.fril.jp www.google.com; do
    rules="$rules${rules:+,}MAP $host 127.0.0.1:$SITES_HTTPS_PORT"
done
export WEBVIEW2_ADDITIONAL_BROWSER_ARGUMENTS="--host-resolver-rules=\"$rules\" --ignore-certificate-errors"
