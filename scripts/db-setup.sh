#!/bin/bash
# Legt auf dem lokalen MariaDB-Server die zentrale Datenbank "mandanten" und eine Mandantendatenbank an
# (mehrfach aufrufbar): bash scripts/db-setup.sh [Mandantendatenbank] [Bezeichnung]
# Die Mandantendatenbank entsteht aus Datenbank/Mandant/*.sql (in Namensfolge), die zentrale aus Datenbank/mandanten.sql.
set -e
cd "$(dirname "$0")/.."
export LC_ALL=C  # Datenbank/Mandant/*.sql in Namensfolge (Byte-Ordnung), wie die Test-Fixtures sie lesen
DB="${1:-mand1}"
NAME="${2:-$DB}"
MYSQL="mysql --protocol=socket -uroot --default-character-set=utf8mb4"  # nicht latin1 aus LC_ALL=C
bash scripts/db-start.sh
$MYSQL -e "CREATE DATABASE IF NOT EXISTS \`mandanten\` CHARACTER SET utf8mb4"
$MYSQL mandanten < Datenbank/mandanten.sql
# Zugang des Programms zur zentralen Datenbank (MandantenServerHelper: Benutzer "client")
$MYSQL -e "CREATE USER IF NOT EXISTS 'client'@'localhost'; CREATE USER IF NOT EXISTS 'client'@'127.0.0.1';
  GRANT SELECT ON mandanten.* TO 'client'@'localhost', 'client'@'127.0.0.1';
  GRANT INSERT, UPDATE, DELETE ON mandanten.aktive_lizenzen_v4 TO 'client'@'localhost', 'client'@'127.0.0.1';"
$MYSQL -e "CREATE DATABASE IF NOT EXISTS \`$DB\` CHARACTER SET utf8mb4"
cat Datenbank/Mandant/*.sql | $MYSQL "$DB"
$MYSQL mandanten -e "INSERT IGNORE INTO mandanten (aName, aDbName, aHostname_IP, Port, eInterface) VALUES ('$NAME', '$DB', '127.0.0.1', 3306, 'MySql')"
echo "Datenbanken mandanten und $DB bereit."
