"""Stand-in for the gas sensor: a Modbus RTU slave at address 1 on a serial port.

It holds the holding registers 0-233 and the input registers 0-17, takes their first
values from sensor.txt beside it, keeps what is written and answers reads from what it
holds; a read past that gets a Modbus exception answer.
Usage: /usr/bin/python3 sensor.py PORT
"""
import os
import sys

from pymodbus.datastore import ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext
from pymodbus.server import StartSerialServer
from pymodbus.transaction import ModbusRtuFramer

registers = {"holding": [0] * 234, "input": [0] * 18}
with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "sensor.txt"), encoding="utf-8") as data:
    for line in data:
        words = line.split("#")[0].split()
        if words:
            registers[words[0]][int(words[1])] = int(words[2])

slave = ModbusSlaveContext(hr=ModbusSequentialDataBlock(0, registers["holding"]),
                           ir=ModbusSequentialDataBlock(0, registers["input"]), zero_mode=True)
StartSerialServer(context=ModbusServerContext(slaves={1: slave}, single=False),
                  framer=ModbusRtuFramer, port=sys.argv[1], baudrate=9600)
