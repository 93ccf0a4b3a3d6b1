#!/usr/bin/env bash
# Installs (if missing), configures and starts the local MariaDB server, and creates the user that
# src/dbsettings.json names. Run as root. Used by .ci/run; the README gives the same command.
set -euo pipefail
export DEBIAN_FRONTEND=noninteractive

if [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update
  apt-get install -y mariadb-server
fi

# The model names tables in mixed case (Calibration), the raw-SQL migrations in lower case: one table for both.
mkdir -p /etc/mysql/mariadb.conf.d
printf '[mysqld]\nlower_case_table_names=1\n' > /etc/mysql/mariadb.conf.d/99-vision-db.cnf

service mariadb restart || service mariadb start
for _ in $(seq 1 60); do
  mysqladmin ping --silent >/dev/null 2>&1 && break
  sleep 1
done
mysqladmin ping --silent

mysql <<'SQL'
CREATE USER IF NOT EXISTS 'vision'@'localhost' IDENTIFIED BY 'vision';
GRANT ALL PRIVILEGES ON `blind-dog`.* TO 'vision'@'localhost';
FLUSH PRIVILEGES;
SQL
