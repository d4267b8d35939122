#!/bin/bash
# Startet das Desktop-Programm: MariaDB starten, fehlende Datenbanken (zentrale "mandanten" und der Mandant)
# aus dem mitgelieferten Schema anlegen, den ersten Anwender "admin" einrichten, bauen und ausfuehren
# (ohne DISPLAY unter Xvfb). Aufruf: bash scripts/start.sh [Mandantendatenbank]
# Die Lizenzpruefung bleibt in Kraft: ohne Dongle endet der Start an der Lizenzmeldung.
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# MainHelper liest SystemRoot (unter Windows immer gesetzt)
export SystemRoot="${SystemRoot:-C:\\Windows}"
# Trace-Ausgaben des Programms (Start, Lizenz, Fehler) auf die Konsole
export MONO_TRACE_LISTENER="${MONO_TRACE_LISTENER:-Console.Out}"
DB="${1:-mand1}"
for p in mono-complete:mono xvfb:xvfb-run xauth:xauth; do
  command -v "${p#*:}" >/dev/null 2>&1 || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${p%%:*}" >/dev/null; }
done
bash scripts/db-start.sh
MYSQL="mysql --protocol=socket -uroot"

# Datenbanken (fehlende Tabellen) und erster Anwender; mehrfach ausfuehrbar
bash scripts/db-setup.sh "$DB" >/dev/null
$MYSQL "$DB" < Datenbank/Erster_Benutzer.sql
# Datenbankkonto des Anwenders admin, wie User.GetCryptedUser es bildet (CryptoClass.Crypt: SHA-256, 32 Hex-Zeichen)
crypt() { printf '%s' "$1" | sha256sum | cut -c1-32 | tr 'a-f' 'A-F'; }
konto=$(crypt "admin@$DB")
if [ -z "$($MYSQL -N -e "SELECT 1 FROM mysql.user WHERE User='$konto'")" ]; then
  kennwort="${ZEPHIR_ADMIN_KENNWORT:-$(head -c 9 /dev/urandom | base64 | tr -d '/+=')}"
  $MYSQL -e "CREATE USER '$konto'@'%' IDENTIFIED BY '$(crypt "admin:$kennwort@$DB")';
    GRANT ALL PRIVILEGES ON *.* TO '$konto'@'%' WITH GRANT OPTION;"
  echo "Erster Anwender im Mandanten $DB: admin, Kennwort: $kennwort"
fi

dotnet build Programm/Programm.csproj -v q -clp:NoSummary -nologo
# Einstellungen (HKCU\SOFTWARE\Valnefen\ZEPHIR): der Mandanten-Server ist dieser Rechner
csharp -e 'using (var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Valnefen\ZEPHIR")) { if (string.IsNullOrEmpty(k.GetValue("Server") as string)) { k.SetValue("Server", "127.0.0.1"); k.SetValue("Port", "3306"); } }' >/dev/null
if [ -n "$DISPLAY" ]; then
  exec mono Programm/bin/Debug/net48/Programm.exe
fi
echo "Ohne Bildschirm laeuft das Programm unter Xvfb (Meldungen als Trace hier); beenden mit Strg+C."
exec xvfb-run -a mono Programm/bin/Debug/net48/Programm.exe
