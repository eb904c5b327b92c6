// Stands in for Xfinium.Pdf.Graphics.FormattedContent.PdfFormattedContent: paragraphs laid out to a width;
// Wrap(width) lays them out and Height tells how tall they are.
using System.Collections.Generic;

namespace Xfinium.Pdf.Graphics.FormattedContent
{
    public class PdfFormattedContent
    {
        private double _width;

        public List<PdfFormattedParagraph> Paragraphs { get; } = new List<PdfFormattedParagraph>();

        /// <summary>Height of the content laid out to the width of the last Wrap (unwrapped before any).</summary>
        public double Height
        {
            get
            {
                double height;
                TextLayout.Layout(Paragraphs, _width, out height);
                return height;
            }
        }

        public void Wrap(double width)
        {
            _width = width;
        }
    }
}
