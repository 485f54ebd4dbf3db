#!/usr/bin/env bash
# Builds the solution, then runs the given command with the sites' stand-in (stubs/WebSites serving
# stubs/sites) as its HTTP and HTTPS proxy and its CA in SSL_CERT_FILE. A second stand-in serving an
# empty folder is named by SITES_EMPTY_PROXY, for the tests' connection paths. Both stop with the command.
# Ports: SITES_PORT (default 8899) and the next one.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/BetCompare.slnx" -nologo -v q >&2
port=${SITES_PORT:-8899}
tmp=$(mktemp -d)
mkdir "$tmp/empty"
dotnet "$root/stubs/WebSites/bin/Debug/net10.0/WebSites.dll" "$port" "$tmp/sites.pem" "$root/stubs/sites" >"$tmp/sites.log" &
sites=$!
dotnet "$root/stubs/WebSites/bin/Debug/net10.0/WebSites.dll" $((port + 1)) "$tmp/empty.pem" "$tmp/empty" >"$tmp/empty.log" &
empty=$!
trap 'kill $sites $empty' EXIT
while [ ! -s "$tmp/sites.pem" ] || [ ! -s "$tmp/empty.pem" ]; do sleep 0.2; done
cat "$tmp/sites.pem" "$tmp/empty.pem" > "$tmp/ca.pem"
HTTP_PROXY=http://127.0.0.1:$port HTTPS_PROXY=http://127.0.0.1:$port SSL_CERT_FILE=$tmp/ca.pem \
SITES_EMPTY_PROXY=http://127.0.0.1:$((port + 1)) "$@"
