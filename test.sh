#!/usr/bin/env bash
# Builds and runs the tests. Starts PostgreSQL 15 where it is down and sets the login that the tests
# and the README's example use (user erplink, password erplink, database erplink).
set -euo pipefail
cd "$(dirname "$0")"

if ! pg_lsclusters -h | grep -q online; then
	pg_ctlcluster 15 main start
fi

su postgres -c "psql -q -v ON_ERROR_STOP=1" <<'SQL'
SELECT 'CREATE ROLE erplink LOGIN' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'erplink')\gexec
ALTER ROLE erplink PASSWORD 'erplink';
SELECT 'CREATE DATABASE erplink OWNER erplink' WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'erplink')\gexec
SQL

dotnet test tests/Selletec.ErpLink.VismaGlobal.Tests
