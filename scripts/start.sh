#!/usr/bin/env bash
# Starts the host program with a MedDocCtrl: `bash scripts/start.sh [userId patientId visitId]`.
set -e
cd "$(dirname "$0")/.."
. scripts/services.sh
set -e
dotnet build examples/MedDocHost/MedDocHost.csproj
cd examples/MedDocHost/bin/Debug/net48
exec mono MedDocHost.exe "$@"
