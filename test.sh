#!/usr/bin/env bash
# Builds everything and runs the tests, one at a time; the last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
# The outside servers' stand-ins need stubs/Servers/setup once per machine (as root).
if [ ! -s "${GAME_SERVERS_CERTS:-/etc/game-servers}/server.crt" ] || ! grep -q "game-servers stand-ins" /etc/hosts; then
    if [ "$(id -u)" -eq 0 ]; then bash stubs/Servers/setup; else sudo bash stubs/Servers/setup; fi
fi
log=$(mktemp)
dotnet test Game.slnx 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{s+=$2} END{print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{s+=$2} END{print s+0}')
rm -f "$log"
if [ "$rc" -ne 0 ] && [ "$failed" -eq 0 ]; then failed=1; fi
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
