#!/usr/bin/env bash
# Starts in the background, on loopback and pseudo-terminals only, the device stand-ins a run or a test needs:
#   Modbus TCP slave      127.0.0.1:5020                          (stubs/ModbusDevice, --modbus-config)
#   Modbus RTU slave      on /tmp/backend-ttyRtuB; use /tmp/backend-ttyRtuA   (same values)
#   IoBox card            on /tmp/backend-ttyIoB;  use /tmp/backend-ttyIoA    (stubs/IoBoxCard, --card-config)
# Needs socat, python3-pymodbus and python3-serial (scripts/hosts.sh installs them).
#   scripts/devices.sh [start] [--modbus-config FILE] [--card-config FILE]
#   scripts/devices.sh stop
# Safe to run again: what is running is left as it is (stop first to change the settings).
# Pids and logs: /tmp/backend-devices/. Tests may start their own instances (own port, pty pair, JSON) instead.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
RUN=/tmp/backend-devices
PY=/usr/bin/python3
MODBUS_CONFIG="$ROOT/stubs/ModbusDevice/device.json"
CARD_CONFIG="$ROOT/stubs/IoBoxCard/card.json"

cmd=start
while [ $# -gt 0 ]; do
  case "$1" in
    start|stop) cmd=$1 ;;
    --modbus-config) MODBUS_CONFIG=$(realpath "$2"); shift ;;
    --card-config) CARD_CONFIG=$(realpath "$2"); shift ;;
    *) echo "usage: $0 [start|stop] [--modbus-config FILE] [--card-config FILE]"; exit 2 ;;
  esac
  shift
done

# running (not a zombie) and still the program that was started under that name
alive() {
  local what; case "$1" in socat-*) what=socat ;; modbus-*) what=modbus_device.py ;; *) what=iobox_card.py ;; esac
  [ -f "$RUN/$1.pid" ] && ps -o stat=,args= -p "$(cat "$RUN/$1.pid")" 2>/dev/null | grep -v '^Z' | grep -q "$what"
}
halt() {
  if alive "$1"; then kill "$(cat "$RUN/$1.pid")"; fi
  rm -f "$RUN/$1.pid"
}
launch() { # name command...
  local name=$1; shift
  setsid "$@" >"$RUN/$name.log" 2>&1 < /dev/null &
  echo $! > "$RUN/$name.pid"
}
wait_for() { for _ in $(seq 1 50); do "$@" && return 0; sleep 0.1; done; return 1; }
up() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

pair() { # name linkA linkB stand-in-name stand-in command...
  local name=$1 a=$2 b=$3 stand=$4; shift 4
  if ! alive "$name"; then
    halt "$stand"
    rm -f "$a" "$b"
    launch "$name" socat "pty,raw,echo=0,link=$a" "pty,raw,echo=0,link=$b"
    wait_for test -e "$b" || { echo "devices.sh: socat did not make $b (see $RUN/$name.log)"; exit 1; }
  fi
  if ! alive "$stand"; then
    launch "$stand" "$@"
    sleep 0.5
    alive "$stand" || { echo "devices.sh: $stand did not start (see $RUN/$stand.log)"; exit 1; }
  fi
}

if [ "$cmd" = stop ]; then
  for p in modbus-tcp modbus-rtu socat-rtu iobox-card socat-io; do halt "$p"; done
  rm -f /tmp/backend-ttyRtuA /tmp/backend-ttyRtuB /tmp/backend-ttyIoA /tmp/backend-ttyIoB
  echo "devices.sh: stopped"
  exit 0
fi

for need in socat $PY; do command -v "$need" >/dev/null || { echo "devices.sh: $need missing (run scripts/hosts.sh)"; exit 1; }; done
mkdir -p "$RUN"

if ! alive modbus-tcp; then
  up 5020 && { echo "devices.sh: 127.0.0.1:5020 is taken by another process"; exit 1; }
  launch modbus-tcp $PY "$ROOT/stubs/ModbusDevice/modbus_device.py" tcp --host 127.0.0.1 --port 5020 --config "$MODBUS_CONFIG"
  wait_for up 5020 || { echo "devices.sh: Modbus TCP stand-in did not open 5020 (see $RUN/modbus-tcp.log)"; exit 1; }
fi
pair socat-rtu /tmp/backend-ttyRtuA /tmp/backend-ttyRtuB modbus-rtu \
  $PY "$ROOT/stubs/ModbusDevice/modbus_device.py" rtu --device /tmp/backend-ttyRtuB --config "$MODBUS_CONFIG"
pair socat-io /tmp/backend-ttyIoA /tmp/backend-ttyIoB iobox-card \
  $PY "$ROOT/stubs/IoBoxCard/iobox_card.py" --device /tmp/backend-ttyIoB --config "$CARD_CONFIG"
echo "devices.sh: Modbus TCP 127.0.0.1:5020, Modbus RTU /tmp/backend-ttyRtuA, IoBox card /tmp/backend-ttyIoA up"
