// Stands in for Xfinium.Pdf.PdfFixedDocument: a document of fixed-layout pages, written through PdfSharpCore.
using System.IO;
using PdfSharpCore.Pdf.IO;
using Native = PdfSharpCore.Pdf.PdfDocument;

namespace Xfinium.Pdf
{
    public class PdfFixedDocument : PdfDocument
    {
        internal readonly Native Native = new Native();

        public PdfFixedDocument()
        {
            Native.Options.CompressContentStreams = true;
            Pages = new PdfPageCollection(this);
        }

        public PdfPageCollection Pages { get; }

        /// <summary>Appends the pages of the PDF file read from stream after the current pages.</summary>
        public void AppendFile(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            buffer.Position = 0;
            var source = PdfReader.Open(buffer, PdfDocumentOpenMode.Import);
            foreach (var page in source.Pages)
            {
                Pages.Add(Native.AddPage(page));
            }
        }

        /// <summary>Closes any page still open and writes the document; the stream is left open.</summary>
        public override void Save(Stream stream)
        {
            foreach (var page in Pages)
            {
                page.Graphics.CompressAndClose();
            }
            Native.Save(stream, false);
        }
    }
}
