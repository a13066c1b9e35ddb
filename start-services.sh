#!/usr/bin/env bash
# Starts what the web service needs and can be run again without harm: PostgreSQL (Debian's cluster),
# the role's password, the database and both migrations.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v pg_ctlcluster >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
version=$(ls /etc/postgresql | sort -n | tail -n 1)
# A fresh machine may hold stale lock files whose pid now belongs to another process, so the
# socket decides whether the server runs, and a server that does not answer starts without them.
if ! pg_isready -q; then
  rm -f "/var/lib/postgresql/$version/main/postmaster.pid" /var/run/postgresql/.s.PGSQL.5432.lock
  pg_ctlcluster "$version" main start
fi
runuser -u postgres -- psql -q -c "ALTER ROLE postgres PASSWORD 'postgres'"
runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_database WHERE datname = 'geocoding'" | grep -q 1 \
  || runuser -u postgres -- createdb geocoding

dotnet tool restore >/dev/null
(cd src/GeocodingAPI && dotnet ef database update >database-update.log 2>&1) \
  || { cat src/GeocodingAPI/database-update.log; exit 1; }

# The stand-in for the chat completion (OPENAI_ENDPOINT=http://127.0.0.1:9100/v1) and the lookup
# service on localhost:9000, each started only when its port is not taken yet.
start_stub() {
  (exec 3<>"/dev/tcp/127.0.0.1/$2") 2>/dev/null && return
  setsid nohup python3 "stubs/$1.py" >"stubs/$1.log" 2>&1 </dev/null &
}
start_stub chat_completion 9100
start_stub lookup_service 9000
