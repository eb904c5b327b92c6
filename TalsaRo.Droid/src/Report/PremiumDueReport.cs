/*
 * Builds a landscape PDF table of premium-due records with the Xfinium PDF library and saves it to
 * a file. Run creates the document and first page, stamps the page number and footer, then hands
 * the records to PrintPremiumDueReport. That method draws a two-row column header and one 12-point
 * row per record, adding tax and due amounts into fields as it goes. When a row leaves too little
 * room above the footer, the loop closes the page's graphics, adds a page and redraws footer, page
 * number and header before continuing. After the last record PlanDetailFooter prints the totals
 * band, and Run closes the last page and writes the document. Every helper draws on the _page
 * field, which is whichever page was added most recently.
 */
using System.IO;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.FormattedContent;

using System.Collections.Generic;

namespace TalsaRo.Droid.Report
{
    /// <summary>
    /// Holds layout constants, shared pens and brushes, and per-run state: the current page, page
    /// count, sort order and totals. _pagecount is only ever incremented, so a second Run on the
    /// same instance continues numbering from where the first stopped.
    /// </summary>
    public class PremiumDueReport
    {
        /// <summary>
        /// Heading text drawn in the band above the table on every page and in the letterhead; Run
        /// sets it before any drawing happens.
        /// </summary>
        private string _heading = string.Empty;

        //Brush for the main titles
        PdfBrush blueDarkBrush = new PdfBrush(new PdfRgbColor(0, 124, 195));

        // Brush for table rows
        PdfBrush blueMedBrush = new PdfBrush(new PdfRgbColor(117, 197, 240));

        // Brush for table head
        PdfBrush blueLightBrush = new PdfBrush(new PdfRgbColor(139, 205, 243));

        //Brush for the black text color
        PdfBrush blackBrush = new PdfBrush(PdfRgbColor.Black);

        // Brush for the heading
        PdfBrush headingBrush = new PdfBrush(new PdfRgbColor(140, 86, 2));

        //Brush for the white text color
        PdfBrush whiteBrush = new PdfBrush(PdfRgbColor.White);

        // Brush for the secondary text color
        PdfBrush textBrush = new PdfBrush(PdfRgbColor.Black);

        // Brush for the header text color
        PdfBrush headerBrush = new PdfBrush(PdfRgbColor.White);

        //Brush for the alternate row background
        PdfBrush AlternateBrush = new PdfBrush(PdfRgbColor.Red);

        // Position and size constants
        double marginLeft = 10;
        double marginTop = 18;
        double marginBottom = 18;
        double rowHeight = 12;
        /// <summary>
        /// Inner padding subtracted twice from each text box width, so text in a 50-point cell is
        /// laid out in 48 points.
        /// </summary>
        double cellMargin = 1;
        double TimeLineMargin = 40;
        int LEVEL_MULTIPLIER = 30;
        /// <summary>
        /// 8-point face for table rows, letterhead address lines, the page number and the
        /// continuation mark.
        /// </summary>
        PdfStandardFont textFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
        PdfStandardFont bigTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
        /// <summary>
        /// Bold 8-point face for column captions, the totals band, and the footer name and mobile
        /// lines.
        /// </summary>
        PdfStandardFont boldTextFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);
        PdfStandardFont TIMELINE_TEXT_FONT = new PdfStandardFont(PdfStandardFontFace.Helvetica, 6);
        PdfStandardFont smallHeaderFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);
        /// <summary>
        /// 14-point bold face for the heading in the light band above each page's table.
        /// </summary>
        PdfStandardFont headerFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 14);
        /// <summary>
        /// 24-point face for the heading in the letterhead.
        /// </summary>
        PdfStandardFont bigHeaderFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 24);
        PdfStandardFont largeHeaderFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 35);
        /// <summary>
        /// Passed as the outline pen to DrawRectangle, which overwrites its color with the fill
        /// brush color. Because the field is shared, lines drawn with blackPen afterwards take the
        /// color of the last rectangle's brush.
        /// </summary>
        PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 0.5);
        PdfPen lightGrayPen = new PdfPen(PdfRgbColor.LightGray, 0.5);
        PdfPen BLUE_PEN = new PdfPen(new PdfRgbColor(139, 205, 243), 0.5);
        PdfPen WHITE_PEN = new PdfPen(PdfRgbColor.White, 0.5);
        /// <summary>
        /// Base unit for layout: the table starts 20 points from the top, and footer items sit at
        /// multiples of it above the bottom edge. For example, 1.75 × 20 = 35 points up for the
        /// page number and Setting.RegName.
        /// </summary>
        private const double PAGE_PRINT_START = 20;
        /// <summary>
        /// In the letterhead this is passed as the width, not the height, of the address box, which
        /// is 150 points.
        /// </summary>
        private const double HIGHLIGHT_HEIGHT = 150;
        private bool _combination;

        // standard page variables
        private PdfPage _page;

        /// <summary>
        /// The letterhead uses this as a y coordinate, 15 points from the top, for Setting.RegName
        /// and the heading box.
        /// </summary>
        const double GAP_BETWEEN_TWO_TABLES = 15;
        /// <summary>
        /// Number printed by PrintPageNumber; callers increment it after AddPage and before
        /// printing, so the first page shows 1.
        /// </summary>
        private int _pagecount;
        /// <summary>
        /// Chooses the order of the first three columns and which column blanks repeated values.
        /// Any value other than the three tested leaves those columns out, so Comm Date starts at
        /// the left margin.
        /// </summary>
        private PremiumDueViewModel.SortOrder _sortOrder;
        /// <summary>
        /// Passed to DrawRectangle as its drawline flag. At its default of false, cells are filled
        /// with their brush; true would draw only top and bottom edges.
        /// </summary>
        private bool _printerFriendlyPdf;
        /// <summary>
        /// Running totals added per row in PrintPremiumDueReport, zeroed at its start and read by
        /// PlanDetailFooter. They span all pages, not just the current one.
        /// </summary>
        private decimal _totalDue;
        private decimal _lateFee;
        private decimal _lateFeeTax;
        private decimal _premiumTax;

        //Class Constructor
        public PremiumDueReport()
        {
        }

        /// <summary>
        /// Renders the whole report to filename, replacing any file already there. Records are
        /// drawn in the order given, and sortOrder only picks the column order and the blanked
        /// repeat column. The caller must therefore sort the list to match.
        /// </summary>
        public void Run(PremiumDueViewModel viewModel, string filename, string heading, PremiumDueViewModel.SortOrder sortOrder, List<PremiumDueRecord> records)
        {
            PdfFixedDocument document = new PdfFixedDocument();
            _sortOrder = sortOrder;
            _heading = heading;

            // AddPage sets _page, which every later drawing call uses, so it must come first;
            // _pagecount goes from 0 to 1 before the page number is printed.
            AddPage(document);
            _pagecount++;

            PrintPageNumber();
            // The footer goes on before the table so each page's footer is in place before rows
            // are drawn.
            double y = PrintLetterheadFooter(_page, _printerFriendlyPdf);
            y = PrintPremiumDueReport(viewModel, records);

            // Finishes the last page's content; earlier pages were closed in the loop before each
            // new page was added.
            _page.Graphics.CompressAndClose();

            // An existing file is removed before a new one is created under the same name.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }

            Stream fs = File.Open(filename, FileMode.Create);
            // Save writes every page added through AddPage, in the order they were added.
            document.Save(fs);
            fs.Flush();
            fs.Close();
        }


        /// <summary>
        /// Draws a letterhead across the top 100 points and returns 100, the y below its closing
        /// rule. It holds a dark blue band, Setting.RegName at (50, 15), and address, optional
        /// mobile and email lines in a box at (50, 25). The heading is drawn on _page rather than
        /// on page, so the two must be the same page.
        /// </summary>
        double PrintLetterHead(PdfPage page, bool printerFriendlyPdf)
        {
            // print blue title for document
            this.DrawRectangle(page, blueDarkBrush, blackPen, 0, 0, page.Width, PAGE_PRINT_START * 5, 0, printerFriendlyPdf);

            page.Graphics.DrawString(Setting.RegName, boldTextFont, textBrush, 50, GAP_BETWEEN_TWO_TABLES);

            var Normal = new PdfFormattedParagraph();
            Normal.HorizontalAlign = PdfStringHorizontalAlign.Left;

            var dateparagraph = new PdfFormattedParagraph();
            var storeparagraph = new PdfFormattedParagraph();

            // The address is always the first paragraph of the box; mobile and email follow only
            // when they are non-blank.
            var DatePara = new PdfFormattedTextBlock(Setting.Address, textFont);
            DatePara.TextColor = textBrush;
            Normal.Blocks.Add(DatePara);

            var paragraphs = new PdfFormattedContent();
            paragraphs.Paragraphs.Add(Normal);
            // Mobile and email each get their own paragraph, so the box holds one to three
            // paragraphs.
            if (!string.IsNullOrWhiteSpace(Setting.Mobile))
            {
                var StorePara = new PdfFormattedTextBlock(string.Format("Mobile : {0}", Setting.Mobile), textFont);
                StorePara.TextColor = textBrush;
                dateparagraph.Blocks.Add(StorePara);
                paragraphs.Paragraphs.Add(dateparagraph);
            }
            if (!string.IsNullOrWhiteSpace(Setting.EmailId))
            {
                var StorePara = new PdfFormattedTextBlock(string.Format("Email : {0}", Setting.EmailId), textFont);
                StorePara.TextColor = textBrush;
                storeparagraph.Blocks.Add(StorePara);

                paragraphs.Paragraphs.Add(storeparagraph);
            }
            // Box origin is (2.5 × 20, 1.25 × 20) = (50, 25), and its size is 150 × 80.
            page.Graphics.DrawFormattedContent(paragraphs, PAGE_PRINT_START * 2.5, PAGE_PRINT_START * 1.25, HIGHLIGHT_HEIGHT, PAGE_PRINT_START * 4);

            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();
            options.Brush = textBrush;
            options.Font = bigHeaderFont;

            PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
            layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutOptions.VerticalAlign = PdfStringVerticalAlign.Bottom;

            // The heading box starts at x 400 and runs to the page edge: 841 − 400 = 441 points
            // wide on these pages. The alignments set just below override the earlier ones,
            // leaving it left aligned and vertically centered in the 65-point height.
            layoutOptions.X = 400;
            layoutOptions.Y = GAP_BETWEEN_TWO_TABLES;
            layoutOptions.Height = (PAGE_PRINT_START * 3.25);
            layoutOptions.Width = page.Width - layoutOptions.X;
            layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            _page.Graphics.DrawString(_heading, options, layoutOptions);
            // Closing rule at y 100, the same value the method returns.
            page.Graphics.DrawLine(blackPen, 0, PAGE_PRINT_START * 5, page.Width, PAGE_PRINT_START * 5);
            return (PAGE_PRINT_START * 5);
        }

        /// <summary>
        /// Draws the table for list on _page and any pages it adds, starting at y 20, and returns a
        /// y below the totals. The column header is drawn before the first record and again after
        /// every page break, because printHeader is set back to true there. With an empty list no
        /// header or rows appear; only the totals band is drawn at y 20, with zero totals.
        /// </summary>
        double PrintPremiumDueReport(PremiumDueViewModel viewModel, List<PremiumDueRecord> list)
        {
            double x, y = PAGE_PRINT_START;

            x = marginLeft;
            // Right end of the row separators, set while the header is drawn. When all three
            // leading columns are present it is Mobile's x 782 plus 60, which gives 842.
            double rightMost = 0;
            // Formatted due date and name of the last value printed in that column; a row whose
            // value equals it leaves the cell blank. They are not reset at a page break, so a new
            // page can start with a blank first cell.
            string previousDate = "", previousName = "";
            // Zeroed here so each call sums only its own list.
            _totalDue = 0;
            _lateFee = 0;
            _lateFeeTax = 0;
            _premiumTax = 0;

            // One appearance and one layout object are reused for every cell, so each cell sets
            // the X, Width and alignment it needs before drawing.
            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
            layoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            bool printHeader = true;
            var serial = 0;
            string stringValue = string.Empty;
            foreach (PremiumDueRecord record in list)
            {
                serial++;
                options.Font = boldTextFont;
                layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;

                if (printHeader)
                {
                    printHeader = false;
                    // Starting from y 20: a 1-point rule at 20, then a band from 21 to 41 with the
                    // heading drawn at 24. The column header runs from 44 to 74, so the first data
                    // row sits at 74. The band is 841 − 20 = 821 wide, from x 10 to 831.
                    _page.Graphics.DrawRectangle(blueDarkBrush, x, y, _page.Width - PAGE_PRINT_START, 1);
                    y = y + 1;
                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, _page.Width - PAGE_PRINT_START, PAGE_PRINT_START, 0, _printerFriendlyPdf);
                    y = y + 3;
                    _page.Graphics.DrawString(_heading, headerFont, blackBrush, 10, y);

                    y += PAGE_PRINT_START;

                    options.Font = boldTextFont;
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                    layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                    layoutOptions.Y = y + 3;
                    layoutOptions.Height = 30;
                    // Each caption cell is a filled rectangle with centered bold text, and x then
                    // moves by the cell width plus 2, leaving a 2-point gap. Each branch places
                    // the same Due Date (50), Policy No (50) and Name (90) cells, so x ends 196
                    // points further right whichever one runs.
                    if (_sortOrder == (PremiumDueViewModel.SortOrder.DueDate))
                    {
                        this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        _page.Graphics.DrawString("Due Date", options, layoutOptions);
                        x = x + 52;

                        this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        _page.Graphics.DrawString("Policy No", options, layoutOptions);
                        x = x + 52;

                        this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 90, 30, 0, _printerFriendlyPdf);
                        layoutOptions.X = x;
                        layoutOptions.Width = 90 - (cellMargin * 2);
                        _page.Graphics.DrawString("Name of Policy Holder", options, layoutOptions);
                        x = x + 92;
                    }
                    else if (_sortOrder == (PremiumDueViewModel.SortOrder.Name))
                    {
                        this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 90, 30, 0, _printerFriendlyPdf);
                        layoutOptions.X = x;
                        layoutOptions.Width = 90 - (cellMargin * 2);
                        _page.Graphics.DrawString("Name of Policy Holder", options, layoutOptions);
                        x = x + 92;

                        this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        _page.Graphics.DrawString("Policy No", options, layoutOptions);
                        x = x + 52;

                        this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        _page.Graphics.DrawString("Due Date", options, layoutOptions);
                        x = x + 52;
                    }
                    else if (_sortOrder == (PremiumDueViewModel.SortOrder.PolicyNo))
                    {
                        this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        _page.Graphics.DrawString("Policy No", options, layoutOptions);
                        x = x + 52;

                        this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        _page.Graphics.DrawString("Due Date", options, layoutOptions);
                        x = x + 52;

                        this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 90, 30, 0, _printerFriendlyPdf);
                        layoutOptions.X = x;
                        layoutOptions.Width = 90 - (cellMargin * 2);
                        _page.Graphics.DrawString("Name of Policy Holder", options, layoutOptions);
                        x = x + 92;
                    }
                    // Captions from here on are the same for every order; after a matched branch
                    // they start at x 206.
                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Comm Date", options, layoutOptions);
                    x = x + 52;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 40, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 40 - (cellMargin * 2);
                    _page.Graphics.DrawString("P/T/PPT", options, layoutOptions);
                    x = x + 42;   

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 25, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 25 - (cellMargin * 2);
                    _page.Graphics.DrawString("Md", options, layoutOptions);
                    x = x + 27;

                    // The Sum Assured and Premium boxes are 60 wide while x moves by 52, so each
                    // next box is painted over the last 8 points of the one before. The text width
                    // stays 48.
                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 60, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Sum Assured", options, layoutOptions);
                    x = x + 52;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 60, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Premium", options, layoutOptions);
                    x = x + 52;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("FUP Date", options, layoutOptions);
                    x = x + 52;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 25, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 25 - (cellMargin * 2);
                    _page.Graphics.DrawString("Prem Pend", options, layoutOptions);
                    x = x + 27;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 40, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 40 - (cellMargin * 2);
                    _page.Graphics.DrawString("Late Fee", options, layoutOptions);
                    x = x + 42;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Late Fee Upto", options, layoutOptions);
                    x = x + 52;

                    // GST spans two sub-columns: a 72 × 14 caption box on top, then Prem. and Late
                    // Fee boxes of 35 × 14 placed 16 points lower. y drops by 16 for them and
                    // comes back afterwards, so the header row stays 30 tall.
                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 72, 14, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 72 - (cellMargin * 2);
                    _page.Graphics.DrawString("GST", options, layoutOptions);

                    y = y + 16;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 35, 14, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Y = y;
                    layoutOptions.Width = 35 - (cellMargin * 2);
                    _page.Graphics.DrawString("Prem.", options, layoutOptions);
                    x = x + 37;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 35, 14, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 35 - (cellMargin * 2);
                    _page.Graphics.DrawString("Late Fee", options, layoutOptions);
                    y = y - 16;
                    x = x + 37;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    // Restores the text top to 3 points below the header row after the GST
                    // sub-captions moved it down.
                    layoutOptions.Y = y + 3;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Due Amount", options, layoutOptions);
                    x = x + 52;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Br-Agency", options, layoutOptions);
                    x = x + 52;

                    this.DrawRectangle(_page, blueLightBrush, blackPen, x, y, 50, 30, 0, _printerFriendlyPdf);
                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Mobile", options, layoutOptions);
                    // y moves past the 30-point header row; rightMost keeps Mobile's x plus 60 so
                    // the row separators reach through that column.
                    y = y + 30;
                    rightMost = x + 60;
                }

                // Row text is 8-point, top aligned in a 10-point box 3 points below the row top. x
                // returns to the left margin for each row and repeats the header's x steps so
                // values land under their captions.
                layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                options.Font = textFont;
                x = marginLeft;
                layoutOptions.Y = y + 3;
                layoutOptions.Height = 10;

                {
                    if (_sortOrder == (PremiumDueViewModel.SortOrder.DueDate))
                    {
                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        // Comparing the dd/MM/yyyy strings means two due dates that differ only in
                        // time of day count as the same date and the second is blanked.
                        if (previousDate == record.DueDate.ToString("dd/MM/yyyy"))
                        {
                            _page.Graphics.DrawString("", options, layoutOptions);
                        }
                        else
                        {
                            // previousDate changes only when a date is actually printed, so a run
                            // of equal dates shows the date on its first row only.
                            _page.Graphics.DrawString(record.DueDate.ToString("dd/MM/yyyy"), options, layoutOptions);
                            previousDate = record.DueDate.ToString("dd/MM/yyyy");
                        }
                        x = x + 52;

                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        _page.Graphics.DrawString(record.MiniPolicy.PolicyNo, options, layoutOptions);
                        x = x + 52;

                        layoutOptions.X = x;
                        layoutOptions.Width = 90 - (cellMargin * 2);
                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        _page.Graphics.DrawString(record.MiniPolicy.Name, options, layoutOptions);
                        x = x + 92;
                    }
                    else if (_sortOrder == (PremiumDueViewModel.SortOrder.Name))
                    {
                        layoutOptions.X = x;
                        layoutOptions.Width = 90 - (cellMargin * 2);
                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        // Repeated names are blanked the same way as dates in the due-date order,
                        // using an exact, case-sensitive string comparison.
                        if (previousName == record.MiniPolicy.Name)
                        {
                            _page.Graphics.DrawString("", options, layoutOptions);
                        }
                        else
                        {
                            _page.Graphics.DrawString(record.MiniPolicy.Name, options, layoutOptions);
                            previousName = record.MiniPolicy.Name;
                        }
                        x = x + 92;

                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        _page.Graphics.DrawString(record.MiniPolicy.PolicyNo, options, layoutOptions);
                        x = x + 52;

                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        _page.Graphics.DrawString(record.DueDate.ToString("dd/MM/yyyy"), options, layoutOptions);
                        x = x + 52;
                    }
                    else if (_sortOrder == (PremiumDueViewModel.SortOrder.PolicyNo))
                    {
                        // No value is blanked in this order; every row shows its policy number,
                        // due date and name.
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        _page.Graphics.DrawString(record.MiniPolicy.PolicyNo, options, layoutOptions);
                        x = x + 52;

                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                        layoutOptions.X = x;
                        layoutOptions.Width = 50 - (cellMargin * 2);
                        _page.Graphics.DrawString(record.DueDate.ToString("dd/MM/yyyy"), options, layoutOptions);
                        x = x + 52;

                        layoutOptions.X = x;
                        layoutOptions.Width = 90 - (cellMargin * 2);
                        layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                        _page.Graphics.DrawString(record.MiniPolicy.Name, options, layoutOptions);
                        x = x + 92;
                    }

                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    // Comm Date is left aligned, while the other dates in the row are right
                    // aligned.
                    _page.Graphics.DrawString(record.MiniPolicy.Doc.ToString("dd/MM/yyyy"), options, layoutOptions);
                    x = x + 52;

                    layoutOptions.X = x;
                    layoutOptions.Width = 40 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    // Three fields joined by slashes in a 38-point box; for example, values 5, 20
                    // and 15 print as 5/20/15.
                    _page.Graphics.DrawString(string.Format("{0}/{1}/{2}", record.MiniPolicy.PlanNo, record.MiniPolicy.Term, record.MiniPolicy.Ppt), options, layoutOptions);
                    x = x + 42;

                    layoutOptions.X = x;
                    layoutOptions.Width = 25 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(record.MiniPolicy.Mode.ToString(), options, layoutOptions);
                    x = x + 27;

                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    // Sum assured and premium are shown per row but are not added to any total.
                    stringValue = Helper.CurrencyFormat(record.MiniPolicy.Sa, false, false);
                    _page.Graphics.DrawString(stringValue, options, layoutOptions);
                    x = x + 52;

                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    stringValue = Helper.CurrencyFormat(record.MiniPolicy.Premium, false, false);
                    _page.Graphics.DrawString(stringValue, options, layoutOptions);
                    x = x + 52;

                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    _page.Graphics.DrawString(record.MiniPolicy.Fup.ToString("dd/MM/yyyy"), options, layoutOptions);
                    x = x + 52;

                    layoutOptions.X = x;
                    layoutOptions.Width = 25 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    // Installment count, right aligned in the narrow 23-point text box under Prem
                    // Pend.
                    _page.Graphics.DrawString(record.InstallmentPending.ToString(), options, layoutOptions);
                    x = x + 27;

                    layoutOptions.X = x;
                    layoutOptions.Width = 40 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    stringValue = Helper.CurrencyFormat(record.LateFee, false, false);
                    _page.Graphics.DrawString(stringValue, options, layoutOptions);
                    // Added into _lateFee after being drawn, so the total matches the values
                    // shown.
                    _lateFee = _lateFee + record.LateFee;
                    x = x + 42;

                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    // The valid-until date is shown only for a positive late fee; a zero or
                    // negative fee leaves the cell empty.
                    if (record.LateFee > 0)
                    {
                        _page.Graphics.DrawString(record.LateFeeValidUpto.ToString("dd/MM/yyyy"), options, layoutOptions);
                    }
                    else
                    {
                        _page.Graphics.DrawString(string.Empty, options, layoutOptions);
                    }
                    x = x + 52;

                    layoutOptions.X = x;
                    layoutOptions.Width = 35 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    stringValue = Helper.CurrencyFormat(record.ServiceTax, false, false);
                    _page.Graphics.DrawString(stringValue, options, layoutOptions);
                    // ServiceTax is shown under GST Prem. and summed into _premiumTax, which the
                    // totals band prints under the same column.
                    _premiumTax = _premiumTax + record.ServiceTax;
                    x = x + 37;

                    layoutOptions.X = x;
                    layoutOptions.Width = 35 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    stringValue = Helper.CurrencyFormat(record.LateFeeServiceTax, false, false);
                    _page.Graphics.DrawString(stringValue, options, layoutOptions);
                    // Late-fee GST total, printed by PlanDetailFooter under GST Late Fee.
                    _lateFeeTax = _lateFeeTax + record.LateFeeServiceTax;
                    x = x + 37;

                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    stringValue = Helper.CurrencyFormat(record.TotalDue, false, false);
                    _page.Graphics.DrawString(stringValue, options, layoutOptions);
                    // Due amount total, printed by PlanDetailFooter under Due Amount.
                    _totalDue = _totalDue + record.TotalDue;
                    x = x + 52;

                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    // Agency may be null; an empty string is drawn in that case.
                    _page.Graphics.DrawString(record.MiniPolicy.Agency ?? "", options, layoutOptions);
                    x = x + 52;

                    layoutOptions.X = x;
                    layoutOptions.Width = 50 - (cellMargin * 2);
                    layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    // The Mobile column is drawn with an empty string, so it stays blank under its
                    // caption.
                    _page.Graphics.DrawString("", options, layoutOptions);
                }
                // Separator 10 points below the row top, from the left margin to rightMost; rows
                // are 12 points apart.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, y + 10, rightMost, y + 10);
                y = y + 12;

                // Page-break test after each row: on the 595-point page it fires once y reaches
                // 525, leaving 70 points for the totals band and footer. Starting at 74, y reaches
                // 530 after 38 rows (74 + 38 × 12), so each page holds 38 rows.
                if (y + (PAGE_PRINT_START * 3.5) >= _page.Height)
                {
                    // Order matters here. The continuation mark and CompressAndClose act on the
                    // old page before AddPage replaces _page. Footer and page number then go on
                    // the new page, and _pagecount is raised before it is printed.
                    ToBeContinued();
                    printHeader = true;

                    _page.Graphics.CompressAndClose();

                    AddPage(_page.Document);
                    PrintLetterheadFooter(_page, _printerFriendlyPdf);
                    _pagecount++;
                    PrintPageNumber();
                    // y returns to 20 and the header is redrawn with the next record. If this was
                    // the last record, the totals band is drawn at y 20 of the new page with no
                    // header above it.
                    y = PAGE_PRINT_START;
                    x = marginLeft;
                }
            }

            // Totals are drawn right after the last row, with no page-break check of their own;
            // the 70 points kept by the test above leave room for the 10-point band.
            y = PlanDetailFooter(viewModel, y);

            // PlanDetailFooter returns its start y minus 10, so adding 12 leaves y 2 points below
            // where the band began.
            y = y + 12;
            return y;
        }

        /// <summary>
        /// Draws a 10-point light band across the table width at currentY, the word Total at the
        /// left, and three running totals right aligned. The totals sit under the GST Prem., GST
        /// Late Fee and Due Amount columns. Returns currentY − 10.
        /// </summary>
        private double PlanDetailFooter(PremiumDueViewModel viewModel, double currentY)
        {
            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();
            options.Brush = blackBrush;

            PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
            layoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            {
                options.Font = boldTextFont;
                layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                layoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;

                double x = marginLeft;
                // Same width as the header band, 821 points from x 10, so the totals band lines up
                // with the table edges.
                this.DrawRectangle(_page, blueLightBrush, blackPen, x, currentY, _page.Width - PAGE_PRINT_START, 10, 0, _printerFriendlyPdf);

                layoutOptions.X = x;
                layoutOptions.Width = 40;
                layoutOptions.Y = currentY + 2;
                _page.Graphics.DrawString("Total", options, layoutOptions);

                string stringValue = string.Empty;
                // Local copy with the same value as the field, used for the text box widths below.
                double cellMargin = 1;

                // These steps repeat the header's column advances from Due Date through Late Fee
                // Upto: 10 + 594 = 604, the x of GST Prem. The totals line up with their columns
                // only when the three leading columns are present.
                x = x + 52;
                x = x + 52;
                x = x + 92;
                x = x + 52;
                x = x + 42;
                x = x + 27;
                x = x + 52;
                x = x + 52;
                x = x + 52;
                x = x + 27;
                x = x + 42;
                x = x + 52;

                layoutOptions.X = x;
                layoutOptions.Width = 35 - (cellMargin * 2);
                layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                stringValue = Helper.CurrencyFormat(_premiumTax, false, false);
                _page.Graphics.DrawString(stringValue, options, layoutOptions);
                x = x + 37;

                layoutOptions.X = x;
                layoutOptions.Width = 35 - (cellMargin * 2);
                layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                stringValue = Helper.CurrencyFormat(_lateFeeTax, false, false);
                _page.Graphics.DrawString(stringValue, options, layoutOptions);
                x = x + 37;

                layoutOptions.X = x;
                layoutOptions.Width = 50 - (cellMargin * 2);
                layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                stringValue = Helper.CurrencyFormat(_totalDue, false, false);
                _page.Graphics.DrawString(stringValue, options, layoutOptions);

                // The band's height is subtracted rather than added; the caller adds 12 to move
                // below it.
                currentY = currentY - 10;
            }

            return currentY;
        }

        //create new A4 landscape page for document
        private void AddPage(PdfFixedDocument document)
        {
            // Replaces _page with a new page of the given document and sizes it 841 × 595. Both
            // callers close the previous page's graphics before calling this.
            _page = document.Pages.Add();
            _page.Width = 841;
            _page.Height = 595;
        }

        /// <summary>
        /// Writes ..continued on the page being left, in a 10-point-tall box at y = height − 20
        /// (575 here) spanning x 10 to 831.
        /// </summary>
        private void ToBeContinued()
        {
            var ToBeContinued = new PdfFormattedParagraph();
            ToBeContinued.HorizontalAlign = PdfStringHorizontalAlign.Left;
            ToBeContinued.Blocks.Add(new PdfFormattedTextBlock("..continued", textFont));
            // The second alignment assignment wins, so the mark is right aligned.
            ToBeContinued.HorizontalAlign = PdfStringHorizontalAlign.Right;
            var paragraphs = new PdfFormattedContent();
            paragraphs.Paragraphs.Add(ToBeContinued);
            _page.Graphics.DrawFormattedContent(paragraphs, PAGE_PRINT_START / 2, _page.Height - PAGE_PRINT_START, _page.Width - PAGE_PRINT_START, PAGE_PRINT_START / 2);
        }

        /// <summary>
        /// Draws Page No.: n right aligned at y = height − 35 (560). PrintLetterheadFooter puts
        /// Setting.RegName on that same line at the left.
        /// </summary>
        private void PrintPageNumber()
        {
            var DateIssue = new PdfFormattedParagraph();
            DateIssue.HorizontalAlign = PdfStringHorizontalAlign.Left;
            DateIssue.Blocks.Add(new PdfFormattedTextBlock("Page No.: " + _pagecount.ToString(), textFont));
            DateIssue.HorizontalAlign = PdfStringHorizontalAlign.Right;
            var paragraphs = new PdfFormattedContent();
            paragraphs.Paragraphs.Add(DateIssue);
            _page.Graphics.DrawFormattedContent(paragraphs, PAGE_PRINT_START / 2, _page.Height - (PAGE_PRINT_START * 1.75), _page.Width - PAGE_PRINT_START, PAGE_PRINT_START / 2);
        }
        /// <summary>
        /// Draws the page footer: a full-width rule 50 points above the bottom (545),
        /// Setting.RegName at x 10 and y 560, and a mobile line at y 575 when Setting.Mobile is
        /// non-blank. The text positions use _page's height while the rule uses page's, so page
        /// must be _page. Returns 100 whatever was drawn.
        /// </summary>
        double PrintLetterheadFooter(PdfPage page, bool printerFriendlyPdf)
        {
            // The rule uses blackPen, so on later pages it takes whatever color DrawRectangle last
            // gave that pen.
            page.Graphics.DrawLine(blackPen, 0, page.Height - (PAGE_PRINT_START * 2.5), page.Width, page.Height - (PAGE_PRINT_START * 2.5));
            page.Graphics.DrawString(Setting.RegName, boldTextFont, textBrush, PAGE_PRINT_START / 2, _page.Height - (PAGE_PRINT_START * 1.75));

            var Normal = new PdfFormattedParagraph();
            Normal.HorizontalAlign = PdfStringHorizontalAlign.Left;

            var paragraphs = new PdfFormattedContent();
            paragraphs.Paragraphs.Add(Normal);
            if (!string.IsNullOrWhiteSpace(Setting.Mobile))
            {
                page.Graphics.DrawString("Mobile: " + Setting.Mobile, boldTextFont, textBrush, PAGE_PRINT_START / 2, _page.Height - PAGE_PRINT_START);
            }

            return PAGE_PRINT_START * 5;
        }

        /// <summary>
        /// Fills the bottom 40 points with the light band and writes a two-item illustration notice
        /// into a box 35 points tall. The box starts 35 points above the bottom edge, and the \n
        /// puts the second item on its own line.
        /// </summary>
        private void WarningFooter(PremiumDueViewModel viewModel)
        {
            this.DrawRectangle(_page, blueLightBrush, blackPen, 0, _page.Height - (PAGE_PRINT_START * 2), _page.Width, PAGE_PRINT_START * 2, 0, _printerFriendlyPdf);

            string paragraphForward = "* The above benefit illustration is for illustration purpose only and subject to payment of stipulated premiums on the due dates. The main objective of the illustration is that the client is able to appreciate the features of the product and the flow of benefits in different circumstances with some level of quantification.";
            paragraphForward += "\n* Liable to Change as per government policy.";

            var paragraphforward = new PdfFormattedParagraph();
            paragraphforward.HorizontalAlign = PdfStringHorizontalAlign.Left;
            paragraphforward.Blocks.Add(new PdfFormattedTextBlock(paragraphForward, textFont));

            var paragraphs = new PdfFormattedContent();
            paragraphs.Paragraphs.Add(paragraphforward);

            _page.Graphics.DrawFormattedContent(paragraphs, PAGE_PRINT_START / 2, _page.Height - (PAGE_PRINT_START * 1.75), _page.Width - PAGE_PRINT_START, PAGE_PRINT_START * 1.75);
        }


        /// <summary>
        /// Same bottom band as WarningFooter but outlined with WHITE_PEN, holding a single-sentence
        /// bonus-rate disclaimer in the same 35-point box.
        /// </summary>
        private void Disclaimer(PremiumDueViewModel viewModel)
        {
            this.DrawRectangle(_page, blueLightBrush, WHITE_PEN, 0, _page.Height - (PAGE_PRINT_START * 2), _page.Width, PAGE_PRINT_START * 2, 0, _printerFriendlyPdf);

            string paragraphForwardDisclaimer = "* Benefit amount given under the illustration are based on current bonus rates of LIC of India.Actual amount payable will depend on bonus rates declared by LIC of India every year.";

            var paragraphforwardDisclaimer = new PdfFormattedParagraph();
            paragraphforwardDisclaimer.HorizontalAlign = PdfStringHorizontalAlign.Left;
            paragraphforwardDisclaimer.Blocks.Add(new PdfFormattedTextBlock(paragraphForwardDisclaimer, textFont));

            var paragraphsDisclaimer = new PdfFormattedContent();
            paragraphsDisclaimer.Paragraphs.Add(paragraphforwardDisclaimer);

            _page.Graphics.DrawFormattedContent(paragraphsDisclaimer, PAGE_PRINT_START / 2, _page.Height - (PAGE_PRINT_START * 1.75), _page.Width - PAGE_PRINT_START, PAGE_PRINT_START * 1.75);

        }

        /// <summary>
        /// When drawline is false, fills the rectangle with brush and returns. When true, draws
        /// only the top and bottom edges with a default pen and no fill, and rotation is not
        /// applied. In both cases pen1's color is first set to the brush color, which changes the
        /// shared pen field the caller passed.
        /// </summary>
        private void DrawRectangle(PdfPage page, PdfBrush brush, PdfPen pen1, double x, double y, double width, double height, double rotation, bool drawline)
        {
            PdfPen pen2 = new PdfPen();
            pen1.Color = brush.Color;

            if (!drawline)
            {
                page.Graphics.DrawRectangle(brush, x, y, width, height, rotation);
                return;
            }

            // Only the horizontal edges are drawn; the left and right sides are not.
            page.Graphics.DrawLine(pen2, x, y, x + width, y);
            page.Graphics.DrawLine(pen2, x, y + height, x + width, y + height);
        }

        //letterheadheader
        double PrintLetterHead(PdfPage page, bool logoRequired, bool printerFriendlyPdf)
        {
            // print blue title for document
            this.DrawRectangle(page, blueDarkBrush, blackPen, 0, 0, page.Width, PAGE_PRINT_START * 5, 0, printerFriendlyPdf);

            // Draws the same letterhead as the two-argument PrintLetterHead; the logoRequired flag
            // does not change what is drawn. It also returns 100, and its heading also goes to
            // _page.
            page.Graphics.DrawString(Setting.RegName, boldTextFont, textBrush, 50, GAP_BETWEEN_TWO_TABLES);

            var Normal = new PdfFormattedParagraph();
            Normal.HorizontalAlign = PdfStringHorizontalAlign.Left;

            var dateparagraph = new PdfFormattedParagraph();
            var storeparagraph = new PdfFormattedParagraph();

            var DatePara = new PdfFormattedTextBlock(Setting.Address, textFont);
            DatePara.TextColor = textBrush;
            Normal.Blocks.Add(DatePara);

            var paragraphs = new PdfFormattedContent();
            paragraphs.Paragraphs.Add(Normal);
            if (!string.IsNullOrWhiteSpace(Setting.Mobile))
            {
                var StorePara = new PdfFormattedTextBlock(string.Format("Mobile : {0}", Setting.Mobile), textFont);
                StorePara.TextColor = textBrush;
                dateparagraph.Blocks.Add(StorePara);
                paragraphs.Paragraphs.Add(dateparagraph);
            }
            if (!string.IsNullOrWhiteSpace(Setting.EmailId))
            {
                var StorePara = new PdfFormattedTextBlock(string.Format("Email : {0}", Setting.EmailId), textFont);
                StorePara.TextColor = textBrush;
                storeparagraph.Blocks.Add(StorePara);

                paragraphs.Paragraphs.Add(storeparagraph);
            }
            page.Graphics.DrawFormattedContent(paragraphs, PAGE_PRINT_START * 2.5, PAGE_PRINT_START * 1.25, HIGHLIGHT_HEIGHT, PAGE_PRINT_START * 4);

            PdfStringAppearanceOptions options = new PdfStringAppearanceOptions();
            options.Brush = textBrush;
            options.Font = bigHeaderFont;

            PdfStringLayoutOptions layoutOptions = new PdfStringLayoutOptions();
            layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutOptions.VerticalAlign = PdfStringVerticalAlign.Bottom;

            layoutOptions.X = 400;
            layoutOptions.Y = GAP_BETWEEN_TWO_TABLES;
            layoutOptions.Height = (PAGE_PRINT_START * 3.25);
            layoutOptions.Width = page.Width - layoutOptions.X;
            layoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            _page.Graphics.DrawString(_heading, options, layoutOptions);
            page.Graphics.DrawLine(blackPen, 0, PAGE_PRINT_START * 5, page.Width, PAGE_PRINT_START * 5);
            return (PAGE_PRINT_START * 5);
        }
    }
}
