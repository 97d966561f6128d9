#!/bin/bash
# Sets up the local syteria database and its ODBC data source for the client (run as root).
#  - starts the local PostgreSQL cluster on port 5432 (creates one if there is none),
#  - creates role syteria (password syteria) and database syteria owned by it,
#  - (re)loads schema.sql and sample.sql from this folder as role syteria,
#  - writes the unixODBC DSN [syteria] into $HOME/.odbc.ini (other DSNs are kept),
#  - writes the Mono registry values the client reads (HKCU\Software\ODBC\ODBC.INI).
# Safe to run again: every step checks first or replaces only what it owns.
set -euo pipefail

DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
PORT=5432
DSN=syteria
DRIVER="PostgreSQL Unicode"

# --- PostgreSQL cluster on port 5432 ------------------------------------------------------
CLUSTER="$(pg_lsclusters -h | awk -v p="$PORT" '$3 == p && !f {print $1 " " $2; f = 1}')"
if [ -z "$CLUSTER" ]; then
    VERSION="$(ls -d /usr/lib/postgresql/*/bin/postgres | cut -d/ -f5 | sort -V | tail -n 1)"
    NAME=main
    if [ -d "/etc/postgresql/$VERSION/main" ]; then NAME=syteria; fi
    pg_createcluster --port "$PORT" "$VERSION" "$NAME" >/dev/null
    CLUSTER="$VERSION $NAME"
fi
read -r VERSION NAME <<<"$CLUSTER"
if ! pg_ctlcluster "$VERSION" "$NAME" status >/dev/null 2>&1; then
    pg_ctlcluster "$VERSION" "$NAME" start
fi
for _ in $(seq 30); do
    pg_isready -q -h localhost -p "$PORT" && break
    sleep 1
done

# --- role and database --------------------------------------------------------------------
as_postgres() { (cd / && runuser -u postgres -- psql -p "$PORT" -X -q -v ON_ERROR_STOP=1 "$@"); }
if [ "$(as_postgres -tAc "SELECT 1 FROM pg_roles WHERE rolname = 'syteria'")" = 1 ]; then
    as_postgres -c "ALTER ROLE syteria LOGIN PASSWORD 'syteria'"
else
    as_postgres -c "CREATE ROLE syteria LOGIN PASSWORD 'syteria'"
fi
if [ "$(as_postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'syteria'")" != 1 ]; then
    as_postgres -c "CREATE DATABASE syteria OWNER syteria ENCODING 'UTF8' TEMPLATE template0"
fi

# --- schema and sample data (as role syteria, in one transaction) -------------------------
PGPASSWORD=syteria psql -h localhost -p "$PORT" -U syteria -d syteria -X -q \
    -v ON_ERROR_STOP=1 --single-transaction \
    -c "SET client_min_messages = warning" \
    -f "$DIR/schema.sql" -f "$DIR/sample.sql"

# --- unixODBC DSN in $HOME/.odbc.ini (only the [syteria] section is replaced) -------------
ODBCINI_FILE="$HOME/.odbc.ini"
TMP="$(mktemp)"
if [ -f "$ODBCINI_FILE" ]; then
    awk -v s="[$DSN]" '
        /^[[:space:]]*\[/ { h = $0; gsub(/[[:space:]]/, "", h); skip = (h == s) }
        !skip' "$ODBCINI_FILE" > "$TMP"
    if [ -n "$(tail -n 1 "$TMP")" ]; then echo >> "$TMP"; fi
fi
cat >> "$TMP" <<EOF
[$DSN]
Driver=$DRIVER
Servername=localhost
Port=$PORT
Database=syteria
Username=syteria
Password=syteria
EOF
cat "$TMP" > "$ODBCINI_FILE"
rm -f "$TMP"

# --- Mono registry: HKCU\Software\ODBC\ODBC.INI ------------------------------------------
REG="$HOME/.mono/registry/CurrentUser/software/odbc/odbc.ini"
mkdir -p "$REG/odbc data sources" "$REG/$DSN"
SOURCES="$REG/odbc data sources/values.xml"
ENTRY="<value name=\"$DSN\" type=\"string\">$DRIVER</value>"
if [ -f "$SOURCES" ] && grep -q '</values>' "$SOURCES"; then
    # Keep the other data sources; replace only this one.
    ENTRY="$ENTRY" DSN="$DSN" perl -0777 -i -pe \
        's{<value\s+name="\Q$ENV{DSN}\E"\s[^>]*>[^<]*</value>\s*}{}g;
         s{</values>}{$ENV{ENTRY}\n</values>}' "$SOURCES"
else
    printf '<values>\n%s\n</values>\n' "$ENTRY" > "$SOURCES"
fi
cat > "$REG/$DSN/values.xml" <<EOF
<values>
<value name="Driver" type="string">$DRIVER</value>
<value name="Servername" type="string">localhost</value>
<value name="Port" type="string">$PORT</value>
<value name="Database" type="string">syteria</value>
</values>
EOF

echo "syteria database and DSN ready (PostgreSQL $VERSION/$NAME, port $PORT)"
