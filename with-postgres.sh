#!/usr/bin/env bash
# Starts a throwaway PostgreSQL on 127.0.0.1, runs the given command with its connection string in
# TORSAVEX_PG, then stops the server, removes its folder and exits with the command's exit code.
set -eu
find_initdb() { command -v initdb || ls /usr/lib/postgresql/*/bin/initdb 2>/dev/null | sort -V | tail -n 1; }
initdb=$(find_initdb || true)
if [ -z "$initdb" ]; then
    apt-get update
    apt-get install -y postgresql
    initdb=$(find_initdb)
fi
bin=$(dirname "$initdb")
port=55439
dir=$(mktemp -d)
chown postgres "$dir"
trap 'runuser -u postgres -- "$bin/pg_ctl" -D "$dir/data" -m fast stop >/dev/null 2>&1; rm -rf "$dir"' EXIT
runuser -u postgres -- "$bin/initdb" -D "$dir/data" -U postgres -A trust >/dev/null
runuser -u postgres -- "$bin/pg_ctl" -D "$dir/data" -l "$dir/log" -w -o "-c listen_addresses=127.0.0.1 -p $port -k $dir" start >/dev/null
export TORSAVEX_PG="Host=127.0.0.1;Port=$port;Username=postgres;Database=postgres"
"$@"
