#!/usr/bin/env bash
# Builds, starts the site stand-in and the program on the current DISPLAY (e.g. under Xvfb).
# The program keeps its setting.json, tabData.dat and NoticeImage/ in run/; its sound goes to
# the sound device stand-in (stubs/sound).
set -euo pipefail
cd "$(dirname "$0")"
bash install.sh
. stubs/sites/start-server.sh
trap 'kill $SITES_PID' EXIT
export ALSA_CONFIG_PATH="/usr/share/alsa/alsa.conf:$(pwd)/stubs/sound/asound.conf"
mkdir -p run
cd run
mono ../src/WatchBrowser/bin/Debug/net48/WatchBrowser.exe
