#!/usr/bin/env bash
# Stand-in for the sensor on its RS-485 line: runs COMMAND with a serial port that the sensor
# stand-in (sensor.py, a Modbus RTU slave at address 1) answers on.
# socat makes the line, a pair of pseudo-terminals; ptyfix.so (from ptyfix.c) lets Mono open it.
# Usage: stubs/device.sh COMMAND...   The port's path is in $SENSOR_PORT.
here=$(cd "$(dirname "$0")" && pwd)
[ -f "$here/ptyfix.so" ] || gcc -shared -fPIC -o "$here/ptyfix.so" "$here/ptyfix.c" -ldl || exit 1
line=$(mktemp -d)
socat "pty,raw,echo=0,link=$line/sensor" "pty,raw,echo=0,link=$line/port" &
socat_pid=$!
until [ -e "$line/sensor" ] && [ -e "$line/port" ]; do sleep 0.1; done
/usr/bin/python3 "$here/sensor.py" "$line/sensor" &
sensor_pid=$!
sensor_tty=$(readlink -f "$line/sensor")
until ls -l "/proc/$sensor_pid/fd" 2>/dev/null | grep -q "$sensor_tty"; do
    kill -0 "$sensor_pid" 2>/dev/null || { echo "the sensor stand-in did not start" >&2; kill "$socat_pid"; exit 1; }
    sleep 0.1
done
export SENSOR_PORT="$line/port"
echo "sensor port: $SENSOR_PORT"
LD_PRELOAD="$here/ptyfix.so" "$@"
status=$?
kill "$sensor_pid" "$socat_pid"
wait 2>/dev/null
rm -rf "$line"
exit $status
