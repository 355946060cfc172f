#!/usr/bin/env bash
# Starts the site, then runs the tests against it.
set -e
cd "$(dirname "$0")"
bash start.sh
dotnet test tests/PharmacyStore.Tests.csproj
