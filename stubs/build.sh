#!/usr/bin/env bash
# Builds the serial-device stand-ins into stubs/bin: serialdevice (the loopback instrument on a
# pseudo-terminal) and ptymodem.so (the modem-line ioctls, for LD_PRELOAD).
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -O2 -o bin/serialdevice serialdevice.c
gcc -O2 -shared -fPIC -o bin/ptymodem.so ptymodem.c -ldl
