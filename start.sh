#!/usr/bin/env bash
# Starts the installer on this machine: builds, starts PostgreSQL and the stand-ins of the package
# repository and the licence server, prepares the run folder and runs ServTermInstall.exe under Mono
# (under Xvfb when there is no display) with its arguments; stops what it started when it exits.
#   ./start.sh [-showmsi|-install|-uninstall|-repair]
# Run folder: $RUN_DIR (default /tmp/servterm-run), kept from run to run. Ports: $REPO_PORT (8680),
# $LICENCE_PORT (8642), $PG_PORT (5432). HAND_INSTALLATION=1 first lays out an installation by hand
# (stubs/installation.sh) for the uninstall; REPO_DELAY=<seconds> slows each download of the repository.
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
cp -r ServTermInstall/bin/Debug/net48/. "$run/"
echo "$run/HulaPOS" > "$run/C:\\HULAROOT.ini"
echo "$run/HulaData" > "$run/C:\\HULADATA.ini"
setup_ini="$run/HulaPOS/Install\\Setup.ini"   # Path.Combine(AppRootDir, "Install\\Setup.ini")
[ -f "$setup_ini" ] || printf '{\n  URI = "";\n}\n' > "$setup_ini"
sed -i "s|URI = \"[^\"]*\";|URI = \"http://127.0.0.1:$repo_port/\";|" "$setup_ini"
cfg="$run/ServTermInstall.exe.config"
sed -i '/key="BillingApiUrl"/d' "$cfg"
grep -q '<appSettings>' "$cfg" || sed -i 's|</configuration>|  <appSettings>\n  </appSettings>\n</configuration>|' "$cfg"
sed -i "s|<appSettings>|<appSettings>\n    <add key=\"BillingApiUrl\" value=\"http://127.0.0.1:$licence_port/bapi/\" />|" "$cfg"

# The server T1 is this machine: its shares hulapos$ and huladata$ are the run folder's folders
# \\T1\hulapos$ and \\T1\huladata$ (the NET stand-in's "net use" connects them), laid out as a
# server install leaves its HulaPOS and HulaData folders: the repository's packages in
# install\5_0_0_0, its install data (install/install.dat, written by the program's own xHexdIni) and
# the screen and icons of the repository's first template. Where the code joins a share's file name
# with backslashes only, that name is a hard link to the file (Mono reads a symbolic link's own size).
t1app="$run/\\\\T1\\hulapos\$" t1data="$run/\\\\T1\\huladata\$"
rm -rf "$run/\\\\T1\\"*
mkdir -p "$t1app/install\\5_0_0_0" "$t1app/install" "$t1data"
python3 -B -c 'import os, sys; sys.path.insert(0, "stubs/repository"); import server
exes, out = "stubs/repository/tree/repos/hula/5.0/install/exes", sys.argv[1]
for name in os.listdir(exes):
    if name.endswith(".zip"): open(os.path.join(out, name), "wb").write(server.zip_of(os.path.join(exes, name)))' "$t1app/install\\5_0_0_0"
cp stubs/repository/tree/repos/hula/5.0/install/exes/version.txt "$t1app/install\\5_0_0_0/"
for f in screen icons; do cp -r stubs/repository/tree/repos/hula/5.0/install/schema/Quick_Service/$f.zip/$f "$t1data/"; done
(cd "$run" && T1APP="$t1app" MONO_PATH="$run" csharp -r:ServTermInstall.exe -e 'var i = new TalroLor.xHexdIni();
  i.IniWriteValue("ACONN", "ALTAID", "1001"); i.IniWriteValue("ACONN", "APK", "T1APIKEY0001");
  i.IniWriteValue("ACONN", "LOCN", "1"); i.IniWriteValue("ACONN", "LOCA_NAME", "Store 1");
  if (!i.WriteIni(Environment.GetEnvironmentVariable("T1APP") + "/install/install.dat", true)) Environment.Exit(1);' >/dev/null)
ln "$t1app/install/install.dat" "$run/\\\\T1\\hulapos\$\\install\\install.dat"
for f in desktop.zip hulaPos.zip printServer.zip uninstall.zip version.txt; do
  ln "$t1app/install\\5_0_0_0/$f" "$run/\\\\T1\\hulapos\$\\install\\5_0_0_0\\$f"
done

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
if [ -n "${HAND_INSTALLATION:-}" ]; then stubs/installation.sh "$run" "$pg_port"; fi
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
(cd "$run" && PATH="$repo/stubs/commands:$PATH" WINHOST_DIR="$run" PGPORT="$pg_port" XAUTHORITY="${XAUTHORITY:-$HOME/.Xauthority}" HOME="$run/home" \
  mono ServTermInstall.exe "$@")
rc=$?
echo "installer exited ($rc); log: $run/logs\\ServTermInstall.log, commands: $run/commands.log"
exit "$rc"
