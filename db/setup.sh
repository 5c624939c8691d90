#!/bin/sh
# Creates the record editor's database: starts the PostgreSQL 15 cluster (creating it when
# missing), creates role "meddoc" (password meddoc), drops and recreates database "meddoc"
# (or $MEDDOC_DB), then loads schema.sql, seed.sql and every other db/*.sql in name order.
# Run as root on Debian.
set -e
DB_DIR="$(cd "$(dirname "$0")" && pwd)"
DB="${MEDDOC_DB:-meddoc}"

if ! pg_lsclusters -h 2>/dev/null | grep -q '^15 \+main '; then
    pg_createcluster 15 main >/dev/null
fi
if ! pg_lsclusters -h | grep -q '^15 \+main .* online'; then
    pg_ctlcluster 15 main start
fi

psql_admin() {
    su postgres -c "psql -X -q -v ON_ERROR_STOP=1 -p 5432 $*"
}

psql_admin "-d postgres" <<SQL
SET client_min_messages = warning;
DROP DATABASE IF EXISTS $DB WITH (FORCE);
DO \$\$ BEGIN
    IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'meddoc') THEN
        CREATE ROLE meddoc LOGIN PASSWORD 'meddoc';
    END IF;
END \$\$;
CREATE DATABASE $DB OWNER meddoc ENCODING 'UTF8' TEMPLATE template0;
SQL

load() {
    PGPASSWORD=meddoc psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p 5432 -U meddoc -d "$DB" -f "$1" >/dev/null
}

load "$DB_DIR/schema.sql"
load "$DB_DIR/seed.sql"
for f in "$DB_DIR"/*.sql; do
    case "$(basename "$f")" in
        schema.sql|seed.sql) ;;
        *) load "$f" ;;
    esac
done
echo "database $DB ready"
