/*
 * Builds a one-page policy status report as a PDF from a view model and saves it to a given file
 * path. Run creates the document and the first page, stamps that page's number and footer, and
 * then hands off to PrintPolicyStatusReport. That method draws a title band and then the holder,
 * policy, bonus, optional unit-link fund and nominee sections, moving a running y coordinate down
 * the page. Every helper draws on the _page field, which AddPage replaces. So on a page break the
 * current page's graphics must be closed before a new page is added, and Run closes whichever page
 * is current at the end. Colours, fonts and pens are instance fields that the helpers share.
 */
using System.IO;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.ViewModels;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.FormattedContent;

namespace TalsaRo.Droid.Report
{
    /// <summary>
    /// An instance keeps drawing state between calls: the current page, the page counter and pen
    /// colours that DrawRectangle rewrites. That state carries over if Run is called again on the
    /// same instance.
    /// </summary>
    public class PolicyStatusReport
    {
        /// <summary>
        /// The text drawn in 24-point type at the right of the letterhead band. It starts out
        /// empty.
        /// </summary>
        private string _heading = string.Empty;
        /// <summary>
        /// The page that every drawing helper targets. AddPage overwrites it, so any work on the
        /// previous page has to be finished before AddPage is called.
        /// </summary>
        private PdfPage _page;
        /// <summary>
        /// Fills the one-point rule above the report title and, in PrintLetterHead, the 100-point
        /// letterhead band.
        /// </summary>
        private PdfBrush blueDarkBrush = new PdfBrush(new PdfRgbColor(0, 124, 195));
        private PdfBrush blueMedBrush = new PdfBrush(new PdfRgbColor(117, 197, 240));
        /// <summary>
        /// Fills the title band drawn just below the dark blue rule.
        /// </summary>
        private PdfBrush blueLightBrush = new PdfBrush(new PdfRgbColor(139, 205, 243));
        private PdfBrush blackBrush = new PdfBrush(PdfRgbColor.Black);
        private PdfBrush headingBrush = new PdfBrush(new PdfRgbColor(140, 86, 2));
        private PdfBrush whiteBrush = new PdfBrush(PdfRgbColor.White);
        private PdfBrush textBrush = new PdfBrush(PdfRgbColor.Black);
        private PdfBrush headerBrush = new PdfBrush(PdfRgbColor.White);



        /// <summary>
        /// The x position of every label column and the starting x of every separator line.
        /// </summary>
        private double marginLeft = 10;
        private double marginTop = 18;
        private double marginBottom = 18;
        private double rowHeight = 12;
        /// <summary>
        /// Subtracted twice from each cell width, so a 50-point column gives a 48-point text box
        /// and an 80-point column gives 78.
        /// </summary>
        private double cellMargin = 1;
        private double TimeLineMargin = 40;
        private int LEVEL_MULTIPLIER = 30;

        /// <summary>
        /// Used as the report's starting y (20), as the title band height, as a 20-point gutter
        /// subtracted from the page width (595 - 20 = 575) and as the bottom offset of the
        /// continuation marker.
        /// </summary>
        const double PAGE_PRINT_START = 20;

        #region Private properties

        /// <summary>
        /// 8-point text used for the letterhead contact lines, the page number and the continuation
        /// marker.
        /// </summary>
        private readonly PdfStandardFont textFont =
            new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);

        private readonly PdfStandardFont bigTextFont =
            new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

        /// <summary>
        /// Bold 8-point font used for every label and value cell in the report body and for the
        /// name in the footer.
        /// </summary>
        private readonly PdfStandardFont boldTextFont =
            new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);

        private readonly PdfStandardFont TIMELINE_TEXT_FONT =
            new PdfStandardFont(PdfStandardFontFace.Helvetica, 6);

        /// <summary>
        /// Used for the section headings such as "Holder Details:" and "Policy Details:".
        /// </summary>
        private readonly PdfStandardFont smallHeaderFont =
            new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);

        /// <summary>
        /// Used only for the "Policy Status Report" title.
        /// </summary>
        private readonly PdfStandardFont headerFont =
            new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 14);

        /// <summary>
        /// Used for the heading text in the letterhead band.
        /// </summary>
        private readonly PdfStandardFont bigHeaderFont =
            new PdfStandardFont(PdfStandardFontFace.Helvetica, 24);

        private readonly PdfStandardFont largeHeaderFont =
            new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 35);
        /// <summary>
        /// Used for the footer rule and the section separators. DrawRectangle overwrites this pen's
        /// Color with the brush colour it is given, so lines drawn with it after a DrawRectangle
        /// call take that colour. The footer on the first page is drawn before the title band, so
        /// it is unaffected.
        /// </summary>
        private PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 0.5);
        private PdfPen lightGrayPen = new PdfPen(PdfRgbColor.LightGray, 0.5);
        private PdfPen BLUE_PEN = new PdfPen(new PdfRgbColor(139, 205, 243), 0.5);
        private PdfPen WHITE_PEN = new PdfPen(PdfRgbColor.White, 0.5);
        #endregion
        /// <summary>
        /// Despite the name, 150 serves as a width: it sizes the letterhead contact block, and it
        /// is both the width of the wide value cells and the x step from a first value to the
        /// second label.
        /// </summary>
        private const double HIGHLIGHT_HEIGHT = 150;
        private PdfBrush AlternateBrush = new PdfBrush(PdfRgbColor.Red);
        private bool _combination;
        /// <summary>
        /// Used as the y position of the organisation name and of the heading box in the letterhead
        /// band.
        /// </summary>
        private const double GAP_BETWEEN_TWO_TABLES = 15;
        /// <summary>
        /// Incremented right after each AddPage and before PrintPageNumber, so the printed number
        /// matches the count of pages added. It is never reset.
        /// </summary>
        private int _pagecount;
        /// <summary>
        /// Passed to DrawRectangle as drawline: false paints filled bands, true draws only their
        /// top and bottom edges. It keeps its default of false here.
        /// </summary>
        private bool _printerFriendlyPdf;

        /// <summary>
        /// Creates the PDF, draws the report and writes it to filename, replacing any existing
        /// file. AddPage must run first because the counter, page number and footer all draw on
        /// _page.
        /// </summary>
        public void Run(PolicyStatusNewPortalViewModel viewModel, string filename)
        {
            PdfFixedDocument pdfFixedDocument = new PdfFixedDocument();

            AddPage(pdfFixedDocument);
            _pagecount++;
            PrintPageNumber();
            PrintLetterheadFooter(_page, _printerFriendlyPdf);

            PrintPolicyStatusReport(viewModel);

            // Closes the graphics of the page that is current after drawing. If a page break
            // happened, the earlier page was already closed in PrintPolicyStatusReport.
            _page.Graphics.CompressAndClose();

            // Save PDF document to the specified file.  
            if (System.IO.File.Exists(filename))
            {
                System.IO.File.Delete(filename);
            }

            // FileMode.Create creates the file or truncates an existing one. The stream is flushed
            // and closed only after Save returns.
            Stream file = System.IO.File.Open(filename, FileMode.Create);
            pdfFixedDocument.Save(file);
            file.Flush();
            file.Close();
        }

        /// <returns>height after which to draw new content</returns>  
        private double PrintLetterHead(PdfPage page, bool printerFriendlyPdf)
        {
            // Paints the 100-point top band over the full page width. With printerFriendlyPdf
            // false it is a dark blue fill; with true only its top and bottom edges are drawn.
            // Passing blackPen also recolours that pen to the dark blue.
            DrawRectangle(page, blueDarkBrush, blackPen, 0, 0, page.Width, 100, 0, printerFriendlyPdf);

            // The organisation name is drawn at x 50, y 15, in the band's upper left.
            page.Graphics.DrawString(Setting.RegName, boldTextFont, textBrush, 50, GAP_BETWEEN_TWO_TABLES);

            // The address paragraph is always added. The mobile and email paragraphs are added
            // only when their settings are not blank, so the block shrinks when either is missing.
            PdfFormattedParagraph pid = new PdfFormattedParagraph();
            PdfFormattedParagraph ped = new PdfFormattedParagraph();
            PdfFormattedParagraph pi = new PdfFormattedParagraph();
            pid.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfFormattedTextBlock ftbid = new PdfFormattedTextBlock(Setting.Address, textFont);
            ftbid.TextColor = textBrush;
            pid.Blocks.Add(ftbid);

            PdfFormattedContent con = new PdfFormattedContent();
            con.Paragraphs.Add(pid);

            if (!string.IsNullOrWhiteSpace(Setting.Mobile))
            {
                PdfFormattedTextBlock ftbed =
                    new PdfFormattedTextBlock(string.Format("Mobile : {0}", Setting.Mobile), textFont);
                ftbed.TextColor = textBrush;
                ped.Blocks.Add(ftbed);
                con.Paragraphs.Add(ped);
            }

            if (!string.IsNullOrWhiteSpace(Setting.EmailId))
            {
                PdfFormattedTextBlock ftbi = new PdfFormattedTextBlock(string.Format("Email : {0}", Setting.EmailId), textFont);
                ftbi.TextColor = textBrush;
                pi.Blocks.Add(ftbi);
                con.Paragraphs.Add(pi);
            }

            // The contact block is laid out in a 150-wide, 80-high box starting at (50, 25), under
            // the name.
            page.Graphics.DrawFormattedContent(con, 50, 25, HIGHLIGHT_HEIGHT, 80);

            PdfStringAppearanceOptions appearanceHeading = new PdfStringAppearanceOptions();
            appearanceHeading.Brush = textBrush;
            appearanceHeading.Font = bigHeaderFont;

            PdfStringLayoutOptions layoutHeading = new PdfStringLayoutOptions();
            layoutHeading.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutHeading.VerticalAlign = PdfStringVerticalAlign.Bottom;

            layoutHeading.X = 400;
            layoutHeading.Y = GAP_BETWEEN_TWO_TABLES;
            layoutHeading.Height = 65;
            layoutHeading.Width = page.Width - 400;

            // These later assignments override the Bottom alignment set above, so the heading is
            // left-aligned and vertically centred in the box from x 400 to the page's right edge
            // and y 15 to 80.
            layoutHeading.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutHeading.VerticalAlign = PdfStringVerticalAlign.Middle;

            // Draws on _page rather than on the page parameter, so the heading lands on the
            // current page.
            _page.Graphics.DrawString(_heading, appearanceHeading, layoutHeading);

            page.Graphics.DrawLine(blackPen, 0, 100, page.Width, 100);
            // 100 is the band's height, the y at which later content can start.
            return 100;
        }

        /// <summary>
        /// Draws the report body on _page, top to bottom, and returns the y just below it. Each row
        /// places label/value pairs at fixed offsets. For a three-pair row: label at x 10, value at
        /// 85 (+75), second label at 235 (+150), its value at 285 (+50), third label at 385 (+100),
        /// third value at 435 (+50). Rows are 20 points apart, and each section ends with a
        /// separator 10 points below y, followed by a 30-point gap.
        /// </summary>
        private double PrintPolicyStatusReport(PolicyStatusNewPortalViewModel viewModel)
        {
            double y = PAGE_PRINT_START;
            double x = marginLeft;
            double lineEnd = 0;

            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();

            PdfStringLayoutOptions layout = new PdfStringLayoutOptions();
            layout.VerticalAlign = PdfStringVerticalAlign.Middle;

            var count = 1;

            var indexCount = 0;
            var val = string.Empty;


            appearance.Font = boldTextFont;

            layout.HorizontalAlign = PdfStringHorizontalAlign.Center;

            if (count != 0)
            {
                // Draws a one-point dark blue rule across x 10 to 585 at y 20. The title band goes
                // directly beneath it, from y 21 to 41.
                _page.Graphics.DrawRectangle(blueDarkBrush, x, y, _page.Width - PAGE_PRINT_START, 1, 0);
                y += 1;
                DrawRectangle(_page, blueLightBrush, blackPen, x, y, _page.Width - PAGE_PRINT_START, PAGE_PRINT_START, 0, _printerFriendlyPdf);

                // y becomes 24, so the title text starts 3 points inside the band.
                y += 3;

                _page.Graphics.DrawString("Policy Status Report", headerFont, blackBrush, 10, y);
                y += 30;

                _page.Graphics.DrawString("Holder Details:", smallHeaderFont, blackBrush, 10, y);
                y += 20;

                //Policy No
                appearance.Font = boldTextFont;

                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                layout.VerticalAlign = PdfStringVerticalAlign.Top;

                // The layout object is reused for every cell below: only X, Y and Width change, so
                // Height stays 30 and the alignment stays Left/Top. The Policy No row sits 5
                // points lower than y.
                layout.X = x;
                layout.Y = y + 5;
                layout.Width = 50 - cellMargin * 2;
                layout.Height = 30;
                _page.Graphics.DrawString("Policy No:", appearance, layout);

                x = x + 75;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                // Null view-model strings are drawn as blank cells instead of being passed as
                // null.
                _page.Graphics.DrawString(viewModel.PolicyNo ?? string.Empty, appearance, layout);
                // y goes from 74 to 99. The holder rows then fall at y 99, 119, 139 and 159.
                y = y + 25;

                //> // Holder Name // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Holder Name", appearance, layout);
                x = x + 75;
                layout.X = x;
                // Names and address lines get the wide 148-point cell (150 - 2), while most other
                // values get 48 or 78.
                layout.Width = HIGHLIGHT_HEIGHT - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Holder ?? string.Empty, appearance, layout);

                x = x + HIGHLIGHT_HEIGHT;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("DOB", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Dob ?? string.Empty, appearance, layout);
                
                // Steps 100 past the DOB value (285 to 385), which leaves room for a date wider
                // than its 48-point box.
                x = x + 100;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("Age", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.HolderAge.ToString(), appearance, layout);

                y += 20;

                //> // Add1 // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Add1", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = HIGHLIGHT_HEIGHT - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Add1 ?? string.Empty, appearance, layout);

                y += 20;

                //> // Add2 // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Add2", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = HIGHLIGHT_HEIGHT - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Add2 ?? string.Empty, appearance, layout);

                y += 20;

                //> // Add3 // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Add3", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = HIGHLIGHT_HEIGHT - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Add3 ?? string.Empty, appearance, layout);
                y = y + 30;

                // lineEnd is the full page width, so separator rules run from the left margin to the
                // right edge of the page.
                lineEnd = _page.Width;
                // With y at 189, this separator runs at y 199 from the left margin to the page's
                // right edge. The next heading then starts at 219.
                _page.Graphics.DrawLine(blackPen, marginLeft, y + 10, lineEnd, y + 10);
                y = y + 30;

                //> // Polciy Details // <//
                _page.Graphics.DrawString("Policy Details:", smallHeaderFont, blackBrush, 10, y);
                y += 20;

                /*------FIRST COLUMN------*/

                //> // Plan No // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("Plan No", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = HIGHLIGHT_HEIGHT - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Plan ?? string.Empty, appearance, layout);

                //> // DOC // <//
                x = x + HIGHLIGHT_HEIGHT;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("DOC", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Doc ?? string.Empty, appearance, layout);

                //> // Term/PPT // <//
                x = x + 100;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("Term/PPT", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Term ?? string.Empty, appearance, layout);

                y += 20;

                /*------SECOND COLUMN------*/

                //> // Mode // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("Mode", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.PlanMode ?? string.Empty, appearance, layout);

                //> // SA // <//
                x = x + HIGHLIGHT_HEIGHT;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("SA", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                // val is reused for each amount; Helper.CurrencyFormat turns the numeric field
                // into display text before it is drawn.
                val = Helper.CurrencyFormat(viewModel.Sa, false, false);
                _page.Graphics.DrawString(val, appearance, layout);

                //> // Premium // <//
                x = x + 100;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("Premium", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                val = Helper.CurrencyFormat(viewModel.Premium, false, false);
                _page.Graphics.DrawString(val, appearance, layout);

                y += 20;

                /*------THIRD COLUMN------*/

                //> // FUP // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("FUP", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Fup ?? string.Empty, appearance, layout);

                //> // Status // <//
                x = x + HIGHLIGHT_HEIGHT;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("Status", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.PolicyStatus ?? string.Empty, appearance, layout);

                //> // Maturity Date // <//
                x = x + 100;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("Maturity Date", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.MaturityDate ?? string.Empty, appearance, layout);

                // The Last Payment row is drawn at y 299 and uses 78-point cells for both the
                // label and the value.
                y = y + 20;

                /*------LAST COLUMN------*/

                //> // Last Payment // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Last Payment", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.LastDateOfPayment ?? string.Empty, appearance, layout);
                y = y + 30;

                lineEnd = _page.Width;
                _page.Graphics.DrawLine(blackPen, marginLeft, y + 10, lineEnd, y + 10);

                // Traced through, the bonus heading lands at y 359, its two rows at 379 and 399,
                // and the separator at 439.
                y = y + 30;

                //> // Bonus Details // <//
                _page.Graphics.DrawString("Bonus Details:", smallHeaderFont, blackBrush, 10, y);
                y += 20;

                /*------FIRST COLUMN------*/

                //> // Vested Bonus // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Vested Bonus", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = 80 - cellMargin * 2;
                val = Helper.CurrencyFormat(viewModel.Bonus, false, false);
                _page.Graphics.DrawString(val, appearance, layout);

                //> // Int. Bonus // <//
                x = x + HIGHLIGHT_HEIGHT;
                layout.X = x;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Int. Bonus", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 80 - cellMargin * 2;
                val = Helper.CurrencyFormat(viewModel.InterimBonus, false, false);
                _page.Graphics.DrawString(val, appearance, layout);

                //> // FAB // <//
                x = x + 100;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("FAB", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 80 - cellMargin * 2;
                val = Helper.CurrencyFormat(viewModel.Fab, false, false);
                _page.Graphics.DrawString(val, appearance, layout);

                y = y + 20;

                /*------SECOND COLUMN------*/

                //> // G.A. // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("G.A.", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = 80 - cellMargin * 2;
                val = Helper.CurrencyFormat(viewModel.Ga, false, false);
                _page.Graphics.DrawString(val, appearance, layout);

                //> // Loyalty // <//
                x = x + HIGHLIGHT_HEIGHT;
                layout.X = x;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Loyalty", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 80 - cellMargin * 2;
                val = Helper.CurrencyFormat(viewModel.La, false, false);
                _page.Graphics.DrawString(val, appearance, layout);

                y = y + 30;

                lineEnd = _page.Width;
                _page.Graphics.DrawLine(blackPen, marginLeft, y + 10, lineEnd, y + 10);

                /*Fund*/
                if (viewModel.FundType != null)
                {
                    y = y + 30;

                    //> // Unit Link Plan Details // <//
                    _page.Graphics.DrawString("Unit Link Plan Details:", smallHeaderFont, blackBrush, 10, y);
                    y += 20;

                    /*------FIRST COLUMN------*/

                    //> // Fund // <//
                    x = marginLeft;
                    layout.X = x;
                    layout.Y = y;
                    layout.Width = 50 - cellMargin * 2;
                    _page.Graphics.DrawString("Fund", appearance, layout);
                    x = x + 75;
                    layout.X = x;
                    layout.Width = 80 - cellMargin * 2;
                    _page.Graphics.DrawString(viewModel.FundType ?? string.Empty, appearance, layout);

                    //> // No of Units // <//
                    x = x + HIGHLIGHT_HEIGHT;
                    layout.X = x;
                    layout.Width = 80 - cellMargin * 2;
                    _page.Graphics.DrawString("No of Units", appearance, layout);
                    x = x + 50;
                    layout.X = x;
                    layout.Width = 80 - cellMargin * 2;
                    // NoOfUnits is converted with ToString, so its text follows the current
                    // culture's default number format.
                    _page.Graphics.DrawString(viewModel.NoOfUnits.ToString(), appearance, layout);

                    y = y + 30;

                    lineEnd = _page.Width;
                    _page.Graphics.DrawLine(blackPen, marginLeft, y + 10, lineEnd, y + 10);
                }

                // This gap applies whether or not the fund section was drawn, since both paths end
                // with a separator 10 points below y.
                y = y + 30;

                //> // Nominee Details // <//
                _page.Graphics.DrawString("Nominee Details :", smallHeaderFont, blackBrush, 10, y);
                y += 20;

                /*------FIRST COLUMN------*/

                //> // Nominee Name // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Name", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = HIGHLIGHT_HEIGHT - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.Nominee ?? string.Empty, appearance, layout);

                //> // Nominee Relationship // <//
                x = x + HIGHLIGHT_HEIGHT;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("Relation", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.NomineeRelationship ?? string.Empty, appearance, layout);

                y = y + 20;

                /*------SECOND COLUMN------*/

                //> // Nominee Age // <//
                x = marginLeft;
                layout.X = x;
                layout.Y = y;
                layout.Width = 80 - cellMargin * 2;
                _page.Graphics.DrawString("Age", appearance, layout);
                x = x + 75;
                layout.X = x;
                layout.Width = 80 - cellMargin * 2;
                // Age and share are drawn with ToString and without a null fallback, unlike the
                // string fields above.
                _page.Graphics.DrawString(viewModel.NomineeAge.ToString(), appearance, layout);

                //> // Nominee Share // <//
                x = x + HIGHLIGHT_HEIGHT;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString("Share", appearance, layout);
                x = x + 50;
                layout.X = x;
                layout.Width = 50 - cellMargin * 2;
                _page.Graphics.DrawString(viewModel.NomineeShare.ToString(), appearance, layout);

                // Traced through, y is now 529 without the fund section or 609 with it.
                y += 30;

                // Breaks the page when fewer than 70 points remain, meaning y is at least 771 on
                // the 841-point page. The order matters: the marker goes on the old page and its
                // graphics are closed before AddPage replaces _page. The new page then gets its
                // number and footer, and y and x restart at the top-left.
                if (y + 70 >= _page.Height)
                {
                    ToBeContinued();
                    _page.Graphics.CompressAndClose();
                    AddPage(_page.Document);
                    _pagecount++;
                    PrintPageNumber();

                    PrintLetterheadFooter(_page, _printerFriendlyPdf);

                    y = PAGE_PRINT_START;
                    x = marginLeft;
                }
            }

            // Adds 12 points of spacing below the last drawn row to give the returned y.
            y += 12;
            return y;
        }

        /// <summary>
        /// Adds a page to the given document, makes it the current _page and sizes it 595 by 841
        /// points, roughly A4 portrait. Every caller then draws on _page.
        /// </summary>
        private void AddPage(PdfFixedDocument document)
        {
            _page = document.Pages.Add();
            _page.Width = 595;
            _page.Height = 841;
        }

        /// <summary>
        /// Writes "..continued" at the bottom right of the current page to mark that the report
        /// goes on to another page.
        /// </summary>
        private void ToBeContinued()
        {
            PdfFormattedParagraph p3 = new PdfFormattedParagraph();
            p3.HorizontalAlign = PdfStringHorizontalAlign.Left;
            p3.Blocks.Add(new PdfFormattedTextBlock("..continued", textFont));

            // This later assignment overrides Left, so the marker is right-aligned in a box from x
            // 10 to 585 at y 821 (841 - 20). That puts it on the same line as the footer's mobile
            // number, at the opposite end.
            p3.HorizontalAlign = PdfStringHorizontalAlign.Right;

            PdfFormattedContent c3 = new PdfFormattedContent();
            c3.Paragraphs.Add(p3);

            _page.Graphics.DrawFormattedContent(c3, 10, _page.Height - PAGE_PRINT_START, _page.Width - PAGE_PRINT_START, 10);
        }

        /// <summary>
        /// Prints "Page No.: n" from _pagecount, so it must run after the counter is incremented
        /// for the new page.
        /// </summary>
        private void PrintPageNumber()
        {
            PdfFormattedParagraph p3 = new PdfFormattedParagraph();
            p3.HorizontalAlign = PdfStringHorizontalAlign.Left;
            p3.Blocks.Add(new PdfFormattedTextBlock("Page No.: " + _pagecount.ToString(), textFont));

            p3.HorizontalAlign = PdfStringHorizontalAlign.Right;

            PdfFormattedContent c3 = new PdfFormattedContent();
            c3.Paragraphs.Add(p3);

            // Drawn right-aligned at y 806 (841 - 35), the same line as the footer's organisation
            // name, which sits at the left.
            _page.Graphics.DrawFormattedContent(c3, 10, _page.Height - 35, _page.Width - PAGE_PRINT_START, 10);
        }

        /// <summary>
        /// Draws the footer: a full-width rule 50 points above the bottom (y 791), the organisation
        /// name at (10, 806) and, when set, the mobile number at (10, 821). The y values use
        /// _page.Height while the drawing goes to page, so both should refer to the same page.
        /// </summary>
        private double PrintLetterheadFooter(PdfPage page, bool printerFriendlyPdf)
        {
            page.Graphics.DrawLine(blackPen, 0, page.Height - 50, page.Width, page.Height - 50);

            page.Graphics.DrawString(Setting.RegName, boldTextFont, textBrush, 10, _page.Height - 35);

            PdfFormattedParagraph p3 = new PdfFormattedParagraph();
            p3.HorizontalAlign = PdfStringHorizontalAlign.Left;

            PdfFormattedContent c3 = new PdfFormattedContent();
            c3.Paragraphs.Add(p3);

            if (!string.IsNullOrWhiteSpace(Setting.Mobile))
            {
                page.Graphics.DrawString("Mobile: " + Setting.Mobile, boldTextFont, textBrush, 10, _page.Height - PAGE_PRINT_START);
            }

            // Returns the fixed value 100, whatever was drawn.
            return 100;
        }

        /// <summary>
        /// Paints a filled rectangle, or only its top and bottom edges when drawline is true. pen1
        /// is never used to draw; its colour is just set to the brush colour.
        /// </summary>
        private void DrawRectangle(PdfPage page, PdfBrush brush, PdfPen pen1, double x, double y, double width, double height,
double rotation, bool drawline)
        {
            var pen2 = new PdfPen();

            // Writes into the caller's pen. The shared blackPen therefore keeps this brush colour
            // for every line drawn with it afterwards.
            pen1.Color = brush.Color;

            if (!drawline)
            {
                page.Graphics.DrawRectangle(brush, x, y, width, height, rotation);
            }
            else
            {
                // The edge lines use a fresh PdfPen with default settings, not pen1, and no
                // vertical sides are drawn.
                page.Graphics.DrawLine(pen2, x, y, x + width, y);
                page.Graphics.DrawLine(pen2, x, y + height, x + width, y + height);
            }
        }

        /// <summary>
        /// Draws the same letterhead band as the two-argument overload, with the same positions,
        /// sizes and return value of 100.
        /// </summary>
        private double PrintLetterHead(PdfPage page, bool logoRequired, bool printerFriendlyPdf)
        {
            // As in the other overload, passing blackPen here recolours it to the dark blue brush
            // colour.
            DrawRectangle(page, blueDarkBrush, blackPen, 0, 0, page.Width, 100, 0, printerFriendlyPdf);

            page.Graphics.DrawString(Setting.RegName, boldTextFont, textBrush, 50, GAP_BETWEEN_TWO_TABLES);

            PdfFormattedParagraph pid = new PdfFormattedParagraph();
            PdfFormattedParagraph ped = new PdfFormattedParagraph();
            PdfFormattedParagraph pi = new PdfFormattedParagraph();
            pid.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfFormattedTextBlock ftbid = new PdfFormattedTextBlock(Setting.Address, textFont);
            ftbid.TextColor = textBrush;
            pid.Blocks.Add(ftbid);

            PdfFormattedContent con = new PdfFormattedContent();
            con.Paragraphs.Add(pid);

            if (!string.IsNullOrWhiteSpace(Setting.Mobile))
            {
                PdfFormattedTextBlock ftbed =
                    new PdfFormattedTextBlock(string.Format("Mobile : {0}", Setting.Mobile), textFont);
                ftbed.TextColor = textBrush;
                ped.Blocks.Add(ftbed);
                con.Paragraphs.Add(ped);
            }

            if (!string.IsNullOrWhiteSpace(Setting.EmailId))
            {
                PdfFormattedTextBlock ftbi = new PdfFormattedTextBlock(string.Format("Email : {0}", Setting.EmailId), textFont);
                ftbi.TextColor = textBrush;
                pi.Blocks.Add(ftbi);
                con.Paragraphs.Add(pi);
            }

            page.Graphics.DrawFormattedContent(con, 50, 25, HIGHLIGHT_HEIGHT, 80);

            PdfStringAppearanceOptions appearanceHeading = new PdfStringAppearanceOptions();
            appearanceHeading.Brush = textBrush;
            appearanceHeading.Font = bigHeaderFont;

            PdfStringLayoutOptions layoutHeading = new PdfStringLayoutOptions();
            layoutHeading.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutHeading.VerticalAlign = PdfStringVerticalAlign.Bottom;

            layoutHeading.X = 400;
            layoutHeading.Y = GAP_BETWEEN_TWO_TABLES;
            layoutHeading.Height = 65;
            layoutHeading.Width = page.Width - 400;

            layoutHeading.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutHeading.VerticalAlign = PdfStringVerticalAlign.Middle;

            // The heading is drawn on _page, not on page, so it always goes to the current page.
            _page.Graphics.DrawString(_heading, appearanceHeading, layoutHeading);

            page.Graphics.DrawLine(blackPen, 0, 100, page.Width, 100);
            return 100;
        }
    }

}
