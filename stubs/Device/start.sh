#!/usr/bin/env bash
# Starts the web API stand-in (unless something already answers on its port), then the device console with the app.
# Usage: bash stubs/Device/start.sh [--data DIR] [--sdk N]
set -euo pipefail
cd "$(dirname "$0")/../.."
port=${WEBAPI_PORT:-5080}
if ! (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; then
  dotnet build stubs/WebApi -v q -nologo > /dev/null
  dotnet stubs/WebApi/bin/Debug/net10.0/WebApi.dll --port "$port" > /dev/null 2>&1 &
  for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
fi
exec dotnet run --project stubs/Device -v q -- --proxy "http://127.0.0.1:$port" "$@"
