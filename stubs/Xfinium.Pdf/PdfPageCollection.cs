// Stands in for Xfinium.Pdf.PdfPageCollection: the pages of a PdfFixedDocument, in order.
using System.Collections.ObjectModel;

namespace Xfinium.Pdf
{
    public class PdfPageCollection : Collection<PdfPage>
    {
        private readonly PdfFixedDocument _document;

        internal PdfPageCollection(PdfFixedDocument document)
        {
            _document = document;
        }

        /// <summary>Adds a new empty A4 portrait page at the end and returns it.</summary>
        public PdfPage Add()
        {
            var native = _document.Native.AddPage();
            native.Width = 595;
            native.Height = 842;
            return Add(native);
        }

        internal PdfPage Add(PdfSharpCore.Pdf.PdfPage native)
        {
            var page = new PdfPage(_document, native);
            Add(page);
            return page;
        }
    }
}
