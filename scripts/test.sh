#!/usr/bin/env bash
# Builds everything and runs every test against the stand-ins.
set -euo pipefail
root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
bash "$root/scripts/services.sh"
dotnet test "$root/tests/SpeedtestPortal.Tests" -nologo
