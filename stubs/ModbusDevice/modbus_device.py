#!/usr/bin/python3
"""Modbus device stand-in for tests and runs (not a product part): a Modbus slave served by Debian's
python3-pymodbus 3.0.0 (run it with /usr/bin/python3), over TCP or over RTU on a serial device such as
one end of a socat pseudo-terminal pair.

  /usr/bin/python3 modbus_device.py tcp [--host 127.0.0.1] [--port 5020] [--config device.json]
  /usr/bin/python3 modbus_device.py rtu [--device /tmp/backend-ttyRtuB] [--baudrate 9600] [--config device.json]

The values come from the JSON file (default: device.json beside this file), one entry per slave id:
  {"slaves": {"1": {"holding_registers": [1234, 16457, 4059],
                    "input_registers": {"100": [7, 8], "200": 9},
                    "coils": [1, 0, 1],
                    "discrete_inputs": [0, 1]}}}
A list starts at address 0; an object maps start addresses to a value or a list of values.
Addresses are zero-based (the address in the request). A missing table is empty. Registers hold
0..65535 (a 32-bit value or float takes two registers, high word first as the reader decodes it).
Reads outside the given addresses get exception 2 (illegal data address); writes change the values
while the stand-in runs. Slave ids not in the file get no answer at all (a silent device).
"""
import argparse
import json
import logging
import os

from pymodbus.datastore import (ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext,
                                ModbusSparseDataBlock)
from pymodbus.server import StartSerialServer, StartTcpServer
from pymodbus.transaction import ModbusRtuFramer

TABLES = {"di": "discrete_inputs", "co": "coils", "hr": "holding_registers", "ir": "input_registers"}


def block(values):
    if isinstance(values, dict):
        return ModbusSparseDataBlock({int(address): value for address, value in values.items()})
    return ModbusSequentialDataBlock(0, values) if values else ModbusSparseDataBlock()


def context(config_path):
    with open(config_path, encoding="utf-8") as f:
        slaves = json.load(f)["slaves"]
    return ModbusServerContext(
        slaves={int(unit): ModbusSlaveContext(zero_mode=True, **{key: block(tables.get(name))
                                                                 for key, name in TABLES.items()})
                for unit, tables in slaves.items()},
        single=False)


def main():
    parser = argparse.ArgumentParser(description="Modbus device stand-in (pymodbus)")
    parser.add_argument("mode", choices=["tcp", "rtu"])
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=5020)
    parser.add_argument("--device", default="/tmp/backend-ttyRtuB")
    parser.add_argument("--baudrate", type=int, default=9600)
    parser.add_argument("--config", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "device.json"))
    args = parser.parse_args()
    logging.basicConfig(level=logging.WARNING)

    if args.mode == "tcp":
        StartTcpServer(context=context(args.config), address=(args.host, args.port), ignore_missing_slaves=True)
    else:
        StartSerialServer(context=context(args.config), framer=ModbusRtuFramer, port=args.device,
                          baudrate=args.baudrate, ignore_missing_slaves=True)


if __name__ == "__main__":
    main()
