#!/usr/bin/env python3
"""Stand-in for the pen tablet, a device these machines lack; it is no driver.

Reads pen samples as text lines "x y pressure [side] [rubber]" in tablet units (x from 0 to
XMax = 8000, y from 0 to YMax = 6000) from the files named, or standard input, and writes each to
standard output as the 10-byte packet that CalibrateEngine.ProcessData decodes: byte 0 a report
id, byte 1 with bit 1 for the side key and bit 2 for the rubber, X and Y as 24-bit little-endian,
pressure as 16-bit little-endian. Blank lines and lines starting with # are skipped.
"""
import fileinput
import struct
import sys

REPORT_ID = 2

for line in fileinput.input():
    fields = line.split()
    if not fields or fields[0].startswith("#"):
        continue
    x, y, pressure, side, rubber = (list(map(int, fields)) + [0, 0])[:5]
    flags = (2 if side else 0) | (4 if rubber else 0)
    packet = struct.pack("<BB", REPORT_ID, flags) + x.to_bytes(3, "little") \
        + y.to_bytes(3, "little") + struct.pack("<H", pressure)
    sys.stdout.buffer.write(packet)
    sys.stdout.buffer.flush()
