#!/usr/bin/env bash
# Starts the game: builds if needed, starts the server stand-in on a loopback port, runs the example
# host with http_proxy pointing at it (commands from standard input), and stops the server after.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build example/Example.csproj -nologo -v q >/dev/null
dotnet build stubs/Server/Server.csproj -nologo -v q >/dev/null

export SERVER_PORT="${SERVER_PORT:-8765}"
export APP_DATA_PATH="${APP_DATA_PATH:-$PWD/src}"
export APP_PERSISTENT_DATA_PATH="${APP_PERSISTENT_DATA_PATH:-$PWD/save}"
export SERVER_DB="${SERVER_DB:-$APP_PERSISTENT_DATA_PATH/server-db.json}"
mkdir -p "$APP_PERSISTENT_DATA_PATH"

mono stubs/Server/bin/Debug/net48/Server.exe > "$APP_PERSISTENT_DATA_PATH/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do
    (exec 3<>"/dev/tcp/127.0.0.1/$SERVER_PORT") 2>/dev/null && break
    sleep 0.1
done

http_proxy="http://127.0.0.1:$SERVER_PORT" mono example/bin/Debug/net48/Example.exe "$@"
