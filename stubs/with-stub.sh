#!/usr/bin/env bash
# Runs the command it is given against the Blogger stand-in (BloggerStub.cs): builds and starts the stand-in on
# 127.0.0.1 (port BLOGGER_STUB_PORT, 18443 when unset), waits until it listens, runs the command with HTTPS_PROXY
# and SSL_CERT_FILE pointing at it, then stops it. Exits with the command's status.
set -u
here=$(cd "$(dirname "$0")" && pwd)
port=${BLOGGER_STUB_PORT:-18443}
cert=$(mktemp)
dotnet build "$here/BloggerStub.csproj" -nologo -v q || exit 1
dotnet "$here/bin/Debug/net10.0/BloggerStub.dll" "$port" "$cert" &
pid=$!
trap 'kill $pid 2>/dev/null; rm -f "$cert"' EXIT
for _ in $(seq 150); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  kill -0 $pid 2>/dev/null || exit 1
  sleep 0.2
done
HTTPS_PROXY="http://127.0.0.1:$port" SSL_CERT_FILE="$cert" "$@"
