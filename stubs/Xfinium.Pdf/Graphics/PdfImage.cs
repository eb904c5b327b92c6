// Stands in for Xfinium.Pdf.Graphics.PdfImage: an image read from a stream, drawn by PdfGraphics.DrawImage.
using System.IO;
using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public abstract class PdfImage
    {
        internal readonly XImage XImage;

        protected PdfImage(Stream stream)
        {
            DejaVuFontResolver.Install();
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            var data = bytes.ToArray();
            XImage = XImage.FromStream(() => new MemoryStream(data));
        }
    }
}
