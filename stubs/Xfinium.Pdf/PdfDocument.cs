// Stands in for Xfinium.Pdf.PdfDocument: the base document type the reports cast to for saving.
using System.IO;

namespace Xfinium.Pdf
{
    public abstract class PdfDocument
    {
        public abstract void Save(Stream stream);
    }
}
