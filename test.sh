#!/usr/bin/env bash
# Builds every part of the project and runs the tests under Mono, with a PostgreSQL server of its
# own for the installer's SQL tests (on the port psql finds in PGPORT), Mono's registry in a folder of
# their own (the machine's in MONO_REGISTRY_PATH, the user's under HOME) and, without a display, Xvfb
# for the installer's window.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ServTerm.slnx -nologo -v q
work=$(mktemp -d) pgdata=$(mktemp -d)
export PGPORT=${PGPORT:-55432}
pids=()
pgsql_link=
cleanup() {
  for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done
  if [ -n "$pgsql_link" ]; then rm -f /pgsql; fi
  stubs/postgres.sh stop "$pgdata" || true
  rm -rf "$work" "$pgdata"
}
trap cleanup EXIT
stubs/postgres.sh start "$pgdata" "$PGPORT"
# The uninstall finds psql at \pgsql\bin\psql.exe on the current drive (MyIO.GetPostgresExePath).
mkdir -p "$work/pgsql/bin"
printf '#!/bin/sh\nexec psql "$@"\n' > "$work/pgsql/bin/psql.exe"
chmod +x "$work/pgsql/bin/psql.exe"
if [ ! -e /pgsql ]; then ln -s "$work/pgsql" /pgsql; pgsql_link=1; fi
if [ -z "${DISPLAY:-}" ]; then
  n=99
  while [ -e "/tmp/.X11-unix/X$n" ] || [ -e "/tmp/.X$n-lock" ]; do n=$((n + 1)); done
  Xvfb ":$n" -screen 0 1280x1024x24 -nolisten tcp 2>/dev/null &
  pids+=($!)
  export DISPLAY=":$n"
  for _ in $(seq 100); do [ -e "/tmp/.X11-unix/X$n" ] && break; sleep 0.1; done
fi
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
set +e
HOME=$work/home MONO_REGISTRY_PATH=$work/registry mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -parallel none | tee "$work/xunit-output.txt"
rc=${PIPESTATUS[0]}
set -e
awk '/Tests  Total:/ { gsub(",", ""); total = $3; failed = $7 + $5 } END { print total - failed " passed, " failed " failed" }' "$work/xunit-output.txt"
exit "$rc"
