#!/bin/sh
# Starts one edition of Evvador (Standard or Professional) with its stand-ins from stubs/:
# builds if needed, starts the web stand-in, and runs the program under Mono with http_proxy
# pointing at the stand-in. Usage: ./start.sh [Standard|Professional]
set -e
cd "$(dirname "$0")"
EDITION=${1:-Standard}
if ! command -v mono >/dev/null || ! command -v xdg-open >/dev/null || ! command -v wget >/dev/null; then
    apt-get update && apt-get install -y mono-devel xvfb xauth x11-apps imagemagick xdotool xdg-utils wget
fi
dotnet build Evvador.sln -v q -nologo >/dev/null
PORT=${EVVADOR_WEB_PORT:-8089}
export EVVADOR_WEB_PORT=$PORT
LOG=${TMPDIR:-/tmp}/evvador-web.log
mono stubs/Web/bin/Debug/Evvador.Web.exe >"$LOG" 2>&1 &
WEB=$!
trap 'kill $WEB 2>/dev/null' EXIT INT TERM
sleep 1
# The phone stand-in's serving cell, unless a tester has set one (stubs/Phone/README.md).
PHONE=${EVVADOR_PHONE:-$HOME/.config/Phone}
mkdir -p "$PHONE"
[ -f "$PHONE/cell.txt" ] || printf 'country=310\nnetwork=410\narea=7033\ncell=10101\n' >"$PHONE/cell.txt"
export http_proxy=http://127.0.0.1:$PORT
# The browser that xdg-open starts for an OAuth authorize page stands in for the user who approves:
# it signs in to the web stand-in as alice (the program's own account) and fetches the page.
export BROWSER="wget -q -O /dev/null --user=alice --password=wonderland"
export MONO_IOMAP=all
mono Evvador.WindowsMobile6.$EDITION/bin/Debug/Evvador.$EDITION.exe
