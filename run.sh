#!/usr/bin/env bash
# Builds everything, starts the stand-ins (back-end and serial devices, see stubs/) and the touch
# program under Mono. Without a display it starts Xvfb on :99 (watch it with a VNC or a screenshot).
set -e
cd "$(dirname "$0")"
dotnet build touch.sln -v q -nologo
preload=$(bash stubs/start.sh)
if [ -z "${DISPLAY:-}" ]; then
  Xvfb :99 -screen 0 1920x1080x24 >/dev/null 2>&1 &
  export DISPLAY=:99
  for i in $(seq 50); do [ -e /tmp/.X11-unix/X99 ] && break; sleep 0.1; done
fi
cd touch/bin/Debug/net48
MONO_IOMAP=all LD_PRELOAD="$preload" exec mono touch.exe
