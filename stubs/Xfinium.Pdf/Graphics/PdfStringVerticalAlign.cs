// Stands in for Xfinium.Pdf.Graphics.PdfStringVerticalAlign (Center and Middle both centre the text).
namespace Xfinium.Pdf.Graphics
{
    public enum PdfStringVerticalAlign
    {
        Top,
        Middle,
        Center = Middle,
        Bottom
    }
}
