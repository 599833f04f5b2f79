#!/bin/bash
# Starts a local MariaDB for the picture database on 127.0.0.1, port $MIVENIA_DB_PORT (default 3307),
# data in $MIVENIA_DB_DIR (default ~/.mivenia-db). The first start creates the database "mivenia"
# from mivenia.sql and the login given as arguments (default: anna, password anna), which is also a
# user of the pictures.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
dir="${MIVENIA_DB_DIR:-$HOME/.mivenia-db}"
port="${MIVENIA_DB_PORT:-3307}"
login="${1:-anna}"
password="${2:-anna}"
sql() { mariadb --no-defaults --socket="$dir/socket" -u root "$@"; }
if [ ! -d "$dir/data" ]; then
  mkdir -p "$dir"
  mariadb-install-db --no-defaults --datadir="$dir/data" --user="$(whoami)" > "$dir/install.log"
  new=1
fi
if ! mariadb-admin --no-defaults --socket="$dir/socket" -u root ping > /dev/null 2>&1; then
  mariadbd --no-defaults --datadir="$dir/data" --socket="$dir/socket" --pid-file="$dir/pid" \
    --port="$port" --bind-address=127.0.0.1 --skip-name-resolve --lower-case-table-names=1 \
    --user="$(whoami)" > "$dir/server.log" 2>&1 &
  for i in $(seq 60); do
    mariadb-admin --no-defaults --socket="$dir/socket" -u root ping > /dev/null 2>&1 && break
    sleep 1
  done
fi
if [ -n "$new" ]; then
  sql -e "CREATE DATABASE mivenia CHARACTER SET utf8mb4"
  sql mivenia < "$here/mivenia.sql"
  sql mivenia -e "CREATE USER '$login'@'%' IDENTIFIED BY '$password';
    GRANT ALL ON mivenia.* TO '$login'@'%';
    INSERT INTO benutzer (login, name) VALUES ('$login', '$login');"
fi
echo "picture database: 127.0.0.1:$port, database mivenia"
