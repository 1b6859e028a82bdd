#!/bin/sh
# Stand-in for the worker node's <install>/bin/check-worker-node-status.bat <port>, which belongs
# to the worker node's install, outside this repository: the same check as 005's StatusChecker,
# which it runs from beside itself (exit 0 when the worker node on the port runs).
exec mono "$(dirname "$0")/StatusChecker.exe" "/Port=$1"
