#!/usr/bin/env bash
# Builds everything and runs every test: the unit tests, then the browser tests.
set -euo pipefail
cd "$(dirname "$0")/.."
npm ci --no-audit --no-fund
dotnet build Wallet.slnx
dotnet test tests/Wallet.Tests --no-build
# Browser tests: Debian's chromium, the app from the build above, the stand-ins started by tests/e2e/helpers.mjs.
command -v chromium >/dev/null || (apt-get update && apt-get install -y chromium)
node --test --test-concurrency=1 tests/e2e/
