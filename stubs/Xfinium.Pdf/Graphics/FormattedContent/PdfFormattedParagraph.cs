// Stands in for Xfinium.Pdf.Graphics.FormattedContent.PdfFormattedParagraph: text blocks wrapped and aligned
// as one paragraph, optionally with a bullet in its left indentation.
using System.Collections.Generic;

namespace Xfinium.Pdf.Graphics.FormattedContent
{
    public class PdfFormattedParagraph
    {
        public List<PdfFormattedTextBlock> Blocks { get; } = new List<PdfFormattedTextBlock>();

        public PdfStringHorizontalAlign HorizontalAlign { get; set; }

        public double SpacingBefore { get; set; }

        public double LeftIndentation { get; set; }

        public PdfFormattedTextBlock Bullet { get; set; }

        public PdfFormattedParagraphLineSpacing LineSpacingMode { get; set; }

        public double LineSpacing { get; set; } = 1;
    }
}
