#!/usr/bin/env bash
# Starts the server stand-in (stubs/Api) on loopback and the stand-in phone (stubs/Device) pointed at it.
# Commands come from the keyboard, or from a piped file: ./start.sh < commands.txt
set -euo pipefail
cd "$(dirname "$0")"
port=${DALNERIA_PORT:-5080}
dotnet build stubs/Device/Device.csproj -v q -nologo -clp:NoSummary >&2
dotnet build stubs/Api/Api.csproj -v q -nologo -clp:NoSummary >&2
dotnet stubs/Api/bin/Debug/net10.0/DalneRia.Api.dll --urls "http://127.0.0.1:$port" >/dev/null 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until curl -s -o /dev/null "http://127.0.0.1:$port/"; do sleep 0.2; done
export DALNERIA_API="http://127.0.0.1:$port/mobileapi/"
export DALNERIA_WEB="http://127.0.0.1:$port"
dotnet stubs/Device/bin/Debug/net10.0/DalneRia.Device.dll
