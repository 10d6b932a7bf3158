#!/usr/bin/env bash
# Starts the installer on this machine: builds, starts PostgreSQL and the stand-ins of the package
# repository and the licence server, prepares the run folder and runs ServTermInstall.exe under Mono
# (under Xvfb when there is no display) with its arguments; stops what it started when it exits.
#   ./start.sh [-showmsi|-install|-uninstall|-repair]
# Run folder: $RUN_DIR (default /tmp/servterm-run), kept from run to run. Ports: $REPO_PORT (8680),
# $LICENCE_PORT (8642), $PG_PORT (5432).
set -euo pipefail
cd "$(dirname "$0")"
repo=$PWD
run=${RUN_DIR:-/tmp/servterm-run}
repo_port=${REPO_PORT:-8680}
licence_port=${LICENCE_PORT:-8642}
pg_port=${PG_PORT:-5432}

dotnet build ServTerm.slnx -nologo -v q

pids=()
pg_started=
pgsql_link=
cleanup() {
  for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done
  if [ -n "$pgsql_link" ]; then rm -f /pgsql; fi
  if [ -n "$pg_started" ]; then stubs/postgres.sh stop "$run/pgdata" || true; fi
}
trap cleanup EXIT
wait_port() {
  for _ in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return; sleep 0.1; done
  echo "nothing answers on port $1" >&2
  exit 1
}

# The run folder: the program with its config file, and what the code's "C:\..." names stand for
# (they are relative file names in the working folder).
mkdir -p "$run/HulaPOS" "$run/HulaData" "$run/home"
cp -r 003_ServTermInstall/bin/Debug/net48/. "$run/"
echo "$run/HulaPOS" > "$run/C:\\HULAROOT.ini"
echo "$run/HulaData" > "$run/C:\\HULADATA.ini"
setup_ini="$run/HulaPOS/Install\\Setup.ini"   # Path.Combine(AppRootDir, "Install\\Setup.ini")
[ -f "$setup_ini" ] || printf '{\n  URI = "";\n}\n' > "$setup_ini"
sed -i "s|URI = \"[^\"]*\";|URI = \"http://127.0.0.1:$repo_port/\";|" "$setup_ini"
cfg="$run/ServTermInstall.exe.config"
sed -i '/key="BillingApiUrl"/d' "$cfg"
grep -q '<appSettings>' "$cfg" || sed -i 's|</configuration>|  <appSettings>\n  </appSettings>\n</configuration>|' "$cfg"
sed -i "s|<appSettings>|<appSettings>\n    <add key=\"BillingApiUrl\" value=\"http://127.0.0.1:$licence_port/bapi/\" />|" "$cfg"

# Windows's registry is Mono's, kept in the run folder; Windows has this key, Mono's starts empty.
export MONO_REGISTRY_PATH="$run/registry"
(cd "$run" && "$repo/stubs/commands/REG" add 'HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall' /f >/dev/null)

stubs/postgres.sh start "$run/pgdata" "$pg_port"
# The code looks for psql at /pgsql/bin/psql.exe (MyIO.GetPostgresExePath: \pgsql on the current
# drive): while the installer runs, /pgsql links to the run folder's pgsql, whose psql.exe is psql.
mkdir -p "$run/pgsql/bin"
printf '#!/bin/sh\nexec psql "$@"\n' > "$run/pgsql/bin/psql.exe"
chmod +x "$run/pgsql/bin/psql.exe"
if [ ! -e /pgsql ]; then ln -s "$run/pgsql" /pgsql; pgsql_link=1; fi
pg_started=1
python3 stubs/repository/server.py "$repo_port" 2>>"$run/repository.log" &
pids+=($!)
mono stubs/LicenceServer/bin/Debug/net48/LicenceServer.exe "$licence_port" >>"$run/licence.log" 2>&1 &
pids+=($!)
wait_port "$repo_port"
wait_port "$licence_port"

if [ -z "${DISPLAY:-}" ]; then
  n=99
  while [ -e "/tmp/.X11-unix/X$n" ] || [ -e "/tmp/.X$n-lock" ]; do n=$((n + 1)); done
  Xvfb ":$n" -screen 0 1280x1024x24 -nolisten tcp 2>>"$run/xvfb.log" &
  pids+=($!)
  export DISPLAY=":$n"
  for _ in $(seq 100); do [ -e "/tmp/.X11-unix/X$n" ] && break; sleep 0.1; done
  echo "Xvfb display $DISPLAY"
fi

# Windows commands first on the PATH; Mono's registry of the current user in the run folder too.
set +e
(cd "$run" && PATH="$repo/stubs/commands:$PATH" PGPORT="$pg_port" XAUTHORITY="${XAUTHORITY:-$HOME/.Xauthority}" HOME="$run/home" \
  mono ServTermInstall.exe "$@")
rc=$?
echo "installer exited ($rc); log: $run/logs\\ServTermInstall.log, commands: $run/commands.log"
exit "$rc"
