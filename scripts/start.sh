#!/bin/bash
# Startet das Desktop-Programm unter Xvfb: MariaDB starten, bauen, ausfuehren.
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
for p in mono-complete:mono xvfb:xvfb-run xauth:xauth; do
  command -v "${p#*:}" >/dev/null 2>&1 || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${p%%:*}" >/dev/null; }
done
bash scripts/db-start.sh
dotnet build Programm/Programm.csproj -v q -clp:NoSummary -nologo
exec xvfb-run -a mono Programm/bin/Debug/net48/Programm.exe "$@"
