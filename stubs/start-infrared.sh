#!/usr/bin/env bash
# Starts the infrared device stand-in for one device of a device data file: socat makes a
# pseudo-terminal pair, one end linked as COM<n> in the current folder (the tool's working
# folder, where Mono's SerialPort opens COM<n> and the WMI stand-in finds it), the other end
# linked as .COM<n>-device, which the stand-in opens. Stops both with Ctrl+C.
# Usage: bash stubs/start-infrared.sh <device tag> [COM<n>] [device data file]
set -eu
here="$(cd "$(dirname "$0")" && pwd)"
tag="$1"; port="${2:-COM3}"; data="${3:-$here/devices.txt}"
socat pty,raw,echo=0,link="$port" pty,raw,echo=0,link=".$port-device" &
socat_pid=$!
trap 'kill $socat_pid 2>/dev/null; rm -f "$port" ".$port-device"' EXIT
for _ in $(seq 50); do [ -e ".$port-device" ] && [ -e "$port" ] && break; sleep 0.1; done
mono "$here/InfraredStandIn/bin/Debug/net48/InfraredStandIn.exe" "$data" "$tag" ".$port-device"
