#!/bin/bash
# Setzt aus dem mitgelieferten Mandanten-Schema (Datenbank/Mandant/*.sql) die Datei
# empty_<version>.dump.sql zusammen, die DatenbankManager.ErstelleMandanten ausfuehrt.
# Aufruf: scripts/mandant-dump.sh ZIELDATEI [VERSION]   (ZIELDATEI z.B. <DatenbankOrdner>/<Paket>/empty_4-4-1.dump.sql;
# ohne VERSION die des Programms aus Programm/Programm.cs)
set -e
cd "$(dirname "$0")/.."
export LC_ALL=C  # Datenbank/Mandant/*.sql in Namensfolge (Byte-Ordnung), wie die Test-Fixtures sie lesen
ziel="$1"; version="${2:-$(sed -n 's/.*AssemblyVersion("\([0-9]*\.[0-9]*\.[0-9]*\)\..*/\1/p' Programm/Programm.cs)}"
mkdir -p "$(dirname "$ziel")"
{
  echo "-- TYPE=DUMP"
  echo "-- PARTS=DUMP_STRUCTURE|DUMP_DATA"
  echo "-- DB-VERSION=$version"
  echo "-- SOURCE=\"127.0.0.1\";\"3306\";\"MYSQL\";\"empty\";\"empty\";\"\""
  for f in Datenbank/Mandant/*.sql; do cat "$f"; echo; done
  # die Version des leeren Mandanten (Versionsprüfung beim Anmelden und bei DbUpdate)
  echo "UPDATE mandant SET aZephirVersion='$version';"
} > "$ziel"
