#!/usr/bin/env python3
"""Lists the stored procedures that 027 sends (every built file under src: quoted names sp_...) and
the whole SQL texts it sends (quoted select/insert/update/delete texts with from, into, set, where
or a call, and exec sp_ texts, e.g. "exec sp_... 1,'x', 1"; not screen strings such as "Insert code",
log formats with {0}, nor the MSI's SQL with `names` that PropertyTable sends to Install.msi), and shows those
missing from SqlServerProcedures.map (texts are compared as the stand-in compares them: white space
folded, case ignored). Texts built at run time (a quoted part joined with +) cannot be in the map
as written; they are listed apart and not counted as missing.
Run from anywhere: python3 stubs/SqlServer/check-027-procedures.py
Exit status 1 when a name or text is missing."""
import glob, os, re, sys

here = os.path.dirname(os.path.abspath(__file__))
part = os.path.join(here, '..', '..', '027_AlbenoPos')
project = open(os.path.join(part, 'Albeno.Pos.csproj'), encoding='utf-8').read()
removed = set(re.findall(r'<Compile Remove="([^"]+)"', project))
sent = {}
texts = {}
built = []
fold = lambda t: re.sub(r'\s+', ' ', t).strip().rstrip(';').strip().lower()
for path in sorted(glob.glob(os.path.join(part, 'src', '**', '*.cs'), recursive=True)):
    rel = os.path.relpath(path, part).replace(os.sep, '/')
    if rel in removed:
        continue
    source = open(path, encoding='utf-8', errors='replace').read()
    for name in re.findall(r'"((?:sp|SP|Sp)_\w+)"', source):
        sent.setdefault(name.lower(), (name, rel))
    for m in re.finditer(r'(\+\s*)?"((?:select|insert|update|delete)\s[^"{`]*|exec(?:ute)?\s+sp_[^"{`]*)"(\s*\+)?', source, re.I):
        if not re.search(r'\b(from|into|set|where)\b|\(|^exec', m.group(2), re.I):
            continue
        if m.group(1) or m.group(3):
            built.append((m.group(2), rel))
        else:
            texts.setdefault(fold(m.group(2)), (m.group(2), rel))
mapped = set()
for line in open(os.path.join(here, 'SqlServerProcedures.map'), encoding='utf-8'):
    if '=>' in line and not line.startswith('#'):
        mapped.add(fold(line.split('=>')[0]))
missing = sorted(v for k, v in sent.items() if k not in mapped)
print('%d procedures sent, %d in the map, %d missing' % (len(sent), len(sent) - len(missing), len(missing)))
for name, where in missing:
    print('  %s  (%s)' % (name, where))
missingTexts = sorted(v for k, v in texts.items() if k not in mapped)
print('%d SQL texts sent, %d in the map, %d missing' % (len(texts), len(texts) - len(missingTexts), len(missingTexts)))
for text, where in missingTexts:
    print('  %s  (%s)' % (text, where))
if built:
    print('%d SQL texts built at run time (not checked):' % len(built))
    for text, where in built:
        print('  %s...  (%s)' % (text, where))
sys.exit(1 if missing or missingTexts else 0)
