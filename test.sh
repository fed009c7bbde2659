#!/usr/bin/env bash
# Builds Sellerex, starts it (./start.sh) and runs the tests in tests/ against it over HTTP, then stops it.
set -uo pipefail
cd "$(dirname "$0")"
./start.sh || exit 1
dotnet test tests/Sellerex.Tests
status=$?
./start.sh stop
exit $status
