#!/usr/bin/env bash
# Starts the stand-ins and the portal on http://localhost:5080 (Development: the admin API works
# without HTTPS; set Speedtest__NodeAdminKey to an 8-16 character key to use it).
set -euo pipefail
root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
bash "$root/scripts/services.sh"
cd "$root/src/SpeedtestPortal"
ASPNETCORE_ENVIRONMENT=Development exec dotnet run --urls http://localhost:5080
