#!/usr/bin/env bash
# Stand-in for SQL Server on this machine: installs PostgreSQL (Debian package) if missing, starts it,
# sets the password that src/appsettings.json uses, and loads compat.sql into template1 so that every
# database the program creates has the SQL Server names its schema uses.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)

if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi

if [ -z "$(pg_lsclusters -h)" ]; then
    pg_createcluster "$(ls /usr/lib/postgresql | sort -n | tail -1)" main
fi
read -r version cluster _ < <(pg_lsclusters -h | head -1)
pg_lsclusters -h | head -1 | grep -q online || pg_ctlcluster "$version" "$cluster" start

for i in $(seq 1 30); do
    su postgres -c "psql -qAt -c 'select 1'" >/dev/null 2>&1 && break
    sleep 1
done

# one database per context and one host per test class: more connections than the default 100
if [ "$(su postgres -c "psql -qAt -c 'show max_connections'")" -lt 1000 ]; then
    su postgres -c "psql -q -c 'ALTER SYSTEM SET max_connections = 1000'"
    pg_ctlcluster "$version" "$cluster" restart
fi

su postgres -c "psql -q -v ON_ERROR_STOP=1 -c \"ALTER USER postgres PASSWORD 'brivitro'\""
su postgres -c "psql -q -v ON_ERROR_STOP=1 -d template1" < "$here/compat.sql"
echo "PostgreSQL $version/$cluster is up on 127.0.0.1:5432"
