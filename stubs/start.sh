#!/usr/bin/env bash
# Starts the delivery server replacement with the sample data, then EvleLin under Mono against it.
# Settings: PORT (delivery server, default 8090), DATA (data folder, default stubs/data).
set -e
cd "$(dirname "$0")/.."
PORT=${PORT:-8090}
DATA=${DATA:-stubs/data}
dotnet build -v q -nologo src/EvleLin.csproj
dotnet build -v q -nologo stubs/DeliveryServer/DeliveryServer.csproj
mono stubs/DeliveryServer/bin/Debug/net48/DeliveryServer.exe "$PORT" "$DATA" &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
sleep 1
export TZMSREALTIMEURL=http://127.0.0.1:$PORT MONO_IOMAP=all
mono src/bin/Debug/net48/EvleLin.exe
