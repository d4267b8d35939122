#!/usr/bin/env python3
# Pflegt Programm/Ausgeschlossen.txt: baut Programm.csproj wiederholt und nimmt jede Datei des ersten Commits,
# die noch Fehler hat, mit dem ersten Fehler als Grund aus dem Build, bis der Build gelingt.
#   --reset  beginnt wieder mit allen Dateien; Eintraege, deren Grund mit "copy" oder "kept out" beginnt, bleiben.
import re, subprocess, sys, os, collections
root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
liste = os.path.join(root, 'Programm', 'Ausgeschlossen.txt')
muster = re.compile(r'^(.+?\.cs)\((\d+),(\d+)\): error (CS\d+): (.*?) \[.*\]$')
erster = set(subprocess.run(['git', '-c', 'core.quotepath=off', 'ls-tree', '-r', '--name-only', 'b6e2a40'], cwd=root,
                            capture_output=True, text=True).stdout.split('\n'))
# verschobene und umbenannte Dateien des ersten Commits unter ihrem heutigen Pfad
for zeile in subprocess.run(['git', '-c', 'core.quotepath=off', 'diff', '--name-status', '-M', 'b6e2a40', 'HEAD'], cwd=root,
                            capture_output=True, text=True).stdout.splitlines():
    teile = zeile.split('\t')
    if teile[0].startswith('R') and teile[1] in erster:
        erster.add(teile[2])

def laden():
    d = {}
    if os.path.exists(liste):
        for zeile in open(liste, encoding='utf-8'):
            if zeile.strip():
                p, _, r = zeile.partition('#')
                d[p.strip()] = r.strip()
    return d

def speichern(d):
    with open(liste, 'w', encoding='utf-8') as f:
        for p in sorted(d):
            f.write(f'{p}  # {d[p]}\n')

def bauen():
    r = subprocess.run(['dotnet', 'build', 'Programm/Programm.csproj', '-v', 'q', '-clp:NoSummary', '-nologo'],
                       cwd=root, capture_output=True, text=True)
    fehler = collections.OrderedDict()
    for zeile in r.stdout.splitlines():
        m = muster.match(zeile.strip())
        if m:
            f = os.path.relpath(os.path.abspath(os.path.join(root, 'Programm', m.group(1))), root)
            fehler.setdefault(f, []).append((m.group(4), m.group(5)))
    return r, fehler

def grund(es):
    code, text = es[0]
    namen = re.findall(r"'([^']+)'", text)
    if code == 'CS0101':
        return 'duplicate: ' + text.split('already contains a definition for ')[-1]
    if code == 'CS0246' and namen:
        return 'missing type ' + namen[0]
    if code == 'CS0234' and len(namen) > 1:
        return f'missing type {namen[1]}.{namen[0]}'
    if code in ('CS1061', 'CS0117') and len(namen) > 1:
        return f'missing member {namen[0]}.{namen[1]}'
    if code == 'CS0103' and namen:
        return 'missing name ' + namen[0]
    return f'{code}: {text[:150]}'

if __name__ == '__main__':
    if '--reset' in sys.argv:
        speichern({p: r for p, r in laden().items() if r.startswith('copy') or r.startswith('kept out')})
    for i in range(60):
        d = laden()
        r, fehler = bauen()
        eigene = {f: e for f, e in fehler.items() if f not in erster}
        fremde = {f: e for f, e in fehler.items() if f in erster}
        print(f'round {i}: {len(fremde)} first-commit files with errors, {len(eigene)} new files with errors, {len(d)} left out', flush=True)
        if not fremde:
            break
        for f, e in fremde.items():
            d[f] = grund(e)
        speichern(d)
    for f, e in eigene.items():
        for code, text in e[:5]:
            print(f'NEW FILE ERROR {f}: {code} {text}')
    if fehler or r.returncode != 0:
        print(r.stdout[-3000:])
        sys.exit(1)
