# Turns aapt's R.java into the C# class TalsaRo.Droid.Resource, as Xamarin does: file-based names that aapt
# needs lower-cased (layout/homeview.xml) get back the spelling the code uses (Resource.Layout.HomeView).
# usage: python3 make-resource.py R.java SRC_DIR OUT.cs
import pathlib, re, sys

rjava, src, out = sys.argv[1:4]
used = {}
for f in pathlib.Path(src).rglob('*.cs'):
    for kind, name in re.findall(r'\bResource\.(\w+)\.(\w+)', f.read_text(encoding='utf-8-sig', errors='ignore')):
        used.setdefault(kind, set()).add(name)
lines = ['namespace TalsaRo.Droid', '{', '    public partial class Resource', '    {']
for kind, body in re.findall(r'public static final class (\w+) \{(.*?)\n    \}', pathlib.Path(rjava).read_text(), re.S):
    cls = 'Attribute' if kind == 'attr' else kind[0].upper() + kind[1:]
    names = used.get(cls, set())
    spell = {n.lower(): n for n in names}
    lines += ['        public static class ' + cls, '        {']
    for name, value in re.findall(r'public static final int (\w+)=(0x[0-9a-f]+);', body):
        lines.append('            public const int %s = %s;' % (name if name in names else spell.get(name.lower(), name), value))
    lines.append('        }')
pathlib.Path(out).write_text('\n'.join(lines + ['    }', '}', '']))
