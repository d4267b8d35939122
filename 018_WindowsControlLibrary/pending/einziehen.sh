#!/bin/bash
# Zieht den 018-Fensterknoten ein, sobald der WaWi-Knoten (012) in der Übersetzung ist.
# Aus der Wurzel des Arbeitsbaums: bash 018_WindowsControlLibrary/pending/einziehen.sh
# - verschiebt die Entwürfe aus 018_WindowsControlLibrary/pending nach src (README: "Where each draft goes"),
#   FensterTests.cs nach Tests/Fenster/,
# - ersetzt die 018-Zeilen von Programm/Ausgeschlossen.txt durch pending/Ausgeschlossen.knoten.txt,
# - setzt den Main-Rumpf (pending/Programm.cs.Main) als Programm/Programm.cs ein.
# Danach: python3 scripts/exclusions.py, bauen, bash scripts/test.sh, git add -A, commit.
set -e
P=018_WindowsControlLibrary/pending
W=018_WindowsControlLibrary/src/WindowsControlLibrary
[ -f "$P/Programm.cs.Main" ] || { echo "kein $P (schon eingezogen?)"; exit 1; }
zieh() { mkdir -p "$1"; for f in "${@:2}"; do mv "$P/$f" "$1/$f"; done; }
zieh "$W/Base" SuchPanel.cs ZephirBaseDialog.Validierung.cs
zieh "$W/SpecialControls" DecimalTextBox.cs EditableComboBox.cs NeuerEintragEventHandler.cs
zieh "$W/SpecialControls/TreeListView" TreeListView.cs TreeListViewExpandMethod.cs TreeListViewItem.cs \
  TreeListViewItemCollection.cs TreeListViewSelectedItems.cs ITreeListViewItem.cs
zieh "$W/BankenControls" BankPicker.cs BankSuchPanel.cs
zieh "$W/AnschriftControls" OrtsauswahlPopup.cs
zieh "$W/BaseControls/ListViewControl" ZephirSqlListView.cs
zieh "$W/BaseControls" RtfPalette.cs UhrzeitDialog.cs
zieh Tests/Fenster FensterTests.cs
mv "$P/Programm.cs.Main" Programm/Programm.cs
python3 - "$P/Ausgeschlossen.knoten.txt" <<'PY'
import sys
p='Programm/Ausgeschlossen.txt'
alt=[l for l in open(p,encoding='utf-8') if not l.startswith('018_')]
neu=[l if l.endswith('\n') else l+'\n' for l in open(sys.argv[1],encoding='utf-8') if l.strip()]
open(p,'w',encoding='utf-8').write(''.join(sorted(alt+neu)))
PY
rm "$P/Ausgeschlossen.knoten.txt"
echo "018-Knoten eingezogen; übrig in $P:"; ls "$P"
