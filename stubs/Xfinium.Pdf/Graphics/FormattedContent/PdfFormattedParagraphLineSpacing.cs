// Stands in for Xfinium.Pdf.Graphics.FormattedContent.PdfFormattedParagraphLineSpacing.
namespace Xfinium.Pdf.Graphics.FormattedContent
{
    public enum PdfFormattedParagraphLineSpacing
    {
        /// <summary>Line height is the font's line height times LineSpacing.</summary>
        Proportional
    }
}
