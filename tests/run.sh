#!/usr/bin/env bash
# Builds everything and runs all tests: starts Xvfb (when there is no display) and the stand-ins
# of stubs/ (back-end, serial devices), runs the xunit tests under Mono, then stops the stand-ins.
set -e
cd "$(dirname "$0")/.."
dotnet build touch.sln -v q -nologo
preload=$(bash stubs/start.sh)
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :98 -screen 0 1920x1080x24 >/dev/null 2>&1 &
  xvfb=$!
  export DISPLAY=:98
  for i in $(seq 50); do [ -e /tmp/.X11-unix/X98 ] && break; sleep 0.1; done
fi
status=0
MONO_IOMAP=all LD_PRELOAD="$preload" dotnet test touch.sln --no-build || status=$?
pkill -f /tmp/touch-devices/ || true
[ -n "${xvfb:-}" ] && kill "$xvfb" || true
exit $status
