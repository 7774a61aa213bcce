#!/usr/bin/env bash
# Starts what the portal talks to on this machine: PostgreSQL, the SQL Server stand-in on top of
# it, the speed-test node stand-in and the GeoIP providers stand-in. Source it, or run it; the
# stand-ins keep running in the background and log to .run/.
set -euo pipefail
root="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
mkdir -p "$root/.run"

wait_port() {
    for _ in $(seq 1 120); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 1
    done
    echo "nothing listens on port $1; see $root/.run" >&2
    return 1
}

# PostgreSQL from Debian's package, its default cluster, password login for the stand-in.
if ! pg_lsclusters -h | grep -q " online"; then
    cluster=$(pg_lsclusters -h | awk 'NR==1 {print $1" "$2}')
    pg_ctlcluster $cluster start
fi
wait_port 5432
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\""

for stub in SqlServer SpeedtestNode GeoIpProviders; do
    pkill -x "$stub" && sleep 1 || true
    dotnet build "$root/stubs/$stub" -v q -nologo >/dev/null
done
# The SQL Server stand-in resets its database when it starts.
nohup dotnet run --no-build --project "$root/stubs/SqlServer" -- --port 14330 >"$root/.run/sqlserver.log" 2>&1 &
nohup dotnet run --no-build --project "$root/stubs/SpeedtestNode" -- --urls https://127.0.0.1:9443 >"$root/.run/node.log" 2>&1 &
nohup dotnet run --no-build --project "$root/stubs/GeoIpProviders" -- --urls http://127.0.0.1:5081 >"$root/.run/geoip.log" 2>&1 &
wait_port 14330
wait_port 9443
wait_port 5081
