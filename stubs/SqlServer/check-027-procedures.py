#!/usr/bin/env python3
"""Lists the stored procedures that 027's data layer sends (the built files of src/Hosts, Kpos2,
Replicator, Agents, WebServiceBonitet, CardsServer: quoted names sp_...) and shows those missing from
SqlServerProcedures.map. Run from anywhere: python3 stubs/SqlServer/check-027-procedures.py
Exit status 1 when a name is missing."""
import glob, os, re, sys

here = os.path.dirname(os.path.abspath(__file__))
part = os.path.join(here, '..', '..', '027_AlbenoPos')
project = open(os.path.join(part, 'Albeno.Pos.csproj'), encoding='utf-8').read()
removed = set(re.findall(r'<Compile Remove="([^"]+)"', project))
sent = {}
for folder in ('Hosts', 'Kpos2', 'Replicator', 'Agents', 'WebServiceBonitet', 'CardsServer'):
    for path in sorted(glob.glob(os.path.join(part, 'src', folder, '*.cs'))):
        rel = os.path.relpath(path, part).replace(os.sep, '/')
        if rel in removed:
            continue
        for name in re.findall(r'"((?:sp|SP|Sp)_\w+)"', open(path, encoding='utf-8', errors='replace').read()):
            sent.setdefault(name.lower(), (name, rel))
mapped = set()
for line in open(os.path.join(here, 'SqlServerProcedures.map'), encoding='utf-8'):
    if '=>' in line and not line.startswith('#'):
        mapped.add(line.split('=>')[0].strip().lower())
missing = sorted(v for k, v in sent.items() if k not in mapped)
print('%d procedures sent, %d in the map, %d missing' % (len(sent), len(sent) - len(missing), len(missing)))
for name, where in missing:
    print('  %s  (%s)' % (name, where))
sys.exit(1 if missing else 0)
