#!/usr/bin/env bash
# Starts the game: the outside servers' stand-ins (stubs/Servers) in the background, then the host
# (examples/Host), which reads the player's actions from standard input. The servers stop when the
# host ends; what they log goes to $GAME_SERVERS_LOG (else <temp>/game-servers.log).
set -uo pipefail
cd "$(dirname "$0")"
log="${GAME_SERVERS_LOG:-${TMPDIR:-/tmp}/game-servers.log}"
dotnet build stubs/Servers -nologo -v q >"$log" 2>&1 || { cat "$log"; exit 1; }
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll >"$log" 2>&1 </dev/null &
servers=$!
trap 'kill "$servers" 2>/dev/null; wait "$servers" 2>/dev/null' EXIT
until grep -q "^servers: HTTP on" "$log"; do
    kill -0 "$servers" 2>/dev/null || { cat "$log" >&2; echo "the servers did not start (sudo bash stubs/Servers/setup, once; ports 80, 443 and 587 need root)" >&2; exit 1; }
    sleep 0.2
done
dotnet run --project examples/Host
