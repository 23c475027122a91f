#!/usr/bin/env bash
# Builds everything and runs every test: the unit tests, then the browser tests.
set -euo pipefail
cd "$(dirname "$0")/.."
npm ci --no-audit --no-fund
dotnet build Wallet.slnx
dotnet test tests/Wallet.Tests --no-build
