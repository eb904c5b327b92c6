// Stands in for Xfinium.Pdf.Graphics.PdfStringLayoutOptions: where a string goes. With Width (and Height) above 0
// the text wraps and aligns inside the box at X, Y; at 0, X and Y are the point the alignment refers to
// (e.g. Right + Bottom: the lower right corner of the text). Rotation turns the text counter-clockwise, in degrees,
// about X, Y.
namespace Xfinium.Pdf.Graphics
{
    public class PdfStringLayoutOptions
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Rotation { get; set; }

        public PdfStringHorizontalAlign HorizontalAlign { get; set; }

        public PdfStringVerticalAlign VerticalAlign { get; set; }
    }
}
