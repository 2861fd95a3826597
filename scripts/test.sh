#!/usr/bin/env bash
# Builds the whole solution and runs every test.
# Installs and starts the hosts the tests need (as root, from Debian's packages) when they are missing.
set -euo pipefail
cd "$(dirname "$0")/.."

if [ -f scripts/hosts.sh ]; then
  bash scripts/hosts.sh
fi

dotnet build Backend.sln -c Release
dotnet test Backend.sln -c Release --no-build --logger "console;verbosity=normal"
