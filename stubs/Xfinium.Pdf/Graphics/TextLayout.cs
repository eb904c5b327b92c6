// Line breaking and alignment shared by PdfGraphics.DrawString and the formatted content of the stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharpCore.Drawing;
using Xfinium.Pdf.Graphics.FormattedContent;

namespace Xfinium.Pdf.Graphics
{
    internal static class TextLayout
    {
        private static readonly object Lock = new object();
        private static XGraphics _measure;

        internal class Run
        {
            public string Text;
            public PdfStandardFont Font;
            public PdfBrush Brush;
            public bool Space, Break;
            public double X, Width;
        }

        internal class Line
        {
            public readonly List<Run> Runs = new List<Run>();
            public double Top, Height, Ascent;
        }

        internal static double Measure(string text, XFont font)
        {
            lock (Lock)
            {
                _measure = _measure ?? XGraphics.CreateMeasureContext(new XSize(10000, 10000), XGraphicsUnit.Point, XPageDirection.Downwards);
                return _measure.MeasureString(text, font).Width;
            }
        }

        /// <summary>Lays the paragraphs out to width (0: no wrapping); line X values are relative to the left edge.</summary>
        internal static List<Line> Layout(IEnumerable<PdfFormattedParagraph> paragraphs, double width, out double height)
        {
            var lines = new List<Line>();
            double y = 0;
            foreach (var p in paragraphs)
            {
                y += p.SpacingBefore;
                var runs = Split(p.Blocks);
                var avail = width > 0 ? width - p.LeftIndentation : double.MaxValue;
                var current = new List<Run>();
                double used = 0;
                bool first = true;
                for (int i = 0; i <= runs.Count; i++)
                {
                    var run = i < runs.Count ? runs[i] : null;
                    if (run != null && !run.Break)
                    {
                        var gap = current.Count > 0 && run.Space ? run.Font.Measure(" ") : 0;
                        if (gap > 0 && used + gap + run.Width > avail)
                        {
                            y = Place(lines, p, current, avail, width, y, first, false);
                            first = false;
                            current = new List<Run>();
                            used = gap = 0;
                        }
                        run.X = gap;
                        used += gap + run.Width;
                        current.Add(run);
                        continue;
                    }
                    if (run != null)
                    {
                        current.Add(run);
                    }
                    if (current.Count > 0 || run == null && first)
                    {
                        y = Place(lines, p, current, avail, width, y, first, true);
                    }
                    first = false;
                    current = new List<Run>();
                    used = 0;
                }
            }
            height = y;
            return lines;
        }

        private static List<Run> Split(List<PdfFormattedTextBlock> blocks)
        {
            var runs = new List<Run>();
            bool space = false;
            foreach (var block in blocks)
            {
                var parts = (block.Text ?? "").Replace("\r", "").Split('\n');
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i > 0)
                    {
                        runs.Add(new Run { Font = block.Font, Break = true });
                        space = false;
                    }
                    var words = parts[i].Split(' ');
                    for (int j = 0; j < words.Length; j++)
                    {
                        space |= j > 0;
                        if (words[j].Length > 0)
                        {
                            runs.Add(new Run { Text = words[j], Font = block.Font, Brush = block.TextColor, Space = space, Width = block.Font.Measure(words[j]) });
                            space = false;
                        }
                    }
                }
            }
            if (runs.Count > 0 && runs[runs.Count - 1].Break)
            {
                runs.RemoveAt(runs.Count - 1);
            }
            return runs;
        }

        /// <summary>Turns the runs of one line into absolute offsets by the paragraph's alignment; returns the next y.</summary>
        private static double Place(List<Line> lines, PdfFormattedParagraph p, List<Run> runs, double avail, double width, double y, bool first, bool last)
        {
            var line = new Line { Top = y };
            var words = runs.Where(r => !r.Break).ToList();
            var fonts = runs.Select(r => r.Font).Where(f => f != null).ToList();
            if (fonts.Count == 0 && p.Blocks.Count > 0)
            {
                fonts.Add(p.Blocks[0].Font);
            }
            line.Height = fonts.Count > 0 ? fonts.Max(f => f.LineHeight) : 0;
            line.Ascent = fonts.Count > 0 ? fonts.Max(f => f.Ascent) : 0;
            double total = words.Sum(r => r.X + r.Width);
            double x = p.LeftIndentation, extra = 0;
            var align = p.HorizontalAlign;
            if (width <= 0)
            {
                x += align == PdfStringHorizontalAlign.Center ? -total / 2 : align == PdfStringHorizontalAlign.Right ? -total : 0;
            }
            else if (align == PdfStringHorizontalAlign.Center || align == PdfStringHorizontalAlign.Right)
            {
                x += (avail - total) / (align == PdfStringHorizontalAlign.Center ? 2 : 1);
            }
            else if (align == PdfStringHorizontalAlign.Justified && !last)
            {
                var gaps = words.Count(r => r.X > 0);
                extra = gaps > 0 ? Math.Max(0, avail - total) / gaps : 0;
            }
            foreach (var r in words)
            {
                x += r.X + (r.X > 0 ? extra : 0);
                line.Runs.Add(new Run { Text = r.Text, Font = r.Font, Brush = r.Brush, X = x });
                x += r.Width;
            }
            if (first && p.Bullet != null)
            {
                line.Runs.Add(new Run { Text = p.Bullet.Text, Font = p.Bullet.Font, Brush = p.Bullet.TextColor, X = 0 });
            }
            lines.Add(line);
            return y + line.Height * (p.LineSpacing > 0 ? p.LineSpacing : 1);
        }

        /// <summary>Draws laid-out lines with their top left at x, y; lines running past maxHeight (above 0) are left out.</summary>
        internal static void Draw(XGraphics g, List<Line> lines, double x, double y, double maxHeight)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                if (maxHeight > 0 && i > 0 && line.Top + line.Height > maxHeight + 1)
                {
                    break;
                }
                foreach (var r in line.Runs)
                {
                    g.DrawString(r.Font.Map(r.Text), r.Font.XFont, (r.Brush ?? new PdfBrush(PdfRgbColor.Black)).ToXBrush(), x + r.X, y + line.Top + line.Ascent);
                }
            }
        }
    }
}
