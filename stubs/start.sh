#!/usr/bin/env bash
# Starts the website's server stand-in on 127.0.0.1 (site http://127.0.0.1:${PORT}/, user
# editor / password secret, second user other / pw), then the program. Not part of the product.
set -e
cd "$(dirname "$0")/.."
PORT=${PORT:-18080}
dotnet build src/WebofficeNet/WebofficeNet.csproj -v q -nologo >/dev/null
dotnet build stubs/WebofficeServer/WebofficeServer.csproj -v q -nologo >/dev/null
mono stubs/WebofficeServer/bin/Debug/net48/WebofficeServer.exe "$PORT" editor:secret other:pw &
server=$!
trap 'kill $server' EXIT
sleep 1
MONO_IOMAP=all mono src/WebofficeNet/bin/Debug/net48/WebofficeNet.exe
