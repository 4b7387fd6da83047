#!/bin/bash
# The start command (README): builds, starts the server stand-in on $PORT (default 8765), runs the example
# pointed at it through HTTP_PROXY (commands on standard input; optional argument: the data folder), and
# stops the server when the example ends.
set -e
cd "$(dirname "$0")/.."
PORT=${PORT:-8765}
dotnet build example/Example.csproj -v q --nologo -clp:ErrorsOnly >&2
dotnet build stubs/GameServer/GameServer.csproj -v q --nologo -clp:ErrorsOnly >&2
dotnet run --no-build --project stubs/GameServer -- "$PORT" &
SERVER=$!
trap 'kill $SERVER; wait $SERVER || true' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do sleep 0.2; done
HTTP_PROXY=http://127.0.0.1:$PORT dotnet run --no-build --project example -- "$@"
