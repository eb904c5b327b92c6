// Stands in for Xfinium.Pdf.Graphics.PdfGraphics: draws on one page through PdfSharpCore's XGraphics, in points
// with the origin at the top left corner and y growing downwards.
using PdfSharpCore.Drawing;
using Xfinium.Pdf.Graphics.FormattedContent;

namespace Xfinium.Pdf.Graphics
{
    public class PdfGraphics
    {
        private readonly PdfPage _page;
        private XGraphics _g;

        internal PdfGraphics(PdfPage page)
        {
            _page = page;
        }

        // Opened on first use, so that the page size set after Pages.Add() is the one drawn on.
        private XGraphics G
        {
            get
            {
                DejaVuFontResolver.Install();
                return _g ?? (_g = XGraphics.FromPdfPage(_page.Native, XGraphicsPdfPageOptions.Append));
            }
        }

        /// <summary>Writes what was drawn into the page's (compressed) content; drawing again appends to it.</summary>
        public void CompressAndClose()
        {
            _g?.Dispose();
            _g = null;
        }

        /// <summary>Draws text with its top left corner at x, y.</summary>
        public void DrawString(string text, PdfStandardFont font, PdfBrush brush, double x, double y)
        {
            DrawString(text, new PdfStringAppearanceOptions { Font = font, Brush = brush }, new PdfStringLayoutOptions { X = x, Y = y });
        }

        /// <summary>Draws text placed, wrapped, aligned and rotated as the layout options say.</summary>
        public void DrawString(string text, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout)
        {
            var block = new PdfFormattedTextBlock(text, appearance.Font) { TextColor = appearance.Brush ?? new PdfBrush(PdfRgbColor.Black) };
            var paragraph = new PdfFormattedParagraph { HorizontalAlign = layout.HorizontalAlign };
            paragraph.Blocks.Add(block);
            double height;
            var lines = TextLayout.Layout(new[] { paragraph }, layout.Width, out height);
            var free = layout.Height > 0 ? layout.Height - height : -height;
            var top = layout.Y;
            if (layout.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                top += free / 2;
            }
            else if (layout.VerticalAlign == PdfStringVerticalAlign.Bottom)
            {
                top += free;
            }
            var state = Rotate(layout.Rotation, layout.X, layout.Y);
            TextLayout.Draw(G, lines, layout.X, top, 0);
            Restore(state);
        }

        public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
        {
            G.DrawLine(pen.ToXPen(), x1, y1, x2, y2);
        }

        public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height)
        {
            G.DrawRectangle(brush.ToXBrush(), x, y, width, height);
        }

        /// <summary>Fills a rectangle turned counter-clockwise by orientation degrees about its corner x, y.</summary>
        public void DrawRectangle(PdfBrush brush, double x, double y, double width, double height, double orientation)
        {
            var state = Rotate(orientation, x, y);
            DrawRectangle(brush, x, y, width, height);
            Restore(state);
        }

        /// <summary>Fills the ellipse inside the rectangle x, y, width, height.</summary>
        public void DrawEllipse(PdfBrush brush, double x, double y, double width, double height)
        {
            G.DrawEllipse(brush.ToXBrush(), x, y, width, height);
        }

        /// <summary>Draws the image stretched to the rectangle x, y, width, height.</summary>
        public void DrawImage(PdfImage image, double x, double y, double width, double height)
        {
            G.DrawImage(image.XImage, x, y, width, height);
        }

        /// <summary>Draws the content wrapped to width, with its top left at x, y; lines past height are left out.</summary>
        public void DrawFormattedContent(PdfFormattedContent content, double x, double y, double width, double height)
        {
            double used;
            TextLayout.Draw(G, TextLayout.Layout(content.Paragraphs, width, out used), x, y, height);
        }

        /// <summary>Draws the content wrapped to width (0: not wrapped), with its top left at x, y.</summary>
        public void DrawFormattedContent(PdfFormattedContent content, double x, double y, double width)
        {
            DrawFormattedContent(content, x, y, width, 0);
        }

        private XGraphicsState Rotate(double degrees, double x, double y)
        {
            if (degrees == 0)
            {
                return null;
            }
            var state = G.Save();
            G.RotateAtTransform(-degrees, new XPoint(x, y));
            return state;
        }

        private void Restore(XGraphicsState state)
        {
            if (state != null)
            {
                G.Restore(state);
            }
        }
    }
}
