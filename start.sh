#!/usr/bin/env bash
# Starts PostgreSQL, creates the database where it is missing, builds the site and serves it at
# http://127.0.0.1:8080/PharmacyStoreAjaxRequest.aspx through fastcgi-mono-server4 behind nginx.
set -e
cd "$(dirname "$0")"
service postgresql start
psql_admin() { su postgres -c "psql -tAc \"$1\""; }
[ "$(psql_admin "SELECT 1 FROM pg_roles WHERE rolname = 'pharmacystore'")" = 1 ] || psql_admin "CREATE ROLE pharmacystore LOGIN PASSWORD 'pharmacystore'"
[ "$(psql_admin "SELECT 1 FROM pg_database WHERE datname = 'pharmacystore'")" = 1 ] || psql_admin "CREATE DATABASE pharmacystore OWNER pharmacystore"
PGPASSWORD=pharmacystore psql -h localhost -U pharmacystore -q -v ON_ERROR_STOP=1 -f db/schema.sql
dotnet build PharmacyStore.csproj
mkdir -p run
[ -f run/nginx.pid ] && nginx -p "$PWD" -c nginx.conf -s stop || true
pkill -f fastcgi-mono-server4 || true
nohup fastcgi-mono-server4 /applications=/:"$PWD"/src/ /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 &
nginx -p "$PWD" -c nginx.conf
for i in $(seq 120); do
    curl -sf -o /dev/null http://127.0.0.1:8080/PharmacyStoreAjaxRequest.aspx && exit 0
    sleep 1
done
echo "the page did not answer; see run/" >&2
exit 1
