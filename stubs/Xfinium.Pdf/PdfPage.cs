// Stands in for Xfinium.Pdf.PdfPage: a page with its size in points and its graphics (origin top left, y down).
using PdfSharpCore.Drawing;
using Xfinium.Pdf.Graphics;

namespace Xfinium.Pdf
{
    public class PdfPage
    {
        internal readonly PdfSharpCore.Pdf.PdfPage Native;

        internal PdfPage(PdfFixedDocument document, PdfSharpCore.Pdf.PdfPage native)
        {
            Document = document;
            Native = native;
            Graphics = new PdfGraphics(this);
        }

        public PdfFixedDocument Document { get; }

        public PdfGraphics Graphics { get; }

        public double Width
        {
            get { return Native.Width.Point; }
            set { Native.Width = XUnit.FromPoint(value); }
        }

        public double Height
        {
            get { return Native.Height.Point; }
            set { Native.Height = XUnit.FromPoint(value); }
        }
    }
}
