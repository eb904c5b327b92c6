// Stands in for Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.
namespace Xfinium.Pdf.Graphics
{
    public enum PdfStringHorizontalAlign
    {
        Left,
        Center,
        Right,
        Justified
    }
}
