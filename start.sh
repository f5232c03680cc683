#!/usr/bin/env bash
# The start command: builds the host and the stand-in for the game's servers (stubs/Servers), starts the
# servers on 127.0.0.1, points the game at the addresses they print (GAME_PRICES_URL, GAME_PROPERTIES_URL,
# GAME_CONTENT_URL, GAME_NTP_HOST, GAME_NTP_PORT), runs the host on this terminal's input and output, and
# stops the servers when the host ends.   Usage: bash start.sh [PREFS_FILE]
# Paths (and the default ./.prefs and ./.data) are where it is run from; standard output is the game's.
set -e
here=$(dirname "$0")
dotnet build "$here/host/Host.csproj" -nologo -v q -clp:ErrorsOnly >&2
dotnet build "$here/stubs/Servers/Servers.csproj" -nologo -v q -clp:ErrorsOnly >&2

addresses=$(mktemp)
dotnet "$here/stubs/Servers/bin/Debug/net10.0/Servers.dll" >"$addresses" 2>/dev/null &
servers=$!
trap 'kill $servers 2>/dev/null; rm -f "$addresses"' EXIT
while [ "$(wc -l <"$addresses")" -lt 4 ]; do
	kill -0 $servers 2>/dev/null || { echo "the servers did not start" >&2; exit 1; }
	sleep 0.1
done
while read -r name address; do
	case $name in
	prices) export GAME_PRICES_URL=$address ;;
	properties) export GAME_PROPERTIES_URL=$address ;;
	content) export GAME_CONTENT_URL=$address ;;
	ntp) export GAME_NTP_HOST=${address%:*} GAME_NTP_PORT=${address##*:} ;;
	esac
done <"$addresses"

dotnet "$here/host/bin/Debug/net10.0/Host.dll" "$@"
