#!/usr/bin/env python3
# Erzeugt .resx-Dateien mit leeren Platzhalterbildern (transparentes 16x16-PNG) und -symbolen (16x16-ICO)
# fuer jede Klasse im Build, die ueber ComponentResourceManager/ResourceManager(typeof(X)) Bilder oder Symbole
# liest, sowie Forms/Properties/Resources.resx. Texte (GetString) bekommen keinen Eintrag (sie liefern null).
# Schreibt die EmbeddedResource-Liste (mit LogicalName <Namespace>.<Klasse>.resources) nach Programm/Ressourcen.props.
import base64, os, re, struct, zlib, glob, sys
root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))

def png(w=16, h=16):
    roh = b''.join(b'\x00' + b'\x00\x00\x00\x00' * w for _ in range(h))
    def chunk(t, d):
        return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
    return b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0)) + \
        chunk(b'IDAT', zlib.compress(roh)) + chunk(b'IEND', b'')

def ico(w=16, h=16):
    xor = b'\x00\x00\x00\x00' * w * h
    andmask = b'\xff\xff\x00\x00' * h  # 16 px = 2 Bytes, auf 4 Bytes aufgefuellt; alles transparent
    bih = struct.pack('<IiiHHIIiiII', 40, w, h * 2, 1, 32, 0, len(xor) + len(andmask), 0, 0, 0, 0)
    bild = bih + xor + andmask
    return struct.pack('<HHH', 0, 1, 1) + struct.pack('<BBBBHHII', w, h, 0, 0, 1, 32, len(bild), 22) + bild

PNG = base64.b64encode(png()).decode()
ICO = base64.b64encode(ico()).decode()
KOPF = '''<?xml version="1.0" encoding="utf-8"?>
<root>
  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>
  <resheader name="version"><value>2.0</value></resheader>
  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
'''
def bmp24(w, h):
    # leeres (weißes) 24-Bit-BMP ohne Maske; ImageSize-Feld 0 (BI_RGB)
    zeile = (w * 3 + 3) & ~3
    pixel = b'\xff' * (zeile * h)
    return b'BM' + struct.pack('<IHHI', 54 + len(pixel), 0, 0, 54) + \
        struct.pack('<IiiHHIIiiII', 40, w, h, 1, 24, 0, 0, 0, 0, 0, 0) + pixel

def bildliste(n, kante=16):
    # Platzhalter einer ImageList: n leere Bilder im Bildlistenformat (Kopf "IL", Version 0x101, Anzahl, Wachstum,
    # Breite, Höhe, Hintergrund, Flags ILC_COLOR24, Overlays), 4 Bilder je Zeile, lauflängenkodiert hinter "MSFt",
    # als BinaryFormatter-Strom eines ImageListStreamer mit dem einen Feld "Data".
    roh = b'IL' + struct.pack('<HHHHHHIH4h', 0x101, n, n, 4, kante, kante, 0xFFFFFFFF, 0x18, -1, -1, -1, -1) + \
        bmp24(4 * kante, ((n + 3) // 4) * kante)
    rle = bytearray(b'MSFt')
    i = 0
    while i < len(roh):
        j = i
        while j < len(roh) and j - i < 255 and roh[j] == roh[i]:
            j += 1
        rle += bytes([j - i, roh[i]])
        i = j
    def lps(t):
        b = t.encode('utf-8'); n7 = len(b); pre = b''
        while n7 >= 0x80:
            pre += bytes([(n7 & 0x7f) | 0x80]); n7 >>= 7
        return pre + bytes([n7]) + b
    strom = b'\x00' + struct.pack('<iiii', 1, -1, 1, 0) + \
        b'\x0c' + struct.pack('<i', 2) + lps('System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089') + \
        b'\x05' + struct.pack('<i', 1) + lps('System.Windows.Forms.ImageListStreamer') + struct.pack('<i', 1) + lps('Data') + \
        b'\x07\x02' + struct.pack('<i', 2) + b'\x09' + struct.pack('<i', 3) + \
        b'\x0f' + struct.pack('<ii', 3, len(rle)) + b'\x02' + bytes(rle) + b'\x0b'
    return base64.b64encode(strom).decode()

def eintrag(name, art):
    if isinstance(art, int):
        return f'''  <data name="{name}" mimetype="application/x-microsoft.net.object.binary.base64">
    <value>{bildliste(art)}</value>
  </data>
'''
    typ, daten = ('System.Drawing.Icon, System.Drawing', ICO) if art == 'Icon' else ('System.Drawing.Bitmap, System.Drawing', PNG)
    return f'''  <data name="{name}" type="{typ}, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" mimetype="application/x-microsoft.net.object.bytearray.base64">
    <value>{daten}</value>
  </data>
'''
def resx(pfad, eintraege):
    with open(pfad, 'w', encoding='utf-8') as f:
        f.write(KOPF + ''.join(eintrag(n, a) for n, a in sorted(eintraege.items())) + '</root>\n')

aufruf = re.compile(r'\(\s*\(?\s*(?:System\.Drawing\.|System\.Windows\.Forms\.)?(Image|Icon|Bitmap|ImageListStreamer)\s*\)\s*\(?\s*(\w+)\.GetObject\(\s*"([^"]+)"')
items = []
quellen = sorted(d for d in glob.glob(os.path.join(root, 'Programm/**/*.cs'), recursive=True)
                 if not re.search(r'/Programm/(bin|obj)/', d))
ausgeschlossen = {l.split('#')[0].strip() for l in open(os.path.join(root, 'Programm', 'Ausgeschlossen.txt'), encoding='utf-8')}
for datei in quellen:
    if os.path.relpath(datei, root) in ausgeschlossen:
        continue
    s = open(datei, encoding='utf-8-sig', errors='replace').read()
    m = re.search(r'(?:ResourceManager\s*|ResourceManager\s+\w+\s*=\s*new\s*)\(\s*typeof\s*\(\s*([\w.]+)\s*\)', s)
    if not m:
        continue
    klasse = m.group(1).split('.')[-1]
    ns = re.search(r'^\s*namespace\s+([\w.]+)', s, re.M)
    if not ns or not re.search(r'\b(class|struct)\s+' + klasse + r'\b', s):
        continue
    eintraege = {k: ('Icon' if t == 'Icon' else 'Image') for t, _, k in aufruf.findall(s) if t != 'ImageListStreamer'}
    # ImageList: so viele leere Bilder, wie die Datei Namen vergibt (SetKeyName), mindestens eines
    for t, _, k in aufruf.findall(s):
        if t == 'ImageListStreamer':
            liste = k.split('.')[0]
            eintraege[k] = 1 + max([int(i) for i in re.findall(r'\b' + re.escape(liste) + r'\.Images\.SetKeyName\(\s*(\d+)', s)] or [0])
    ziel = os.path.join(os.path.dirname(datei), klasse + '.resx')
    resx(ziel, eintraege)
    items.append((os.path.relpath(ziel, os.path.join(root, 'Programm')), f'{ns.group(1)}.{klasse}.resources'))

# <Namespace>.Properties.Resources (Forms, FormularModul): Bilder, die die Dateien über den Klassennamen lesen
alle_namen = []
# (eigener Dateiname je Namensraum: die Zwischendatei heißt nach dem Dateinamen, zwei Resources.resx kollidieren)
for ns, datei_resx in (('Forms', 'Programm/Forms/Properties/Resources.resx'), ('FormularModul', 'Programm/FormularModul/Properties/FormularModulResources.resx')):
    namen = set()
    for datei in quellen:
        namen |= set(re.findall(r'(?<![\w])' + ns + r'\.Properties\.Resources\.(\w+)', open(datei, encoding='utf-8', errors='replace').read()))
        if 'using ' + ns + '.Properties;' in open(datei, encoding='utf-8', errors='replace').read():
            namen |= set(re.findall(r'(?<![\w.])Resources\.(\w+)', open(datei, encoding='utf-8', errors='replace').read()))
    namen.discard('ResourceManager'); namen.discard('Culture')
    ziel = os.path.join(root, datei_resx)
    os.makedirs(os.path.dirname(ziel), exist_ok=True)
    eintraege = {n: 'Image' for n in namen}
    if ns == 'Forms':
        eintraege['ZephirIcon'] = 'Icon'
    resx(ziel, eintraege)
    items.append((os.path.relpath(ziel, os.path.join(root, 'Programm')), ns + '.Properties.Resources.resources'))
    alle_namen += sorted(namen)
with open(os.path.join(root, 'Programm/Ressourcen.props'), 'w', encoding='utf-8') as f:
    f.write('<Project>\n  <!-- erzeugt von scripts/resx_platzhalter.py -->\n  <ItemGroup>\n')
    for pfad, name in items:
        f.write(f'    <EmbeddedResource Include="{pfad}" LogicalName="{name}" />\n')
    f.write('  </ItemGroup>\n</Project>\n')
print(len(items), 'resx;', 'Properties.Resources:', alle_namen)
