#!/usr/bin/env bash
# The PostgreSQL server that the installer finds on the Windows machine, here the real one from
# Debian's packages: "start DIR PORT" makes a cluster of its own in DIR at the first start (the role
# postgres with the installer's default password, pgadmin00; password logins over TCP) and starts it
# on 127.0.0.1:PORT; "stop DIR" stops it. Run as root, the server runs as the user postgres.
set -euo pipefail
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
dir=$2
case $1 in
  start)
    if [ ! -f "$dir/PG_VERSION" ]; then
      mkdir -p "$dir"
      chmod 700 "$dir"
      if [ "$(id -u)" = 0 ]; then chown postgres: "$dir"; fi
      pw=$(mktemp)
      echo pgadmin00 > "$pw"
      chmod 644 "$pw"
      as_pg "$bin/initdb" -D "$dir" -U postgres --pwfile="$pw" --auth-host=scram-sha-256 --auth-local=peer >/dev/null
      rm -f "$pw"
    fi
    as_pg "$bin/pg_ctl" -D "$dir" -l "$dir/server.log" -o "-c listen_addresses=127.0.0.1 -p $3 -k $dir" -w start >/dev/null ;;
  stop)
    as_pg "$bin/pg_ctl" -D "$dir" -m fast -w stop >/dev/null ;;
esac
