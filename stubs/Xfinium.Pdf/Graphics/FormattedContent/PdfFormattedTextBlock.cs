// Stands in for Xfinium.Pdf.Graphics.FormattedContent.PdfFormattedTextBlock: a run of text in one font and colour.
namespace Xfinium.Pdf.Graphics.FormattedContent
{
    public class PdfFormattedTextBlock
    {
        public PdfFormattedTextBlock(string text, PdfStandardFont font)
        {
            Text = text;
            Font = font;
        }

        internal string Text { get; }

        internal PdfStandardFont Font { get; }

        public PdfBrush TextColor { get; set; } = new PdfBrush(PdfRgbColor.Black);
    }
}
