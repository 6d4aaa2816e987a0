#!/usr/bin/env bash
# Starts the stand-ins the touch program talks to: the back-end on 127.0.0.1:8088 and the two
# serial devices over socat pseudo-terminals in /tmp/touch-devices. Lines written to
# /tmp/touch-devices/device.in set the devices' values ("length 12.34", "weight 5.6").
# Usage: stubs/start.sh  (after the build); prints the LD_PRELOAD library to use.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
dir=/tmp/touch-devices
pkill -f "$dir/" 2>/dev/null || true
mkdir -p "$dir"
gcc -shared -fPIC -o "$dir/libmodemlines.so" "$root/stubs/devices/modemlines.c" -ldl
rm -f "$dir/backend.db"
nohup dotnet "$root/stubs/backend/bin/Debug/net10.0/Backend.dll" --urls http://127.0.0.1:8088 --db "$dir/backend.db" > "$dir/backend.log" 2>&1 &
for name in counter scale; do
  nohup socat pty,raw,echo=0,link="$dir/$name" pty,raw,echo=0,link="$dir/$name-device" > "$dir/socat-$name.log" 2>&1 &
done
: > "$dir/device.in"
for i in $(seq 50); do [ -e "$dir/counter-device" ] && [ -e "$dir/scale-device" ] && break; sleep 0.1; done
nohup bash -c "tail -n +1 -F '$dir/device.in' | dotnet '$root/stubs/devices/bin/Debug/net10.0/Devices.dll' '$dir/counter-device' '$dir/scale-device'" > "$dir/devices.log" 2>&1 &
for i in $(seq 100); do curl -s -o /dev/null http://127.0.0.1:8088/wms2/touch/getVersion && break; sleep 0.2; done
echo "$dir/libmodemlines.so"
