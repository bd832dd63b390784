#!/usr/bin/env bash
# Starts the machine's PostgreSQL (installing it if missing) and loads db/schema.sql into the
# database ludo, owned by the role ludo (password ludo). Running it again changes nothing.
set -euo pipefail

schema="$(cd "$(dirname "$0")" && pwd)/schema.sql"
cd /tmp	# a directory the postgres user may enter

# Root does the work itself; anyone else goes through sudo.
sudo=""
[ "$(id -u)" -eq 0 ] || sudo="sudo"
as_pg() {
	if [ -z "$sudo" ]; then runuser -u postgres -- "$@"; else sudo -u postgres "$@"; fi
}

if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
	$sudo apt-get update && $sudo apt-get install -y postgresql
fi

# The first cluster the machine has; a "main" one for the newest version if it has none.
read -r ver name port status < <(pg_lsclusters -h | awk '{print $1, $2, $3, $4; exit}') || true
if [ -z "${ver:-}" ]; then
	ver=$(ls /usr/lib/postgresql | sort -V | tail -n 1)
	$sudo pg_createcluster "$ver" main
	read -r ver name port status < <(pg_lsclusters -h | awk '{print $1, $2, $3, $4; exit}')
fi

if [ "$status" != "online" ]; then
	$sudo pg_ctlcluster "$ver" "$name" start
fi

for _ in $(seq 1 30); do
	pg_isready -q -p "$port" && break
	sleep 1
done
pg_isready -p "$port"

psql_pg() { as_pg psql -p "$port" -v ON_ERROR_STOP=1 -qtA "$@"; }

if [ -z "$(psql_pg -c "SELECT 1 FROM pg_roles WHERE rolname = 'ludo'")" ]; then
	psql_pg -c "CREATE ROLE ludo LOGIN PASSWORD 'ludo'"
fi
if [ -z "$(psql_pg -c "SELECT 1 FROM pg_database WHERE datname = 'ludo'")" ]; then
	psql_pg -c "CREATE DATABASE ludo OWNER ludo"
fi

# The table belongs to ludo, as if ludo had made it.
{ echo "SET client_min_messages = warning; SET ROLE ludo;"; cat "$schema"; } | psql_pg -d ludo

echo "PostgreSQL $ver/$name on port $port: database ludo ready"
