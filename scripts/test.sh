#!/usr/bin/env bash
# Builds the control, the start program and the tests, starts the services and runs all tests.
set -e
cd "$(dirname "$0")/.."
. scripts/services.sh
set -e
dotnet build examples/MedDocHost/MedDocHost.csproj
dotnet test tests/MedDoc.Tests/MedDoc.Tests.csproj
