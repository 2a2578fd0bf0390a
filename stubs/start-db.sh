#!/usr/bin/env bash
# Starts the MariaDB server that stands in for the program's data server: its own data folder, bound to
# 127.0.0.1 on the port from src/App.config, utf8mb4; the login sa with the password from the settings, and
# the database master with table Account and a view sysdatabases. Run again while it runs, it does nothing.
set -e
cfg="$(cd "$(dirname "$0")" && pwd)/../src/App.config"
get() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$cfg"; }
port=$(get Port); pw=$(get Password)
dir=${BUSINESS_DB_DIR:-/tmp/business-db}
if mariadb-admin --protocol=tcp -h127.0.0.1 -P"$port" -usa -p"$pw" ping >/dev/null 2>&1; then exit 0; fi
[ -d "$dir/mysql" ] || mariadb-install-db --user=root --datadir="$dir" --auth-root-authentication-method=normal >/dev/null
mariadbd --user=root --datadir="$dir" --socket="$dir/sock" --port="$port" --bind-address=127.0.0.1 \
  --character-set-server=utf8mb4 >"$dir.log" 2>&1 &
for i in $(seq 60); do mariadb-admin --socket="$dir/sock" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
mariadb --socket="$dir/sock" -uroot <<SQL
create user if not exists 'sa'@'%' identified by '$pw';
create user if not exists 'sa'@'localhost' identified by '$pw';
grant all on *.* to 'sa'@'%' with grant option;
grant all on *.* to 'sa'@'localhost' with grant option;
create database if not exists master;
create table if not exists master.Account (DatabaseName varchar(128) not null primary key, Remark varchar(200));
create or replace view master.sysdatabases as select SCHEMA_NAME as name from information_schema.SCHEMATA;
SQL
