#!/usr/bin/env bash
# Builds every part of the project and runs the tests under Mono, with a PostgreSQL server of its
# own for the installer's SQL tests (on the port psql finds in PGPORT).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ServTerm.slnx -nologo -v q
pgdata=$(mktemp -d)
export PGPORT=${PGPORT:-55432}
stubs/postgres.sh start "$pgdata" "$PGPORT"
trap 'stubs/postgres.sh stop "$pgdata"; rm -rf "$pgdata"' EXIT
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
set +e
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -parallel none | tee /tmp/xunit-output.txt
rc=${PIPESTATUS[0]}
set -e
awk '/Tests  Total:/ { gsub(",", ""); total = $3; failed = $7 + $5 } END { print total - failed " passed, " failed " failed" }' /tmp/xunit-output.txt
exit "$rc"
