/*
 * Draws three table panels of a quotation report onto the current PDF page: a summary of cover,
 * premium, tax, maturity and optional yield figures, a maturity breakup list placed at a given x,
 * and a special medical report table. Each method first checks whether an estimated panel height
 * still fits below the incoming y. If it does not, it finishes the page with the warning footer,
 * starts a new one with letterhead and subheading, and continues at y 172. Each then draws a
 * header band and body rows while advancing a y cursor, and returns the y below its last row so
 * the caller can place the next block. They share the class's _page, fonts, brushes, pens, margins
 * and the GAP_BETWEEN_TWO_TABLES and HIGHLIGHT_HEIGHT constants.
 */
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;
using System;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.FormattedContent;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        /// <summary>
        /// Draws a two-column table starting at y and returns the y just below its final separator.
        /// The label column is 175 wide and the amount column is 73 wide, with a 2-point gutter
        /// between them. The rows are fixed: two normal cover amounts, two accidental cover
        /// amounts, total premium, G.S.T., tax saved and maturity, plus two yield rows when
        /// QuotationSetting.Yield is set.
        /// </summary>
        private double Summary(QuotationReportViewModel viewModel, double y, out double startingPoint)
        {
            double currentPoint = y;
            double currentLeft = marginLeft;
            // A fixed estimate of the panel's height, used only for the fit test below. For
            // example, with y = 600 on a page 842 high, 600 + 250 = 850 exceeds 842, so the panel
            // moves to a new page; at y = 590 the sum is 840 and it stays.
            double panelHeight = 250;
            double x_maxSummary = 0;
            // WarningFooter has to run before CompressAndClose, because once the page graphics are
            // closed nothing more can be drawn on that page. The calls after AddPage draw through
            // _page, so they depend on it now naming the added page.
            if (currentPoint + panelHeight > _page.Height)
            {
                WarningFooter(viewModel);
                _page.Graphics.CompressAndClose();
                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                // 172 is where content resumes on a fresh page below the letterhead and
                // subheading; the other two methods use the same value.
                currentPoint = 172;
                currentLeft = marginLeft;
            }
            // Gives the caller the y where this panel actually begins, on whichever page it
            // landed. The value is taken after any page break but before the 15-point lead-in
            // added next.
            startingPoint = currentPoint;
            currentPoint += 15;

            // A single appearance object and a single layout object serve every cell. Each cell
            // resets X, Width and alignment, because the cell drawn before it leaves them pointing
            // at the amount column with right alignment.
            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();
            appearance.Brush = blackBrush;
            PdfStringLayoutOptions layoutTableheader = new PdfStringLayoutOptions();
            layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Middle;
            bool printTableTitle = true;
            string text = string.Empty;
            appearance.Font = boldTextFont;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Center;

            if (printTableTitle)
            {
                // table title
                appearance.Font = boldTextFont;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Center;
                layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Top;

                // A 1-point dark rule spans the page width less 20. The cursor then moves down 1
                // so the title band starts directly beneath the rule.
                _page.Graphics.DrawRectangle(blueDarkBrush, marginLeft, currentPoint, _page.Width - 20, 1, 0);
                currentPoint = currentPoint + 1;

                // table header
                DrawRectangle(_page, blueLightBrush, blackPen, currentLeft, currentPoint, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                // The title sits 3 below the band's top, and the cursor then moves 20 more, so the
                // column header row starts 3 below the 20-high band. For example, with the band at
                // 200, the title is drawn at 203 and the column header row at 223.
                currentPoint = currentPoint + 3;
                _page.Graphics.DrawString("Summary", headerFont, blackBrush, marginLeft, currentPoint);
                currentPoint = currentPoint + 20;

                DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentLeft, currentPoint, 175, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                layoutTableheader.X = currentLeft;
                layoutTableheader.Y = currentPoint + 3;
                // Each text box is narrower than its cell by cellMargin on both sides; with a
                // cellMargin of 2, for example, the Description text gets 171 of the 175.
                layoutTableheader.Width = 175 - cellMargin * 2;
                layoutTableheader.Height = 20;
                _page.Graphics.DrawString("Description", appearance, layoutTableheader);
                // 177 is the 175-wide cell plus a 2-point gutter, so the Amount column starts at
                // marginLeft + 177.
                currentLeft = currentLeft + 177;

                DrawRectangle(_page, blueLightBrush, blackPen, currentLeft, currentPoint, 73, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                layoutTableheader.X = currentLeft;
                layoutTableheader.Width = 73 - cellMargin * 2;
                _page.Graphics.DrawString("Amount", appearance, layoutTableheader);
                // Body rows start directly below the 20-high column header.
                currentPoint = currentPoint + 20;

                // The right edge of the Amount
                // column (marginLeft + 177 + 73). Every row separator below runs from marginLeft
                // to this x.
                x_maxSummary = currentLeft + 73;
            }

            // Body cells are top-aligned. The horizontal alignment is switched per cell, left for
            // labels and right for amounts.
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Top;

            appearance.Font = boldTextFont;
            currentLeft = marginLeft;
            // Min Risk Cover
            layoutTableheader.X = currentLeft;
            // Every body row repeats one pattern. The text goes 3 below the row top, with the
            // label left-aligned in the first column and the amount right-aligned in the second. A
            // light-gray separator is drawn at row top + GAP_BETWEEN_TWO_TABLES out to
            // x_maxSummary, and the cursor then advances by that same gap.
            layoutTableheader.Y = currentPoint + 3;
            layoutTableheader.Width = 175 - cellMargin * 2;
            layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            _page.Graphics.DrawString("Min Risk Cover", appearance, layoutTableheader);
            currentLeft = currentLeft + 177;

            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 73 - cellMargin * 2;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The amount text comes from Helper.CurrencyFormat applied to the view model's minimum
            // normal risk cover.
            text = Helper.CurrencyFormat(viewModel.MinNormalRiskCover);
            _page.Graphics.DrawString(text, appearance, layoutTableheader);

            // The separator is drawn before the cursor advances, so it sits on the boundary shared
            // with the next row's top.
            _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
            currentPoint += GAP_BETWEEN_TWO_TABLES;

            // currentLeft returns to the margin so the next label starts in the first column;
            // without this reset the label would be drawn at the Amount column's x.
            currentLeft = marginLeft;
            // max Risk Cover
            layoutTableheader.X = currentLeft;
            layoutTableheader.Y = currentPoint + 3;
            layoutTableheader.Width = 175 - cellMargin * 2;
            layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            _page.Graphics.DrawString("Max Risk Cover", appearance, layoutTableheader);
            currentLeft = currentLeft + 177;

            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 73 - cellMargin * 2;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // Same row layout as the previous row, filled from MaxNormalRiskCover.
            text = Helper.CurrencyFormat(viewModel.MaxNormalRiskCover);
            _page.Graphics.DrawString(text, appearance, layoutTableheader);

            _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
            currentPoint += GAP_BETWEEN_TWO_TABLES;

            currentLeft = marginLeft;
            // Min Accidental Risk Cover
            layoutTableheader.X = currentLeft;
            layoutTableheader.Y = currentPoint + 3;
            layoutTableheader.Width = 175 - cellMargin * 2;
            layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            _page.Graphics.DrawString("Min Accidental Risk Cover", appearance, layoutTableheader);
            currentLeft = currentLeft + 177;

            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 73 - cellMargin * 2;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The accidental cover rows are filled from MinAccidentRiskCover and
            // MaxAccidentRiskCover.
            text = Helper.CurrencyFormat(viewModel.MinAccidentRiskCover);
            _page.Graphics.DrawString(text, appearance, layoutTableheader);

            _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
            currentPoint += GAP_BETWEEN_TWO_TABLES;

            currentLeft = marginLeft;
            // Max Accidental Risk Cover
            layoutTableheader.X = currentLeft;
            layoutTableheader.Y = currentPoint + 3;
            layoutTableheader.Width = 175 - cellMargin * 2;
            layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            _page.Graphics.DrawString("Max Accidental Risk Cover", appearance, layoutTableheader);
            currentLeft = currentLeft + 177;

            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 73 - cellMargin * 2;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
            text = Helper.CurrencyFormat(viewModel.MaxAccidentRiskCover);
            _page.Graphics.DrawString(text, appearance, layoutTableheader);

            _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
            currentPoint += GAP_BETWEEN_TWO_TABLES;

            currentLeft = marginLeft;
            // Total Premium Paid
            layoutTableheader.X = currentLeft;
            layoutTableheader.Y = currentPoint + 3;
            layoutTableheader.Width = 175 - cellMargin * 2;
            layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            _page.Graphics.DrawString("Total Premium Paid", appearance, layoutTableheader);
            currentLeft = currentLeft + 177;

            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 73 - cellMargin * 2;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // TotalPremium goes through the same currency formatting as the cover amounts.
            text = Helper.CurrencyFormat(viewModel.TotalPremium);
            _page.Graphics.DrawString(text, appearance, layoutTableheader);

            _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
            currentPoint += GAP_BETWEEN_TWO_TABLES;

            currentLeft = marginLeft;
            // Total GST
            layoutTableheader.X = currentLeft;
            layoutTableheader.Y = currentPoint + 3;
            layoutTableheader.Width = 175 - cellMargin * 2;
            layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            _page.Graphics.DrawString("Total G.S.T.", appearance, layoutTableheader);
            currentLeft = currentLeft + 177;

            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 73 - cellMargin * 2;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The row labelled G.S.T. takes its amount from TotalServiceTax.
            text = Helper.CurrencyFormat(viewModel.TotalServiceTax);
            _page.Graphics.DrawString(text, appearance, layoutTableheader);

            _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
            currentPoint += GAP_BETWEEN_TWO_TABLES;

            currentLeft = marginLeft;
            // Total Tax Saved
            layoutTableheader.X = currentLeft;
            layoutTableheader.Y = currentPoint + 3;
            layoutTableheader.Width = 175 - cellMargin * 2;
            layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            _page.Graphics.DrawString("Total Tax Saved", appearance, layoutTableheader);
            currentLeft = currentLeft + 177;

            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 73 - cellMargin * 2;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // TotalTaxSaved fills the tax-saved row.
            text = Helper.CurrencyFormat(viewModel.TotalTaxSaved);
            _page.Graphics.DrawString(text, appearance, layoutTableheader);

            _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
            currentPoint += GAP_BETWEEN_TWO_TABLES;

            currentLeft = marginLeft;
            // Total Maturity
            layoutTableheader.X = currentLeft;
            layoutTableheader.Y = currentPoint + 3;
            layoutTableheader.Width = 175 - cellMargin * 2;
            layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            _page.Graphics.DrawString("Total Maturity", appearance, layoutTableheader);
            currentLeft = currentLeft + 177;

            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 73 - cellMargin * 2;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // TotalMaturityAmount fills the last fixed row; its own separator closes that row.
            text = Helper.CurrencyFormat(viewModel.TotalMaturityAmount);
            _page.Graphics.DrawString(text, appearance, layoutTableheader);

            _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
            currentPoint += GAP_BETWEEN_TWO_TABLES;

            currentLeft = marginLeft;
            // Two extra rows appear only when the quotation setting enables yield. The first row
            // draws its own separator, while the second is closed by the shared separator after
            // this block.
            if (viewModel.QuotationSetting.Yield)
            {
                // Yield on Actual Premium
                layoutTableheader.X = currentLeft;
                layoutTableheader.Y = currentPoint + 3;
                layoutTableheader.Width = 175 - cellMargin * 2;
                layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString("Yield (Actual Premium)", appearance, layoutTableheader);
                currentLeft = currentLeft + 177;

                layoutTableheader.X = currentLeft;
                layoutTableheader.Width = 73 - cellMargin * 2;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // The P2 format multiplies by 100 and keeps two decimals, so 0.0645 prints as
                // 6.45%. Spacing and symbol placement follow the current culture.
                text = string.Format("{0:P2}", viewModel.YieldAsPerPremiumPaid);
                _page.Graphics.DrawString(text, appearance, layoutTableheader);

                _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
                currentPoint += GAP_BETWEEN_TWO_TABLES;

                currentLeft = marginLeft;
                // Yield on Net Premium
                layoutTableheader.X = currentLeft;
                layoutTableheader.Y = currentPoint + 3;
                layoutTableheader.Width = 175 - cellMargin * 2;
                layoutTableheader.Height = GAP_BETWEEN_TWO_TABLES;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString("Yield (Net Premium)", appearance, layoutTableheader);
                currentLeft = currentLeft + 177;

                layoutTableheader.X = currentLeft;
                layoutTableheader.Width = 73 - cellMargin * 2;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
                text = string.Format("{0:P2}", viewModel.YieldAsPerNetPremium);
                _page.Graphics.DrawString(text, appearance, layoutTableheader);
            }

            // This separator and advance run whether or not Yield is set. With Yield on, they
            // close the Net Premium row. With Yield off, they add one empty gap below the Total
            // Maturity separator. So the returned y lies nine gaps below the column header without
            // yield and ten gaps with it.
            _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + GAP_BETWEEN_TWO_TABLES, x_maxSummary, currentPoint + GAP_BETWEEN_TWO_TABLES);
            currentPoint += GAP_BETWEEN_TWO_TABLES;

            currentLeft = marginLeft;

            // The caller receives the y of the last separator, which is the next free position on
            // the page.
            return currentPoint;
        }

        /// <summary>
        /// Draws a two-column table whose left edge is x, with one row per entry in
        /// MaturityBreakups, and returns the y below the last row. Unlike the other panels, it has
        /// no dark rule or title band; the header row is itself the title.
        /// </summary>
        private double MaturityBreakup(QuotationReportViewModel viewModel, double x, double y)
        {
            double currentX = x;
            double currentPoint = y;
            double currentLeft = currentX;
            // This local cellMargin of 1 hides the class's cellMargin, so the text boxes here are
            // 173 and 71 wide whatever the class value is.
            double cellMargin = 1;
            // The fixed estimate ignores how many breakup entries follow, so the fit test covers
            // only 180 points.
            double panelHeight = 180;
            double x_maxSummary = 0;

            // The page break works as in Summary. Only the vertical position resets; the table
            // keeps its left edge at the given x on the new page.
            if (currentPoint + panelHeight > _page.Height)
            {
                WarningFooter(viewModel);
                _page.Graphics.CompressAndClose();
                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                currentPoint = 172;
                currentLeft = currentX;
            }
            // The 15-point lead-in here and the 24 added below put the header 39 below y. For
            // example, y = 300 gives a header band from 339 to 359, with the first row at 359.
            currentPoint += 15;

            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();
            appearance.Brush = blackBrush;
            PdfStringLayoutOptions layoutTableheader = new PdfStringLayoutOptions();
            layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Middle;
            bool printTableTitle = true;
            string text = string.Empty;
            appearance.Font = boldTextFont;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Center;

            if (printTableTitle)
            {
                // table title
                appearance.Font = boldTextFont;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Center;
                layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Top;
                currentPoint = currentPoint + 24;

                // table header
                DrawRectangle(_page, blueLightBrush, blackPen, currentLeft, currentPoint, 175, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                layoutTableheader.X = currentLeft;
                layoutTableheader.Y = currentPoint + 3;
                layoutTableheader.Width = 175 - cellMargin * 2;
                layoutTableheader.Height = 20;
                _page.Graphics.DrawString("Maturity Breakup Details", appearance, layoutTableheader);
                currentLeft = currentLeft + 177;

                DrawRectangle(_page, blueLightBrush, blackPen, currentLeft, currentPoint, 73, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                layoutTableheader.X = currentLeft;
                layoutTableheader.Width = 73 - cellMargin * 2;
                _page.Graphics.DrawString("Amount", appearance, layoutTableheader);

                currentPoint = currentPoint + 20;
                // The right edge of the Amount column is x + 177 + 73 = x + 250, and each row
                // separator ends there.
                x_maxSummary = currentLeft + 73;
            }

            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Top;

            appearance.Font = boldTextFont;
            currentLeft = currentX;
            long totalMaturity = 0;

            // Each entry produces a 15-high row: the Type text on the left, the amount on the
            // right, and a separator 15 below the row top. With no entries, only the header is
            // drawn and the returned y is the header's bottom.
            foreach (var item in viewModel.MaturityBreakups)
            {
                // Types
                layoutTableheader.X = currentLeft;
                layoutTableheader.Y = currentPoint + 3;
                layoutTableheader.Width = 175 - cellMargin * 2;
                layoutTableheader.Height = 15;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(item.Type.ToString(), appearance, layoutTableheader);
                currentLeft = currentLeft + 177;

                layoutTableheader.X = currentLeft;
                layoutTableheader.Width = 73 - cellMargin * 2;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
                text = Helper.CurrencyFormat(item.Amount);
                _page.Graphics.DrawString(text, appearance, layoutTableheader);

                // The separator starts at the parameter x; currentX holds the same value, so it
                // lines up with the header's left edge.
                _page.Graphics.DrawLine(lightGrayPen, x, currentPoint + 15, x_maxSummary, currentPoint + 15);
                currentPoint += 15;

                // currentLeft returns to the table's left edge before the next entry.
                currentLeft = x;
                totalMaturity += item.Amount;
            }

            return currentPoint;
        }

        /// <summary>
        /// Draws the Special Medical Report table and returns the y below its last row. The table
        /// has a title band, a 30-high header with five columns, and one row per entry in
        /// NewMedicalReports. Each row's height follows the taller of its two wrapped test lists.
        /// </summary>
        private double NewMedicalReport(QuotationReportViewModel viewModel, double y)
        {
            double currentPoint = y;
            double currentLeft = marginLeft;
            // The estimate allows 60 for the header plus 30 per report, so 3 reports give 150; at
            // y = 700 on a page 842 high, 850 > 842 forces a new page. The fit test runs only
            // here, so the whole table goes on the page chosen now, whatever heights the rows wrap
            // to.
            double panelHeight = 60 + viewModel.NewMedicalReports.Count * 30;
            double x_maxMR_SummaryType = 0;

            if (currentPoint + panelHeight > _page.Height)
            {
                WarningFooter(viewModel);
                _page.Graphics.CompressAndClose();
                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                currentPoint = 172;
                currentLeft = marginLeft;
            }
            currentPoint = currentPoint + 15;

            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();
            appearance.Brush = blackBrush;
            PdfStringLayoutOptions layoutTableheader = new PdfStringLayoutOptions();
            layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Middle;
            string text = string.Empty;
            appearance.Font = boldTextFont;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Center;
            layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Top;

            // The dark rule and title band are laid out as in Summary: rule, band, title 3 below
            // the band top, then 20 more.
            _page.Graphics.DrawRectangle(blueDarkBrush, marginLeft, currentPoint, _page.Width - 20, 1, 0);
            currentPoint = currentPoint + 1;

            // table header
            DrawRectangle(_page, blueLightBrush, blackPen, currentLeft, currentPoint, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            currentPoint = currentPoint + 3;
            _page.Graphics.DrawString("Special Medical Report", headerFont, blackBrush, marginLeft, currentPoint);
            currentPoint = currentPoint + 20;

            appearance.Font = boldTextFont;
            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Center;
            layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Top;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentLeft, currentPoint, 22, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layoutTableheader.X = currentLeft;
            layoutTableheader.Y = currentPoint + 3;

            // Header columns start at marginLeft + 0 for Holder Name (120 wide), + 122 for Type
            // (75), + 199 for SUC (70), + 271 for General and + 423 for Special / Professional.
            // Each step is the cell width plus 2, except that General's step is a fixed 152.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentLeft, currentPoint, 120, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 120 - cellMargin * 2;
            _page.Graphics.DrawString("Holder Name", appearance, layoutTableheader);
            currentLeft = currentLeft + 122;

            DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentLeft, currentPoint, 75, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 75 - cellMargin * 2;
            _page.Graphics.DrawString("Type", appearance, layoutTableheader);
            currentLeft = currentLeft + 77;

            DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentLeft, currentPoint, 70, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = 70 - cellMargin * 2;
            _page.Graphics.DrawString("SUC", appearance, layoutTableheader);
            currentLeft = currentLeft + 72;

            // The General and Special / Professional columns take their width from
            // HIGHLIGHT_HEIGHT, and their wrapped text is limited to that width less 5.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentLeft, currentPoint, HIGHLIGHT_HEIGHT, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = HIGHLIGHT_HEIGHT - cellMargin * 2;
            _page.Graphics.DrawString("General", appearance, layoutTableheader);
            currentLeft = currentLeft + 152;

            DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentLeft, currentPoint, HIGHLIGHT_HEIGHT, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layoutTableheader.X = currentLeft;
            layoutTableheader.Width = HIGHLIGHT_HEIGHT - cellMargin * 2;
            _page.Graphics.DrawString("Special / Professional", appearance, layoutTableheader);
            // The body starts below the 30-high header row.
            currentPoint = currentPoint + 30;

            // Row separators span from marginLeft to the right edge of the last column, marginLeft
            // + 423 + HIGHLIGHT_HEIGHT.
            x_maxMR_SummaryType = currentLeft + HIGHLIGHT_HEIGHT;

            layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
            layoutTableheader.VerticalAlign = PdfStringVerticalAlign.Top;

            // Body rows switch from the bold header font to the regular textFont.
            appearance.Font = textFont;
            currentLeft = marginLeft;

            // The layout object keeps the last cell's settings between rows, so each row sets
            // alignment and X afresh starting from the Holder Name column.
            foreach (var mr in viewModel.NewMedicalReports)
            {
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
                //Holder Name
                layoutTableheader.X = currentLeft;
                layoutTableheader.Y = currentPoint + 3;
                layoutTableheader.Width = 120 - cellMargin * 2;
                layoutTableheader.Height = 10;
                _page.Graphics.DrawString(mr.Member.PrintName, appearance, layoutTableheader);
                currentLeft = currentLeft + 122;

                //Type
                layoutTableheader.X = currentLeft;
                layoutTableheader.Width = 75 - cellMargin * 2;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // The Type column shows "Health" only for MedicalType.Health; any other value
                // leaves the cell blank.
                text = mr.MedicalType == MedicalType.Health ? "Health" : "";
                _page.Graphics.DrawString(text, appearance, layoutTableheader);
                currentLeft = currentLeft + 77;

                //SUC
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Right;
                layoutTableheader.X = currentLeft;
                layoutTableheader.Width = 70 - cellMargin * 2;
                layoutTableheader.Height = 10;
                // SUC is right-aligned and formatted as currency, like the amounts in the other
                // tables.
                text = Helper.CurrencyFormat(mr.Suc);
                _page.Graphics.DrawString(text, appearance, layoutTableheader);
                currentLeft = currentLeft + 72;

                //General
                layoutTableheader.X = currentLeft;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // Each General entry is turned into text by Medical.MedicalReportToString, and the
                // results are joined with ", ", so two entries print as "first, second".
                text = string.Join(", ", mr.General.ConvertAll(x => Medical.MedicalReportToString(x)));
                PdfFormattedParagraph descriptionParagraph = new PdfFormattedParagraph();
                descriptionParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
                descriptionParagraph.Blocks.Add(new PdfFormattedTextBlock(text, textFont));
                PdfFormattedContent descriptionContent = new PdfFormattedContent();
                descriptionContent.Paragraphs.Add(descriptionParagraph);
                // Wrap runs before Height is read. The wrapped height then sizes both the drawing
                // box here and this row's height below.
                descriptionContent.Wrap(HIGHLIGHT_HEIGHT - 5);
                _page.Graphics.DrawFormattedContent(descriptionContent, currentLeft, currentPoint + 3, HIGHLIGHT_HEIGHT - 5, descriptionContent.Height);
                currentLeft = currentLeft + 152;

                //Special
                layoutTableheader.X = currentLeft;
                layoutTableheader.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // The Special list is built and wrapped the same way as General, but in its own
                // content object so the two heights can be compared.
                text = string.Join(", ", mr.Special.ConvertAll(x => Medical.MedicalReportToString(x)));
                PdfFormattedParagraph descriptionSpecial = new PdfFormattedParagraph();
                descriptionSpecial.HorizontalAlign = PdfStringHorizontalAlign.Left;
                descriptionSpecial.Blocks.Add(new PdfFormattedTextBlock(text, textFont));
                PdfFormattedContent descriptionContentSpecial = new PdfFormattedContent();
                descriptionContentSpecial.Paragraphs.Add(descriptionSpecial);
                descriptionContentSpecial.Wrap(HIGHLIGHT_HEIGHT - 5);
                _page.Graphics.DrawFormattedContent(descriptionContentSpecial, currentLeft, currentPoint + 3, HIGHLIGHT_HEIGHT - 5, descriptionContentSpecial.Height);
                // Row height follows the taller of the two wrapped lists. For example, a General
                // block 24 high and a Special block 12 high put the separator at row top + 29 and
                // the next row top at + 31. The name, type and SUC cells do not affect this
                // height.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentPoint + 5 + Math.Max(descriptionContent.Height, descriptionContentSpecial.Height), x_maxMR_SummaryType, currentPoint + 5 + Math.Max(descriptionContent.Height, descriptionContentSpecial.Height));
                currentPoint = currentPoint + 5 + Math.Max(descriptionContent.Height, descriptionContentSpecial.Height) + 2;

                // currentLeft returns to the margin so the next report's name starts in the first
                // column.
                currentLeft = marginLeft;
            }

            // With no reports, the returned y is just below the 30-high header row.
            return currentPoint;
        }
    }
}
