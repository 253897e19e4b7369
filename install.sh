#!/usr/bin/env bash
# Installs what the program, its stand-ins and its tests need on a new Debian machine
# (apt packages; NuGet packages come with dotnet's restore), then builds.
set -euo pipefail
cd "$(dirname "$0")"
packages="mono-complete xvfb xauth chromium fonts-droid-fallback xdg-utils openssl gcc libasound2"
missing=$(for p in $packages; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
dotnet build -nologo -v q -clp:ErrorsOnly "${1:-src/WatchBrowser/WatchBrowser.csproj}"
