#!/usr/bin/env bash
# The start: builds, starts the SQL Server stand-in with db/ loaded into the database Example (and
# Example_P), runs the example (arguments: PIN code and post office), then stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build DataAccess.slnx -v q -nologo -clp:ErrorsOnly
data=$(mktemp -d)
scripts=()
for f in db/main/*.sql; do scripts+=("Example=$f"); done
for f in db/p/*.sql; do scripts+=("Example_P=$f"); done
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14334 "$data" "${scripts[@]}" > "$data/server.log" &
server=$!
trap 'kill $server; rm -rf "$data"' EXIT
until grep -q listening "$data/server.log"; do
    kill -0 $server
    sleep 0.2
done
mono example/bin/Debug/net48/Example.exe "$@"
