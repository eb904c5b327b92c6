// Stands in for Xfinium.Pdf.Graphics.PdfStandardFontFace: the standard PDF fonts the reports name.
namespace Xfinium.Pdf.Graphics
{
    public enum PdfStandardFontFace
    {
        Helvetica,
        HelveticaBold,
        ZapfDingbats
    }
}
