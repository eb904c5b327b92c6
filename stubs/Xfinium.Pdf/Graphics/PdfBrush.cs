// Stands in for Xfinium.Pdf.Graphics.PdfBrush: a solid fill colour.
using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public class PdfBrush
    {
        public PdfBrush(PdfRgbColor color)
        {
            Color = color;
        }

        public PdfRgbColor Color { get; }

        internal XBrush ToXBrush() => new XSolidBrush(Color.ToXColor());
    }
}
