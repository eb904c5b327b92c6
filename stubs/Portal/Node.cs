// Part of the portal stand-in: builds the old portal's nested page layout from the CSS child paths
// that the app's scrapers query ("div > table > tbody > tr:nth-child(3) > td > a"), adding the
// elements and the earlier siblings that each step names, so every query finds its element.
using System.Text.RegularExpressions;

namespace TalsaRo.PortalStub;

public class Node
{
    public string Tag, Attrs, Inner = "";
    public List<Node> Kids = new();

    public Node(string tag, string attrs = "") { Tag = tag; Attrs = attrs; }

    public Node At(string path)
    {
        var n = this;
        foreach (var step in path.Split(" > "))
        {
            var m = Regex.Match(step.Trim(), @"^(\w+)(?:\.([\w-]+))?(?::nth-child\((\d+)\))?$");
            string tag = m.Groups[1].Value, attrs = m.Groups[2].Success ? $"class=\"{m.Groups[2].Value}\"" : "";
            var nth = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
            Node next;
            if (nth == 0)
            {
                next = n.Kids.FirstOrDefault(k => k.Tag == tag && (attrs == "" || k.Attrs == attrs));
                if (next == null) n.Kids.Add(next = new Node(tag, attrs));
            }
            else
            {
                while (n.Kids.Count < nth) n.Kids.Add(new Node(n.Tag == "tr" ? "td" : n.Tag == "tbody" ? "tr" : "span"));
                next = n.Kids[nth - 1];
                if (next.Tag != tag) n.Kids[nth - 1] = next = new Node(tag, attrs);
            }
            n = next;
        }
        return n;
    }

    public Node Set(string attrs, string inner = "") { Attrs = attrs; Inner = inner; return this; }

    public Node Add(Node kid) { Kids.Add(kid); return kid; }

    public override string ToString() => Tag is "img" or "input" ? $"<{Tag} {Attrs}>"
        : $"<{Tag}{(Attrs == "" ? "" : " " + Attrs)}>{string.Concat(Kids)}{Inner}</{Tag}>";
}
