// Stands in for Xfinium.Pdf.Graphics.PdfStringAppearanceOptions: how a string looks (font and fill).
namespace Xfinium.Pdf.Graphics
{
    public class PdfStringAppearanceOptions
    {
        public PdfStandardFont Font { get; set; }

        public PdfBrush Brush { get; set; }
    }
}
