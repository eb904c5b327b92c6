// Stands in for Xfinium.Pdf.Graphics.PdfPngImage: a PNG image read from a stream.
using System.IO;

namespace Xfinium.Pdf.Graphics
{
    public class PdfPngImage : PdfImage
    {
        public PdfPngImage(Stream stream) : base(stream)
        {
        }
    }
}
