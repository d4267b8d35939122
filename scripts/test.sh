#!/bin/bash
# Baut Programm und Tests und fuehrt die Tests unter Mono aus; letzte Zeile: "N passed, N failed".
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
bash scripts/db-start.sh
dotnet build Tests/Tests.csproj -v q -clp:NoSummary -nologo
RUNNER=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
OUT=$(mktemp)
set +e
X=""; [ -z "$DISPLAY" ] && command -v xvfb-run >/dev/null && X="xvfb-run -a"
$X mono "$RUNNER" Tests/bin/Debug/net48/Tests.dll -noappdomain -parallel none | tee "$OUT"
rc=${PIPESTATUS[0]}
set -e
line=$(grep -aE 'Total: [0-9]+' "$OUT" | tail -1); rm -f "$OUT"
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
[ -z "$line" ] && { echo "0 passed, 1 failed"; exit 1; }
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
[ "$rc" = 0 ] && [ "$failed" = 0 ]
