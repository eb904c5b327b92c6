// Stands in for Xfinium.Pdf.Graphics.PdfStandardFont: a standard font face at a size, drawn with DejaVu (see DejaVuFontResolver).
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Xfinium.Pdf.Graphics
{
    public class PdfStandardFont
    {
        private readonly PdfStandardFontFace _face;
        private XFont _font;

        public PdfStandardFont(PdfStandardFontFace face, double size)
        {
            _face = face;
            Size = size;
        }

        internal double Size { get; }

        internal XFont XFont
        {
            get
            {
                if (_font == null)
                {
                    DejaVuFontResolver.Install();
                    var name = _face.ToString();
                    var style = (name.Contains("Bold") ? XFontStyle.Bold : 0) | (name.Contains("Oblique") || name.Contains("Italic") ? XFontStyle.Italic : 0);
                    var family = name.StartsWith("Times") ? "Times" : name.StartsWith("Courier") ? "Courier" : "Helvetica";
                    _font = new XFont(family, Size, style, new XPdfFontOptions(PdfFontEncoding.Unicode));
                }
                return _font;
            }
        }

        /// <summary>ZapfDingbats maps letters to symbols; DejaVu holds them at their Unicode places.</summary>
        internal string Map(string text) => _face == PdfStandardFontFace.ZapfDingbats ? text.Replace('v', '\u2756') : text;

        internal double LineHeight => XFont.GetHeight();

        internal double Ascent => XFont.GetHeight() * XFont.CellAscent / XFont.CellSpace;

        internal double Measure(string text) => TextLayout.Measure(Map(text), XFont);
    }
}
