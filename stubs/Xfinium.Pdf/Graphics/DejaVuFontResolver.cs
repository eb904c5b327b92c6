// Font source for the stand-in: maps the standard PDF families (Helvetica, Times, Courier; bold/italic) to the
// DejaVu Sans/Serif/Sans Mono files of the fonts-dejavu-core package.
using System;
using System.IO;
using System.Linq;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Fonts;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;

namespace Xfinium.Pdf.Graphics
{
    internal class DejaVuFontResolver : IFontResolver
    {
        private static readonly object Lock = new object();
        private static bool _installed;

        /// <summary>Sets this resolver (and the ImageSharp image source) into PdfSharpCore once.</summary>
        internal static void Install()
        {
            lock (Lock)
            {
                if (_installed)
                {
                    return;
                }
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
                if (ImageSource.ImageSourceImpl == null)
                {
                    ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
                }
                _installed = true;
            }
        }

        public string DefaultFontName => "Helvetica";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            var family = familyName.ToLowerInvariant();
            var serif = family.Contains("times") || family.Contains("serif") && !family.Contains("sans");
            var mono = family.Contains("courier") || family.Contains("mono");
            var face = mono ? "DejaVuSansMono" : serif ? "DejaVuSerif" : "DejaVuSans";
            var slant = serif ? "Italic" : "Oblique";
            var style = isBold && isItalic ? "-Bold" + slant : isBold ? "-Bold" : isItalic ? "-" + slant : "";
            return new FontResolverInfo(face + style);
        }

        public byte[] GetFont(string faceName)
        {
            var path = Directory.EnumerateFiles("/usr/share/fonts", faceName + ".ttf", SearchOption.AllDirectories).FirstOrDefault();
            if (path == null)
            {
                throw new FileNotFoundException(faceName + ".ttf not found under /usr/share/fonts (install fonts-dejavu-core)");
            }
            return File.ReadAllBytes(path);
        }
    }
}
