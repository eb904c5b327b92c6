/*
 * Builds a landscape policy register as a PDF with the Xfinium PDF library and saves it to a file
 * path. Run creates the document and its first page, then hands off to
 * PrintMiniPolicyRegisterReport. That method walks the view model's items and draws a column
 * heading followed by one row per printed policy. When the row cursor nears the bottom of the
 * page, it closes that page, adds, numbers and footers a new one, and redraws the heading. All
 * drawing methods share the current page in _page, the running page number in _pagecount, and the
 * _heading and _sortOrder set by Run, so AddPage must run before any drawing call.
 */
using System.IO;
using Android.Content;
using AndroidX.Core.Content;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;
using MvvmCross;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.FormattedContent;

namespace TalsaRo.Droid.Report
{
    /// <summary>
    /// Keeps one report's layout state in instance fields. Every drawing method writes to _page
    /// rather than to a page it creates itself.
    /// </summary>
    public class MiniPolicyRegisterReport
    {
        private const double HIGHLIGHT_HEIGHT = 150;
        /// <summary>
        /// Serves as the top Y of the table on every page and as a 20-unit size: the heading band
        /// height, the step from heading text to header cells, and the amount taken off the page
        /// width for full-width bands (841 - 20 = 821).
        /// </summary>
        private const double PAGE_PRINT_START = 20;
        private const double GAP_BETWEEN_TWO_TABLES = 15;

        /// <summary>
        /// Title drawn in the table heading band and in the letterhead; Run replaces it before any
        /// drawing.
        /// </summary>
        string _heading = string.Empty;
        /// <summary>
        /// Incremented right after each AddPage and read by PrintPageNumber, so the increment must
        /// come first for the number to match the page.
        /// </summary>
        int _pagecount;
        /// <summary>
        /// Passed to DrawRectangle as its drawline flag: when true, filled bands become top and
        /// bottom lines only.
        /// </summary>
        bool _printerFriendlyPdf;
        /// <summary>
        /// The page every drawing call targets; AddPage replaces it, so the previous page's
        /// graphics must already be closed by then.
        /// </summary>
        PdfPage _page;
        /// <summary>
        /// Chooses which of three orders the first four data columns take; the header branch and
        /// the row branch both read it.
        /// </summary>
        MiniPolicyRegisterViewModel.SortOrder _sortOrder;

        PdfBrush blueDarkBrush = new PdfBrush(new PdfRgbColor(0, 124, 195));
        PdfBrush blueMedBrush = new PdfBrush(new PdfRgbColor(117, 197, 240));
        PdfBrush blueLightBrush = new PdfBrush(new PdfRgbColor(139, 205, 243));
        PdfBrush blackBrush = new PdfBrush(PdfRgbColor.Black);
        PdfBrush headingBrush = new PdfBrush(new PdfRgbColor(140, 086, 002));
        PdfBrush whiteBrush = new PdfBrush(PdfRgbColor.White);
        PdfBrush textBrush = new PdfBrush(PdfRgbColor.Black);
        PdfBrush headerBrush = new PdfBrush(PdfRgbColor.White);
        PdfBrush AlternateBrush = new PdfBrush(PdfRgbColor.Red);

        /// <summary>
        /// Left edge of the table: the X where the heading band, each header row and each data row
        /// start.
        /// </summary>
        double marginLeft = 10;
        double marginTop = 18;
        double marginBottom = 18;
        /// <summary>
        /// Used only to space the cursor after the total band; data rows advance by a literal 12.
        /// </summary>
        double rowHeight = 12;
        /// <summary>
        /// Each cell's text box is 2 narrower than its cell (width - 2 * cellMargin), while the
        /// cursor moves by cell width + 2, leaving a 2-unit gap between cells.
        /// </summary>
        double cellMargin = 1;
        double TimeLineMargin = 40;
        int LEVEL_MULTIPLIER = 30;
        /// <summary>
        /// Helvetica 8 for row text and footer contact lines; bold 8 for header cells and the
        /// footer name.
        /// </summary>
        PdfStandardFont textFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
        PdfStandardFont bigTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
        PdfStandardFont boldTextFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        PdfStandardFont TIMELINE_TEXT_FONT = new PdfStandardFont(PdfStandardFontFace.Helvetica, 6);
        PdfStandardFont smallHeaderFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
        PdfStandardFont headerFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 14);
        PdfStandardFont bigHeaderFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 24);
        PdfStandardFont largeHeaderFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 35);

        /// <summary>
        /// Half-unit pens; DrawRectangle overwrites the colour of the pen passed to it with the
        /// brush colour.
        /// </summary>
        PdfPen blackPen = new PdfPen(PdfRgbColor.Black, .5);
        PdfPen lightGrayPen = new PdfPen(PdfRgbColor.LightGray, .5);
        PdfPen BLUE_PEN = new PdfPen(new PdfRgbColor(139, 205, 243), .5);
        PdfPen WHITE_PEN = new PdfPen(PdfRgbColor.White, .5);

        public void Run(MiniPolicyRegisterViewModel viewModel, string filename, string heading, MiniPolicyRegisterViewModel.SortOrder sortOrder)
        {
            // A fresh document per call; pages are appended to it through _page.Document on page
            // breaks.
            PdfFixedDocument pdfFixedDocument = new PdfFixedDocument();

            // A null or empty heading falls back to "Policy Register".
            _heading = string.IsNullOrEmpty(heading) ? "Policy Register" : heading;
            _sortOrder = sortOrder;
            // AddPage sets _page, which the page number and footer calls below draw on, so it must
            // come first.
            AddPage(pdfFixedDocument);
            _pagecount++;
            PrintPageNumber();
            // Draws the bottom rule, registration name and mobile line on the first page; later
            // pages get the same call at each page break.
            PrintLetterheadFooter(_page, _printerFriendlyPdf);

            // Draws every row and the total band, adding pages as needed; _page ends up as the
            // last page.
            PrintMiniPolicyRegisterReport(viewModel);
            // Only the last page is closed here; earlier pages were closed at each page break.
            _page.Graphics.CompressAndClose();
            // Any file already at the path is deleted, then FileMode.Create makes a new one.
            if (System.IO.File.Exists(filename))
            {
                System.IO.File.Delete(filename);
            }
            Stream stm = System.IO.File.Open(filename, FileMode.Create);
            // The document is written to the stream, which is then flushed and closed.
            pdfFixedDocument.Save(stm);
            stm.Flush();
            stm.Close();
        }
        /// <summary>Print report header.</summary>
        /// <param name="page">Current page</param>
        /// <param name="printerFriendlyPdf">Print color as white for printer friendly output</param>
        /// <returns>Height of letter head.</returns>
        double PrintLetterHead(PdfPage page, bool printerFriendlyPdf)
        {
            // Dark band over the top 100 units of the page; in printer-friendly mode only lines at
            // y 0 and y 100 are drawn.
            DrawRectangle(page, blueDarkBrush, blackPen, 0, 0, page.Width, 100, 0, printerFriendlyPdf);
            // Registration name at (50, 15), above the contact block that starts at y 25.
            page.Graphics.DrawString(Setting.RegName, boldTextFont, textBrush, 50, 15);
            PdfFormattedParagraph pdfFormattedParagraph1 = new PdfFormattedParagraph();
            PdfFormattedParagraph pdfFormattedParagraph2 = new PdfFormattedParagraph();
            PdfFormattedParagraph pdfFormattedParagraph3 = new PdfFormattedParagraph();
            pdfFormattedParagraph1.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfFormattedTextBlock block = new PdfFormattedTextBlock(Setting.Address, textFont);
            block.TextColor = textBrush;
            pdfFormattedParagraph1.Blocks.Add(block);
            PdfFormattedContent pdfFormattedContent = new PdfFormattedContent();
            pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph1);
            // Mobile and email each get their own paragraph, added only when the setting has
            // non-whitespace text, so a missing value leaves no empty line.
            if (!string.IsNullOrWhiteSpace(Setting.Mobile))
            {
                PdfFormattedTextBlock pdfFormattedTextBlock = new PdfFormattedTextBlock(string.Format("Mobile : {0}", Setting.Mobile), textFont);
                pdfFormattedTextBlock.TextColor = textBrush;
                pdfFormattedParagraph2.Blocks.Add(pdfFormattedTextBlock);
                pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph2);
            }
            if (!string.IsNullOrWhiteSpace(Setting.EmailId))
            {
                PdfFormattedTextBlock pdfFormattedTextBlock = new PdfFormattedTextBlock(string.Format("Email : {0}", Setting.EmailId), textFont);
                pdfFormattedTextBlock.TextColor = textBrush;
                pdfFormattedParagraph3.Blocks.Add(pdfFormattedTextBlock);
                pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph3);
            }
            // Address, mobile and email are laid out in a 150 by 80 box at (50, 25), inside the
            // 100-unit band.
            page.Graphics.DrawFormattedContent(pdfFormattedContent, 50, 25, 150, 80);
            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();

            options.Brush = textBrush;
            options.Font = bigHeaderFont;
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions();

            layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layout.VerticalAlign = PdfStringVerticalAlign.Bottom;
            layout.X = 400;
            layout.Y = 15;
            layout.Height = 65;
            layout.Width = page.Width - 400;
            // These second assignments replace the Left/Bottom set above, so the heading is left
            // aligned and vertically centred in the box from x 400 to the right edge and y 15 to
            // 80.
            layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layout.VerticalAlign = PdfStringVerticalAlign.Center;
            // Draws on _page, not on the page argument, so callers must pass the current page for
            // the heading to land with the rest.
            _page.Graphics.DrawString(_heading, options, layout);

            page.Graphics.DrawLine(blackPen, 0, 100, page.Width, 100);
            // Fixed 100, the band height, which is the Y where content below the letterhead can
            // start.
            return 100;
        }
        /// <summary>Print Mini Policy Register report.</summary>
        /// <param name="viewModel">View model holding the policy records</param>
        /// <returns>End position on Y axis</returns>
        double PrintMiniPolicyRegisterReport(MiniPolicyRegisterViewModel viewModel)
        {
            // Y cursor for the page; reset to this value after each page break.
            double currentY = PAGE_PRINT_START;
            double currentX = marginLeft; // set x to marginleft
            // Set when a heading is drawn (682 for every sort order) and used as the right end of
            // each row's separator line.
            double tableWidth = 0;
            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions();

            layout.VerticalAlign = PdfStringVerticalAlign.Center;
            // True at the start and again after each page break, so the next printed row draws the
            // heading and header cells first.
            bool printHeading = true; // so it prints headers in every new page
            int counter = 0;

            string amount = string.Empty;
            int selectedItemsCount = 0;
            // Only needs to know whether any item is selected, so the loop stops at the first one;
            // the count ends as 0 or 1.
            foreach (var item in viewModel.Items) 
            {
                if (item.Selected == true)
                {
                    selectedItemsCount++;
                    break;
                }
            }
            foreach (var item in viewModel.Items)
            {
                // If at least one item is selected, unselected items are skipped; with none
                // selected, every item is printed.
                if (selectedItemsCount > 0 && !item.Selected)
                    continue;

                // Counts printed items only, so S.No. runs 1, 2, 3… across pages with no gaps for
                // skipped items.
                counter++;

                options.Font = boldTextFont;
                layout.HorizontalAlign = PdfStringHorizontalAlign.Center;

                if (printHeading)
                {
                    printHeading = false;
                    // Heading Y trace from 20: 1-unit dark rule at 20, light band from 21 (20
                    // high), title at 24, header cells at 44, first data row at 74.
                    _page.Graphics.DrawRectangle(blueDarkBrush, currentX, currentY, _page.Width - PAGE_PRINT_START, 1, 0);
                    currentY += 1;

                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, _page.Width - PAGE_PRINT_START, PAGE_PRINT_START, 0, _printerFriendlyPdf);
                    currentY += 3;
                    _page.Graphics.DrawString(_heading, headerFont, blackBrush, 10, currentY);
                    currentY += PAGE_PRINT_START;
                    options.Font = boldTextFont;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Center;
                    layout.VerticalAlign = PdfStringVerticalAlign.Top;
                    // Each header cell is a light rectangle with bold centred text; S.No. is 30
                    // wide, and the cursor then moves 32 to x 42.
                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 30, 30, 0, _printerFriendlyPdf);
                    layout.X = currentX;
                    layout.Y = currentY + 3;
                    layout.Width = 30 - cellMargin * 2;
                    layout.Height = 30;
                    _page.Graphics.DrawString("S.No.", options, layout);

                    // The three branches order Commence Date (50), Policy Holder (90), Birth Date
                    // (50) and Policy No (60). Each adds 290 to X, so the fixed columns always
                    // start at x 300. The row branches below must keep the same order and widths
                    // or values drift from their headings.
                    if (_sortOrder == MiniPolicyRegisterViewModel.SortOrder.DOC)
                    {
                        currentX += 32;
                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 50, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 50 - cellMargin * 2;
                        _page.Graphics.DrawString("Commence Date", options, layout);
                        currentX += 52;

                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 90, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 90 - cellMargin * 2;
                        _page.Graphics.DrawString("Policy Holder", options, layout);
                        currentX += 92;

                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 50, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 50 - cellMargin * 2;
                        _page.Graphics.DrawString("Birth Date", options, layout);
                        currentX += 52;

                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 60, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 60 - cellMargin * 2;
                        _page.Graphics.DrawString("Policy No", options, layout);
                        currentX += 62;
                    }
                    else if (_sortOrder == MiniPolicyRegisterViewModel.SortOrder.Name)
                    {
                        currentX += 32;
                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 90, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 90 - cellMargin * 2;
                        _page.Graphics.DrawString("Name of Policy Holder", options, layout);
                        currentX += 92;

                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 50, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 50 - cellMargin * 2;
                        _page.Graphics.DrawString("Birth Date", options, layout);
                        currentX += 52;

                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 60, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 60 - cellMargin * 2;
                        _page.Graphics.DrawString("Policy No", options, layout);
                        currentX += 62;

                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 50, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 50 - cellMargin * 2;
                        _page.Graphics.DrawString("Commence Date", options, layout);
                        currentX += 52;
                    }
                    else if (_sortOrder == MiniPolicyRegisterViewModel.SortOrder.PolicyNo)
                    {
                        currentX += 32;
                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 60, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 60 - cellMargin * 2;
                        _page.Graphics.DrawString("Policy No", options, layout);
                        currentX += 62;

                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 90, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 90 - cellMargin * 2;
                        _page.Graphics.DrawString("Policy Holder", options, layout);
                        currentX += 92;

                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 50, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 50 - cellMargin * 2;
                        _page.Graphics.DrawString("Birth Date", options, layout);
                        currentX += 52;

                        DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 50, 30, 0, _printerFriendlyPdf);
                        layout.X = currentX;
                        layout.Width = 50 - cellMargin * 2;
                        _page.Graphics.DrawString("Commence Date", options, layout);
                        currentX += 52;
                    }

                    // Fixed trailing columns at x 300 P/T/PPT, 352 Mode, 394 Sum Assured, 456
                    // Premium, 518 FUP Date, 570 Br-Agency and 622 Status.
                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 50, 30, 0, _printerFriendlyPdf);
                    layout.X = currentX;
                    layout.Width = 50 - cellMargin * 2;
                    _page.Graphics.DrawString("P/T/PPT", options, layout);
                    currentX += 52;

                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 40, 30, 0, _printerFriendlyPdf);
                    layout.X = currentX;
                    layout.Width = 40 - cellMargin * 2;
                    _page.Graphics.DrawString("Mode", options, layout);
                    currentX += 42;

                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 60, 30, 0, _printerFriendlyPdf);
                    layout.X = currentX;
                    layout.Width = 60 - cellMargin * 2;
                    _page.Graphics.DrawString("Sum Assured", options, layout);
                    currentX += 62;

                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 60, 30, 0, _printerFriendlyPdf);
                    layout.X = currentX;
                    layout.Width = 60 - cellMargin * 2;
                    _page.Graphics.DrawString("Premium", options, layout);
                    currentX += 62;

                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 50, 30, 0, _printerFriendlyPdf);
                    layout.X = currentX;
                    layout.Width = 50 - cellMargin * 2;
                    _page.Graphics.DrawString("FUP Date", options, layout);
                    currentX += 52;

                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 50, 30, 0, _printerFriendlyPdf);
                    layout.X = currentX;
                    layout.Width = 50 - cellMargin * 2;
                    _page.Graphics.DrawString("Br-Agency", options, layout);
                    currentX += 52;

                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, 60, 30, 0, _printerFriendlyPdf);
                    layout.X = currentX;
                    layout.Width = 60 - cellMargin * 2;
                    _page.Graphics.DrawString("Status", options, layout);

                    // The 30-unit header row moves Y to 74, and tableWidth becomes 622 + 60 = 682.
                    currentY += 30;
                    tableWidth = currentX + 60;
                }

                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                layout.VerticalAlign = PdfStringVerticalAlign.Top;
                options.Font = textFont;
                // Each row starts again at the left margin, since the heading left currentX at the
                // Status column.
                currentX = marginLeft;

                // S.No. is right aligned in a 28-wide box; row text boxes are 10 high and start 3
                // below the row's Y.
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                layout.X = currentX;
                layout.Y = currentY + 3;
                layout.Width = 30 - cellMargin * 2;
                layout.Height = 10;
                _page.Graphics.DrawString(counter.ToString(), options, layout);

                // Same branch order and widths as the header cells, so each value lands in the X
                // range of its heading.
                if (_sortOrder == MiniPolicyRegisterViewModel.SortOrder.DOC)
                {
                    currentX += 32;
                    layout.X = currentX;
                    layout.Width = 50 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    // Dates print as day/month/year.
                    _page.Graphics.DrawString(item.MiniPolicy.Doc.ToString("dd/MM/yyyy"), options, layout);
                    currentX += 52;

                    layout.X = currentX;
                    layout.Width = 90 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.Name, options, layout);
                    currentX += 92;

                    layout.X = currentX;
                    layout.Width = 50 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.Dob.ToString("dd/MM/yyyy"), options, layout);
                    currentX += 52;

                    layout.X = currentX;
                    layout.Width = 60 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.PolicyNo, options, layout);
                    currentX += 62;
                }
                else if (_sortOrder == MiniPolicyRegisterViewModel.SortOrder.Name)
                {
                    currentX += 32;
                    layout.X = currentX;
                    layout.Width = 90 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.Name, options, layout);
                    currentX += 92;

                    layout.X = currentX;
                    layout.Width = 50 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.Dob.ToString("dd/MM/yyyy"), options, layout);
                    currentX += 52;

                    layout.X = currentX;
                    layout.Width = 60 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.PolicyNo, options, layout);
                    currentX += 62;

                    layout.X = currentX;
                    layout.Width = 50 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.Doc.ToString("dd/MM/yyyy"), options, layout);
                    currentX += 52;
                }
                else if (_sortOrder == MiniPolicyRegisterViewModel.SortOrder.PolicyNo)
                {
                    currentX += 32;
                    layout.X = currentX;
                    layout.Width = 60 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.PolicyNo, options, layout);
                    currentX += 62;

                    layout.X = currentX;
                    layout.Width = 90 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.Name, options, layout);
                    currentX += 92;

                    layout.X = currentX;
                    layout.Width = 50 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.Dob.ToString("dd/MM/yyyy"), options, layout);
                    currentX += 52;

                    layout.X = currentX;
                    layout.Width = 50 - cellMargin * 2;
                    layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(item.MiniPolicy.Doc.ToString("dd/MM/yyyy"), options, layout);
                    currentX += 52;
                }

                layout.X = currentX;
                layout.Width = 50 - cellMargin * 2;
                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // One cell joins plan number, term and premium-paying term with slashes.
                _page.Graphics.DrawString(string.Format("{0}/{1}/{2}", item.MiniPolicy.PlanNo, item.MiniPolicy.Term, item.MiniPolicy.Ppt), options, layout);
                currentX += 52;

                layout.X = currentX;
                layout.Width = 40 - cellMargin * 2;
                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(item.MiniPolicy.Mode.ToString(), options, layout);
                currentX += 42;

                layout.X = currentX;
                layout.Width = 60 - cellMargin * 2;
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // Amounts go through Helper.CurrencyFormat and are right aligned so digits line up
                // in the column.
                amount = Helper.CurrencyFormat(item.MiniPolicy.Sa, false, false);
                _page.Graphics.DrawString(amount, options, layout);
                currentX += 62;

                layout.X = currentX;
                layout.Width = 60 - cellMargin * 2;
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                amount = Helper.CurrencyFormat(item.MiniPolicy.Premium, false, false);
                _page.Graphics.DrawString(amount, options, layout);
                currentX += 62;

                layout.X = currentX;
                layout.Width = 50 - cellMargin * 2;
                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // FUP is shown only while it is earlier than the commencement date plus Ppt years.
                // With Ppt 15, an FUP exactly 15 years after commencement or later prints an empty
                // cell.
                if (item.MiniPolicy.Fup < item.MiniPolicy.Doc.AddYears(item.MiniPolicy.Ppt))
                {
                    _page.Graphics.DrawString(item.MiniPolicy.Fup.ToString("dd/MM/yyyy"), options, layout);
                }
                else
                {
                    _page.Graphics.DrawString(string.Empty, options, layout);
                }
                currentX += 52;

                layout.X = currentX;
                layout.Width = 50 - cellMargin * 2;
                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // A null agency prints as an empty string.
                _page.Graphics.DrawString(item.MiniPolicy.Agency ?? "", options, layout);
                currentX += 52;

                layout.X = currentX;
                layout.Width = 60 - cellMargin * 2;
                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(item.PolicyStatus.ToString(), options, layout);

                // Light gray separator 10 below the row top, running from the left margin to
                // tableWidth.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentY + 10, tableWidth, currentY + 10);
                currentY += 12;
                // Keeps 70 units clear for the footer area. From a first row at 74, Y after n rows
                // is 74 + 12n, which first reaches 525 (595 - 70) at n = 38, so a full page holds
                // 38 rows. The check also runs after the last item, so the total band can start on
                // a new page.
                if (currentY + 70 >= _page.Height) // if new page required
                {
                    // The order matters: the marker is drawn on the old _page, its graphics are
                    // closed, and only then does AddPage replace _page. The page count rises
                    // before PrintPageNumber reads it, and the cursor and heading flag are reset
                    // for the next row.
                    ToBeContinued();
                    printHeading = true;
                    _page.Graphics.CompressAndClose();
                    AddPage(_page.Document);
                    _pagecount++;
                    PrintPageNumber();
                    PrintLetterheadFooter(_page, _printerFriendlyPdf);

                    currentY = PAGE_PRINT_START;
                    currentX = marginLeft;
                }
            }

            // The total band goes right after the last row (or at Y 20 when nothing printed). It
            // returns Y + 2, and rowHeight then adds 12 more.
            currentY = PlanDetailFooter(viewModel, currentY);
            currentY += rowHeight;

            return currentY;
        }
        /// <summary>
        /// Draws a 10-high light band across 821 units at currentY as a total row. Every string
        /// drawn on it is empty, so the band shows no figures. Returns currentY + 2, that is
        /// rowHeight (12) minus 10.
        /// </summary>
        double PlanDetailFooter(MiniPolicyRegisterViewModel viewModel, double currentY)
        {
            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();

            options.Brush = blackBrush;

            PdfStringLayoutOptions layout = new PdfStringLayoutOptions();

            layout.VerticalAlign = PdfStringVerticalAlign.Center;
            options.Font = boldTextFont;
            layout.HorizontalAlign = PdfStringHorizontalAlign.Center;
            layout.VerticalAlign = PdfStringVerticalAlign.Top;

            string amount = string.Empty;
            // A local with the same value (1) as the field it hides.
            double cellMargin = 1;
            double currentX = marginLeft;
            /*Footer row*/
            DrawRectangle(_page, blueLightBrush, blackPen, marginLeft, currentY, _page.Width - PAGE_PRINT_START, 10, 0, _printerFriendlyPdf);
            // X moves to 34, then skips to 396 by the six steps below, where three 58-wide
            // right-aligned boxes sit at 396, 458 and 520.
            currentX += 24;
            layout.X = currentX;
            layout.Width = 80;
            layout.Y = currentY + 2;
            _page.Graphics.DrawString(string.Empty, options, layout);

            amount = string.Empty;
            currentX += 62;
            currentX += 92;
            currentX += 52;
            currentX += 62;
            currentX += 52;
            currentX += 42;
            layout.X = currentX;
            layout.Width = 60 - cellMargin * 2;
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            amount = string.Empty;
            _page.Graphics.DrawString(amount, options, layout);
            currentX += 62;
            layout.X = currentX;
            layout.Width = 60 - cellMargin * 2;
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            amount = string.Empty;
            _page.Graphics.DrawString(amount, options, layout);
            currentX += 62;
            layout.X = currentX;
            layout.Width = 60 - cellMargin * 2;
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            amount = string.Empty;
            _page.Graphics.DrawString(amount, options, layout);
            currentX += 62;
            currentX += 52;
            currentX += 52;

            currentX += 62;

            // Net +2 on Y: rowHeight added, then the band height of 10 taken off.
            currentY += rowHeight;
            currentY -= 10;
            return currentY;
        }
        /// <summary>Add new page to document.</summary>
        /// <param name="document">Current pdf document</param>
        void AddPage(PdfFixedDocument document)
        {
            // Replaces _page with a new page of 841 by 595 units (wider than tall), which every
            // drawing method then targets.
            _page = document.Pages.Add();
            _page.Width = 841;
            _page.Height = 595;
        }

        /// <summary>Print To be continued message in the end of current page.</summary>
        void ToBeContinued()
        {
            PdfFormattedParagraph pdfFormattedParagraph = new PdfFormattedParagraph();
            pdfFormattedParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
            pdfFormattedParagraph.Blocks.Add(new PdfFormattedTextBlock("..continued", textFont));
            // This second assignment overrides Left, so the marker is right aligned in a box from
            // x 10 to 831 at y 575 (595 - 20).
            pdfFormattedParagraph.HorizontalAlign = PdfStringHorizontalAlign.Right;
            PdfFormattedContent pdfFormattedContent = new PdfFormattedContent();
            pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph);
            _page.Graphics.DrawFormattedContent(pdfFormattedContent, 10, _page.Height - PAGE_PRINT_START, _page.Width - PAGE_PRINT_START, 10);
        }
        /// <summary>Print page number.</summary>
        void PrintPageNumber()
        {
            PdfFormattedParagraph pdfFormattedParagraph = new PdfFormattedParagraph();
            pdfFormattedParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
            pdfFormattedParagraph.Blocks.Add(new PdfFormattedTextBlock("Page No.: " + _pagecount.ToString(), textFont));
            // Overrides the Left set above, so the number sits at the right end of y 560 (595 -
            // 35). The footer's registration name uses the same Y at the left.
            pdfFormattedParagraph.HorizontalAlign = PdfStringHorizontalAlign.Right;
            PdfFormattedContent pdfFormattedContent = new PdfFormattedContent();
            pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph);
            _page.Graphics.DrawFormattedContent(pdfFormattedContent, 10, _page.Height - 35, _page.Width - PAGE_PRINT_START, 10);
        }
        /// <summary>Print footer of page.</summary>
        /// <param name="page">Current page</param>
        /// <param name="printerFriendlyPdf">Print color as white for printer friendly output</param>
        /// <returns>Height of letter head.</returns>
        double PrintLetterheadFooter(PdfPage page, bool printerFriendlyPdf)
        {
            // Footer rule at y 545 (595 - 50), 20 units below the last Y at which rows can still
            // print.
            page.Graphics.DrawLine(blackPen, 0, page.Height - 50, page.Width, page.Height - 50);
            // Falls back to the unregistered constants when the registration name or mobile
            // setting is empty.
            string registrationText = !string.IsNullOrEmpty(Setting.RegName) ? Setting.RegName : Constants.LETTER_HEAD_NAME_WHEN_UNREGISTERED;

            // Y is taken from _page.Height even though the lines go to page, so page should be
            // _page.
            page.Graphics.DrawString(registrationText, boldTextFont, textBrush, 10, _page.Height - 35);
            PdfFormattedParagraph pdfFormattedParagraph1 = new PdfFormattedParagraph();
            pdfFormattedParagraph1.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfFormattedContent pdfFormattedContent = new PdfFormattedContent();
            pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph1);
            string mobileText = !string.IsNullOrEmpty(Setting.Mobile) ? Setting.Mobile : Constants.LETTER_HEAD_PHONE_WHEN_UNREGISTERED;
            page.Graphics.DrawString("Mobile: " + mobileText, boldTextFont, textBrush, 10, _page.Height - 20);
            // Fixed 100, whatever was drawn.
            return 100;
        }
        /// <summary>Print warning in sales illustration report.</summary>
        /// <param name="viewModel">View model holding the policy records</param>
        void WarningFooter(MiniPolicyRegisterViewModel viewModel)
        {
            // A 40-high light band over the bottom of the page (555 to 595), with the text box
            // from y 560, 35 high and 821 wide.
            DrawRectangle(_page, blueLightBrush, blackPen, 0, _page.Height - 40, _page.Width, 40, 0, _printerFriendlyPdf);
            string text = "* The above benefit illustration is for illustration purpose only and subject to payment of stipulated premiums on the due dates. The main objective of the illustration is that the client is able to appreciate the features of the product and the flow of benefits in different circumstances with some level of quantification.";
            // A newline starts the second bullet on its own line within the same paragraph.
            text += "\n* Liable to Change as per government policy.";
            PdfFormattedParagraph pdfFormattedParagraph = new PdfFormattedParagraph();
            pdfFormattedParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
            pdfFormattedParagraph.Blocks.Add(new PdfFormattedTextBlock(text, textFont));
            PdfFormattedContent pdfFormattedContent = new PdfFormattedContent();
            pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph);
            _page.Graphics.DrawFormattedContent(pdfFormattedContent, 10, _page.Height - 35, _page.Width - PAGE_PRINT_START, 35);
        }
        /// <summary>Print disclaimer in sales illustration report.</summary>
        /// <param name="viewModel">View model holding the policy records</param>
        void Disclaimer(MiniPolicyRegisterViewModel viewModel)
        {
            // Same geometry as WarningFooter, with a single disclaimer line passed with WHITE_PEN.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, 0, _page.Height - 40, _page.Width, 40, 0, _printerFriendlyPdf);
            string text = "* Benefit amount given under the illustration are based on current bonus rates of LIC of India.Actual amount payable will depend on bonus rates declared by LIC of India every year.";
            PdfFormattedParagraph pdfFormattedParagraph = new PdfFormattedParagraph();
            pdfFormattedParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
            pdfFormattedParagraph.Blocks.Add(new PdfFormattedTextBlock(text, textFont));
            PdfFormattedContent pdfFormattedContent = new PdfFormattedContent();
            pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph);
            _page.Graphics.DrawFormattedContent(pdfFormattedContent, 10, _page.Height - 35, _page.Width - PAGE_PRINT_START, 35);
        }
        /// <summary>Draws highlighted rectangle.</summary>
        /// <param name="page"> Current PDF page</param>
        /// <param name="brush"> Brush used to fill the rectangle</param>
        /// <param name="pen1"> Pen whose color is set to the brush color.</param>
        /// <param name="drawline"> Draws only top and bottom lines instead of a filled rectangle.</param>
        void DrawRectangle(PdfPage page, PdfBrush brush, PdfPen pen1, double x, double y, double width, double height, double rotation, bool drawline)
        {
            // The default-constructed pen strokes the two lines in the drawline branch; pen1 only
            // takes on the brush colour.
            PdfPen pen = new PdfPen();
            pen1.Color = brush.Color;
            // Not drawline: a filled rectangle at (x, y) of the given size. Drawline: only the top
            // edge at y and the bottom edge at y + height, each from x to x + width.
            if (!drawline)
            {
                page.Graphics.DrawRectangle(brush, x, y, width, height, rotation);
            }
            else
            {
                page.Graphics.DrawLine(pen, x, y, x + width, y);
                page.Graphics.DrawLine(pen, x, y + height, x + width, y + height);
            }
        }
        /// <summary>Print report header.</summary>
        /// <param name="page">Current page</param>
        /// <param name="logoRequired">Draws logo if true</param>
        /// <param name="printerFriendlyPdf">Print color as white for printer friendly output</param>
        /// <returns>Height of letter head.</returns>
        double PrintLetterHead(PdfPage page, bool logoRequired, bool printerFriendlyPdf)
        {
            // Same drawing steps and geometry as the two-argument overload: dark band, name,
            // contact block, heading at x 400 on _page, rule at 100, and a return of 100.
            DrawRectangle(page, blueDarkBrush, blackPen, 0, 0, page.Width, 100, 0, printerFriendlyPdf);
            page.Graphics.DrawString(Setting.RegName, boldTextFont, textBrush, 50, 15);
            PdfFormattedParagraph pdfFormattedParagraph1 = new PdfFormattedParagraph();
            PdfFormattedParagraph pdfFormattedParagraph2 = new PdfFormattedParagraph();
            PdfFormattedParagraph pdfFormattedParagraph3 = new PdfFormattedParagraph();
            pdfFormattedParagraph1.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfFormattedTextBlock block = new PdfFormattedTextBlock(Setting.Address, textFont);
            block.TextColor = textBrush;
            pdfFormattedParagraph1.Blocks.Add(block);
            PdfFormattedContent pdfFormattedContent = new PdfFormattedContent();
            pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph1);

            // Mobile and email paragraphs are added only when the setting holds non-whitespace
            // text.
            if (!string.IsNullOrWhiteSpace(Setting.Mobile))
            {
                PdfFormattedTextBlock pdfFormattedTextBlock = new PdfFormattedTextBlock(string.Format("Mobile : {0}", Setting.Mobile), textFont);
                pdfFormattedTextBlock.TextColor = textBrush;
                pdfFormattedParagraph2.Blocks.Add(pdfFormattedTextBlock);
                pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph2);
            }
            if (!string.IsNullOrWhiteSpace(Setting.EmailId))
            {
                PdfFormattedTextBlock pdfFormattedTextBlock = new PdfFormattedTextBlock(string.Format("Email : {0}", Setting.EmailId), textFont);
                pdfFormattedTextBlock.TextColor = textBrush;
                pdfFormattedParagraph3.Blocks.Add(pdfFormattedTextBlock);
                pdfFormattedContent.Paragraphs.Add(pdfFormattedParagraph3);
            }
            page.Graphics.DrawFormattedContent(pdfFormattedContent, 50, 25, 150, 80);
            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();

            options.Brush = textBrush;
            options.Font = bigHeaderFont;
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions();

            layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layout.VerticalAlign = PdfStringVerticalAlign.Bottom;
            layout.X = 400;
            layout.Y = 15;
            layout.Height = 65;
            layout.Width = page.Width - 400;
            // These final values win: the heading is left aligned and vertically centred in the
            // box from y 15 to 80.
            layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layout.VerticalAlign = PdfStringVerticalAlign.Center;
            _page.Graphics.DrawString(_heading, options, layout);

            page.Graphics.DrawLine(blackPen, 0, 100, page.Width, 100);
            return 100;
        }
    }
}
