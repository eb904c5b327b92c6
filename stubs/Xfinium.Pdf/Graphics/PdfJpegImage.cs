// Stands in for Xfinium.Pdf.Graphics.PdfJpegImage: a JPEG image read from a stream.
using System.IO;

namespace Xfinium.Pdf.Graphics
{
    public class PdfJpegImage : PdfImage
    {
        public PdfJpegImage(Stream stream) : base(stream)
        {
        }
    }
}
