#!/usr/bin/env bash
# Builds everything and runs the tests under Xvfb and Mono (xunit.runner.console 2.9.3), with the
# site stand-in serving a copy of the tests' data. The last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
root=$(pwd)
bash install.sh tests/WatchBrowser.Tests/WatchBrowser.Tests.csproj || { echo "0 passed, 1 failed"; exit 1; }
work=$(mktemp -d)
cp tests/WatchBrowser.Tests/sites.json "$work/sites.json"
. stubs/sites/start-server.sh "$work/sites.json" || { echo "0 passed, 1 failed"; exit 1; }
trap 'kill $SITES_PID; rm -rf "$work"' EXIT
export SITES_DATA="$work/sites.json"
# The system's browser command: the tests record what the program hands it instead of opening it.
mkdir "$work/bin"
printf '#!/bin/sh\necho "$*" >> "%s/xdg-open.log"\n' "$work" > "$work/bin/xdg-open"
chmod +x "$work/bin/xdg-open"
export PATH="$work/bin:$PATH" XDG_OPEN_LOG="$work/xdg-open.log"
export LD_LIBRARY_PATH="$root/src/WatchBrowser/bin/Debug/net48"
# The sound device stand-in (stubs/sound): ALSA's default PCM is its null device.
export ALSA_CONFIG_PATH="/usr/share/alsa/alsa.conf:$root/stubs/sound/asound.conf"
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cd "$work"
xvfb-run -a -s "-screen 0 1400x900x24" mono "$runner" "$root/tests/WatchBrowser.Tests/bin/Debug/net48/WatchBrowser.Tests.dll" \
    -noappdomain -parallel none -noshadow 2>&1 | tee "$work/out.txt"
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$work/out.txt" | tail -n 1)
if [ -z "$summary" ]; then
    echo "0 passed, 1 failed"
    exit 1
fi
count() { echo "$summary" | sed -E "s/.*$1: ([0-9]+).*/\1/"; }
total=$(count Total); errors=$(count Errors); failed=$(count Failed); skipped=$(count Skipped)
echo "$((total - errors - failed - skipped)) passed, $((errors + failed)) failed"
[ "$((errors + failed))" -eq 0 ]
