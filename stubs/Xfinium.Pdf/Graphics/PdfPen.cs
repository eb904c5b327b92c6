// Stands in for Xfinium.Pdf.Graphics.PdfPen: a stroke colour and width (black, 1 point by default).
using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public class PdfPen
    {
        private readonly double _width;

        public PdfPen() : this(PdfRgbColor.Black, 1)
        {
        }

        public PdfPen(PdfRgbColor color, double width)
        {
            Color = color;
            _width = width;
        }

        public PdfRgbColor Color { get; set; }

        internal XPen ToXPen() => new XPen(Color.ToXColor(), _width);
    }
}
