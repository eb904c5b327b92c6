// Stands in for Xfinium.Pdf.Graphics.PdfRgbColor: an RGB colour with a few named ones.
using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public class PdfRgbColor
    {
        public static readonly PdfRgbColor Black = new PdfRgbColor(0, 0, 0);
        public static readonly PdfRgbColor White = new PdfRgbColor(255, 255, 255);
        public static readonly PdfRgbColor Red = new PdfRgbColor(255, 0, 0);
        public static readonly PdfRgbColor LightGray = new PdfRgbColor(211, 211, 211);

        private readonly byte _r, _g, _b;

        public PdfRgbColor(byte r, byte g, byte b)
        {
            _r = r;
            _g = g;
            _b = b;
        }

        internal XColor ToXColor() => XColor.FromArgb(_r, _g, _b);
    }
}
