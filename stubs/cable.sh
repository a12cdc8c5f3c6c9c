#!/usr/bin/env bash
# Radio cable stand-in, part 1 of 2 (part 2 is ptyshim.c): a socat pty pair whose program
# end is /dev/ttyUSB9 and whose radio end is $RADIO_PORT, with the shim preloaded into the
# Mono runs that use it.
#   bash stubs/cable.sh test                      build and run the tests on the cable
#   bash stubs/cable.sh start [radio options]     build, start the radio stand-in and the program
# Radio options: --model A01-PMW --version V1.00 --band 0 --key XY@16
set -euo pipefail
cd "$(dirname "$0")/.."
export RADIO_PORT=/tmp/cps-radio
mkdir -p stubs/bin
gcc -shared -fPIC -o stubs/bin/ptyshim.so stubs/ptyshim.c -ldl
shim=$PWD/stubs/bin/ptyshim.so
rm -f /dev/ttyUSB9 "$RADIO_PORT"
socat pty,raw,echo=0,link=/dev/ttyUSB9 pty,raw,echo=0,link="$RADIO_PORT" &
pids=$!
trap 'kill $pids 2>/dev/null' EXIT
for _ in $(seq 50); do [ -e /dev/ttyUSB9 ] && [ -e "$RADIO_PORT" ] && break; sleep 0.1; done
mode=${1:-}
shift || true
case "$mode" in
  test)
    LD_PRELOAD=$shim dotnet test ;;
  start)
    dotnet build
    LD_PRELOAD=$shim mono stubs/Radio/bin/Debug/net48/Radio.exe --port "$RADIO_PORT" "$@" &
    pids="$pids $!"
    run=(mono)
    [ -n "${DISPLAY:-}" ] || run=(xvfb-run -a mono)
    LD_PRELOAD=$shim "${run[@]}" src/bin/Debug/net48/CPS_NoneDisplay.exe ;;
  *)
    echo "usage: $0 test | start [radio options]" >&2; exit 2 ;;
esac
