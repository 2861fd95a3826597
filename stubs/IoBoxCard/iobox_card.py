#!/usr/bin/python3
"""IoBox card stand-in for tests and runs (not a product part): plays an IoBox I/O card or a DatLog
environment logger on a serial device, normally one end of a socat pseudo-terminal pair. It answers the
status query with one status line in the formats the IoBox parsers read, built from its JSON settings.
Needs Debian's python3-serial (run it with /usr/bin/python3).

  /usr/bin/python3 iobox_card.py [--device /tmp/backend-ttyIoB] [--baudrate 9600] [--config card.json]

Queries (what the IoBox command builders send):
  D1-x, D2-x cards: "CMD+INF\\n" (IoBoxCommandBuilder.Query)
  M2-4, M2-5, M3-2, M5-2 cards: "CAS" (IoMiniMidiCommandBuilder.Query, sent without a line end)
  DatLog: either of the two.
D-card and DatLog commands end at a line end (or at 50 ms of silence); the mini/midi commands have no
line end and are read one by one from the stream. The answer is the status line plus "newline".
Commands applied to the state (others are taken silently): D cards CMD+OUT<n>=0|1, CMD+OUTS=0|1,
CMD+CNT<n>=<v>, CMD+HSC_CNT=<v>, CMD+HSC_MUL=<v>, CMD+HSC_FLT=<v>, CMD+INF_SPEED=<v>, CMD+FLT, CMD+N_FLT;
M cards CE<hex>/CD<hex> (output on/off, 0-based), CZ<hex> (counter to 0), CV<hex>S<v>F (counter value),
CW<n> (work mode).

Settings (JSON; missing values are 0, bit lists are padded with 0 to the card's size):
  card          "D1-1" | "D2-1" | "M2-5" | "M2-4" | "M3-2" | "M5-2" | "DatLog"
  newline       line end of the answers (default "\\n")
  push_interval_seconds  > 0: also send the status line unasked at this interval (default 0)
  version, work_mode, inf_speed        D cards: VN ("1.2"), WM ("FLT"|"N_FLT"), INF_SPD; M2-5: WM 0|1
  inputs, inf, outputs, hsc_in         bit lists; element i is bit i, the rightmost character of the
                                       bitmap (the signal with Index i)
  counters, cycles, samples            D cards CNT1.., CYC1..; M cards in field order; M2-5 with more than
                                       2 counters sends CNT/CYC/SMP for every input, else CNT0, CNT1 only
  hsc_mul, hsc, hsc_dif, hsc_flt, hsc_mult_mode   D cards' HSC fields (D2: HSC_IN=<bits>-<X4|X2>)
  datlog        DatLog: object with the 19 parser names (DeviceId, EnvironmentTemperature, ...), "N" = no value
Sizes: D1 8 inputs/8 counters, D2 12/12, outputs 4..12; M2-5 8 inputs, or 16 when more than 8
inputs or counters are given, 4 outputs;
M2-4 4 counters/2 cycles/8 inputs/4 outputs; M3-2 1/1/4/2; M5-2 2/2/16/4.
"""
import argparse
import json
import os
import re
import time

import serial

DATLOG_FIELDS = ["DeviceId", "EnvironmentTemperature", "EnvironmentHumidity", "Pressure", "ChamberTemperature",
                 "NearTemperature", "IsChamberGateOpen", "IsPowerExist", "IsSDCardExist",
                 "EnvironmentTemperatureSetMax", "EnvironmentTemperatureSetMin", "EnvironmentHumiditySetMax",
                 "EnvironmentHumiditySetMin", "PressureSetMax", "PressureSetMin", "ChamberTemperatureSetMax",
                 "ChamberTemperatureSetMin", "NearTemperatureSetMax", "NearTemperatureSetMin"]
# the mini/midi commands of IoMiniMidiCommandBuilder, one-digit hex indexes
M_COMMAND = re.compile(rb"CAS|CW\d|C[ED][0-9A-F]|CZ[0-9A-F]|CV[0-9A-F]+S\d+F|CP\d+S\d+F|C[0-9A-F][SF]")
# pipe-form M cards: counters, cycles, inputs, outputs
M_PIPE_SIZES = {"M2-4": (4, 2, 8, 4), "M3-2": (1, 1, 4, 2), "M5-2": (2, 2, 16, 4)}


def sized(values, n):
    values = list(values or [])
    if len(values) > n:
        raise SystemExit(f"iobox_card: {len(values)} values where the card has {n}")
    return values + [0] * (n - len(values))


def bits(values, n):
    # element i is bit i, which the parsers read from the right
    return "".join(str(int(bool(v))) for v in reversed(sized(values, n)))


def status_line(s):
    card = s["card"]
    if card.startswith(("D1-", "D2-")):
        n = 8 if card.startswith("D1-") else 12
        hsc_in = bits(s.get("hsc_in"), 3) + (f"-{s.get('hsc_mult_mode', 'X4')}" if n == 12 else "")
        counters = "&".join(f"CNT{i + 1}={c}&CYC{i + 1}={y}"
                            for i, (c, y) in enumerate(zip(sized(s.get("counters"), n), sized(s.get("cycles"), n))))
        return (f"ID={card}&VN={s.get('version', '1.0')}&WM={s.get('work_mode', 'FLT')}&INF_SPD={s.get('inf_speed', 0)}"
                f"&IN={bits(s.get('inputs'), n)}&INF={bits(s.get('inf'), n)}"
                f"&OUT={bits(s.get('outputs'), max(4, len(s.get('outputs') or [])))}&{counters}"
                f"&HSC_MUL={s.get('hsc_mul', 0)}&HSC={s.get('hsc', 0)}&HSC_DIF={s.get('hsc_dif', 0)}"
                f"&HSC_FLT={s.get('hsc_flt', 0)}&HSC_IN={hsc_in}")
    if card == "M2-5":
        n = 16 if max(len(s.get("inputs") or []), len(s.get("counters") or [])) > 8 else 8
        head = f"ID=M2-5&WM={s.get('work_mode', 0)}&IN={bits(s.get('inputs'), n)}&OUT={bits(s.get('outputs'), 4)}"
        if len(s.get("counters") or []) <= 2:
            return head + "".join(f"&CNT{i}={c}" for i, c in enumerate(sized(s.get("counters"), 2)))
        rows = zip(sized(s.get("counters"), n), sized(s.get("cycles"), n), sized(s.get("samples"), n))
        return head + "".join(f"&CNT{i}={c}&CYC{i}={y}&SMP{i}={p}" for i, (c, y, p) in enumerate(rows))
    if card in M_PIPE_SIZES:
        nc, ny, ni, no = M_PIPE_SIZES[card]
        return "|".join([card, *map(str, sized(s.get("counters"), nc)), *map(str, sized(s.get("cycles"), ny)),
                         bits(s.get("inputs"), ni), bits(s.get("outputs"), no)])
    if card == "DatLog":
        values = s.get("datlog") or {}
        return "|".join(str(values.get(name, 0)) for name in DATLOG_FIELDS)
    raise SystemExit(f"iobox_card: unknown card '{card}'")


def put(s, key, index, value):
    values = list(s.get(key) or [])
    if index >= len(values):
        values += [0] * (index + 1 - len(values))
    values[index] = value
    s[key] = values


def apply(s, command):
    """Applies a command to the state; True when it is the status query."""
    d_card = s["card"].startswith("D")
    if s["card"] == "DatLog":
        return command in ("CMD+INF", "CAS")
    if d_card:
        if not command.startswith("CMD+"):
            return False
        command = command[4:]
        if command == "INF":
            return True
        if m := re.fullmatch(r"OUT(\d+|S)=([01])", command):
            count = max(4, len(s.get("outputs") or []))
            targets = range(count) if m[1] == "S" else [int(m[1]) - 1]
            for i in targets:
                put(s, "outputs", i, int(m[2]))
        elif m := re.fullmatch(r"CNT(\d+)=(\d+)", command):
            put(s, "counters", int(m[1]) - 1, int(m[2]))
        elif m := re.fullmatch(r"(HSC_CNT|HSC_MUL|HSC_FLT|INF_SPEED)=(\d+)", command):
            s[{"HSC_CNT": "hsc", "HSC_MUL": "hsc_mul", "HSC_FLT": "hsc_flt", "INF_SPEED": "inf_speed"}[m[1]]] = int(m[2])
        elif command in ("FLT", "N_FLT"):
            s["work_mode"] = command
        return False
    if command == "CAS":
        return True
    if m := re.fullmatch(r"C([ED])([0-9A-F]+)", command):
        put(s, "outputs", int(m[2], 16), 1 if m[1] == "E" else 0)
    elif m := re.fullmatch(r"CZ([0-9A-F]+)", command):
        put(s, "counters", int(m[1], 16), 0)
    elif m := re.fullmatch(r"CV([0-9A-F]+)S(\d+)F", command):
        put(s, "counters", int(m[1], 16), int(m[2]))
    elif m := re.fullmatch(r"CW(\d+)", command):
        s["work_mode"] = int(m[1])
    return False


def take_commands(buffer, silent, lines):
    """Takes the complete commands off the front of the buffer: (commands, rest)."""
    if lines:
        *commands, rest = re.split(rb"[\r\n]+", buffer)
        if silent and rest:
            commands, rest = commands + [rest], b""
        return commands, rest
    commands = []
    while m := M_COMMAND.search(buffer):
        commands.append(m[0])
        buffer = buffer[m.end():]
    return commands, b"" if silent else buffer


def main():
    parser = argparse.ArgumentParser(description="IoBox card stand-in")
    parser.add_argument("--device", default="/tmp/backend-ttyIoB")
    parser.add_argument("--baudrate", type=int, default=9600)
    parser.add_argument("--config", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "card.json"))
    args = parser.parse_args()
    with open(args.config, encoding="utf-8") as f:
        state = json.load(f)
    status_line(state)  # refuse bad settings at start
    newline = state.get("newline", "\n").encode()
    push = float(state.get("push_interval_seconds", 0))

    port = serial.Serial(args.device, args.baudrate, timeout=0.05, write_timeout=1)
    def send():
        try:
            port.write(status_line(state).encode() + newline)
        except serial.SerialTimeoutException:
            pass  # nobody reads the other end
    buffer, next_push = b"", time.monotonic() + push
    while True:
        chunk = port.read(256)
        buffer += chunk
        commands, buffer = take_commands(buffer, not chunk, state["card"].startswith(("D", "Dat")))
        for command in commands:
            if command.strip() and apply(state, command.decode(errors="replace").strip()):
                send()
        if push > 0 and time.monotonic() >= next_push:
            send()
            next_push = time.monotonic() + push


if __name__ == "__main__":
    main()
