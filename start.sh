#!/usr/bin/env bash
# The start: builds, starts the game server stand-in on 127.0.0.1:5080 (the address in the default
# application settings), then the host, which plays the engine's part. Arguments go to the host.
set -e
cd "$(dirname "$0")"
dotnet build Game.sln -nologo -v q
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll 5080 &
server=$!
trap 'kill $server' EXIT
dotnet host/bin/Debug/net10.0/Host.dll "$@"
