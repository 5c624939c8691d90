#!/usr/bin/env bash
# Builds the control, the start program and the tests, starts the services and runs all tests.
set -e
cd "$(dirname "$0")/.."
. scripts/services.sh
set -e
dotnet build examples/MedDocHost/MedDocHost.csproj
# The tests start from the fresh database without the caches, layout and user words of an earlier run.
rm -rf tests/MedDoc.Tests/bin/Debug/net48/{Templets,Documents,UILayout.xml,Dicts/UserDict_*}
dotnet test tests/MedDoc.Tests/MedDoc.Tests.csproj
