#!/bin/bash
# Startet den lokalen MariaDB-Server (127.0.0.1:3306), falls er noch nicht laeuft.
set -e
# Tabellennamen ohne Gross-/Kleinschreibung, wie auf dem Windows-Server, fuer den die SQL des Codes geschrieben ist
# (sie nennt dieselbe Tabelle mal "zephirService", mal "zephirservice"); gilt ab dem naechsten Start des Servers.
CNF=/etc/mysql/mariadb.conf.d/99-tabellennamen.cnf
[ -f $CNF ] || { mkdir -p /etc/mysql/mariadb.conf.d; printf '[mysqld]\nlower_case_table_names=1\n' > $CNF; }
if ! command -v mysqld >/dev/null 2>&1 && ! command -v mariadbd >/dev/null 2>&1; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mysqladmin ping >/dev/null 2>&1; then
  service mariadb start >/dev/null 2>&1 || (mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld && (mysqld_safe --user=mysql >/dev/null 2>&1 &))
  for i in $(seq 1 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysqladmin ping >/dev/null
[ "$(mysql --protocol=socket -uroot -N -e 'SELECT @@lower_case_table_names')" = 1 ] || echo "Hinweis: MariaDB laeuft noch mit lower_case_table_names=0; $CNF gilt nach einem Neustart des Servers." >&2
