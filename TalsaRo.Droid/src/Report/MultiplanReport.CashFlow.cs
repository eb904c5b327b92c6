/*
 * Draws the "Annual Premium, Risk Cover Details" cash-flow table of a quotation PDF with one row
 * per cash-flow record, then a totals bar and an optional note about plans without maturity
 * installments. CashFlow lays the table out on the shared _page. It draws the header at the
 * table's start and again after every page break, then passes its last y and right edge to
 * CashFlowFooter, which draws the totals and calls CashFlowRemark for the note. Column x positions
 * come from stepping xpos through fixed widths plus a 2-point gap. The header, the data rows and
 * the totals bar each repeat those steps, so a column change must be made in all three. Optional
 * columns (child age, Cash In Hand, Surrender, Loan) are chosen from the view model and its
 * QuotationSetting, in the same order everywhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.FormattedContent;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.ViewModels;

using TalsaRo.Core.Services;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        #region Cashflow Table

        /// <summary>
        /// Draws the table from y and returns the y just below the totals bar, which is the
        /// footer's start plus 10. With no CashFlowRecords, neither header nor rows are drawn and
        /// finalX stays 0, which is then passed to the footer as its right edge.
        /// </summary>
        private double CashFlow(QuotationReportViewModel viewModel, double y)
        {
            double _y = y;
            double xpos = marginLeft;
            // Space the table needs below y before it may start on the current page; with less
            // room, it begins on a new page.
            double minHeight = 75;
            double finalX = 0;
            // Page break before the table. The current page gets its warning footer and is closed.
            // The new page gets letterhead, warning footer and subheading, and drawing resumes at
            // PAGE_PRINT_START.
            if ((_y + minHeight) > _page.Height)
            {
                WarningFooter(viewModel);
                _page.Graphics.CompressAndClose();
                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                WarningFooter(viewModel);
                PrintSubHeading(viewModel);
                _y = PAGE_PRINT_START;
                xpos = marginLeft;
            }
            // The gap is added only here at the table's start; on continuation pages the header
            // starts directly at PAGE_PRINT_START.
            _y = _y + GAP_BETWEEN_TWO_TABLES;

            //Sets the PDF string appearence options
            PdfStringAppearanceOptions appearanceOptions = new PdfStringAppearanceOptions();
            appearanceOptions.Brush = blackBrush;

            //Sets the PDF string layout options which define position of the PDF string on the page.
            PdfStringLayoutOptions centerLayoutOptions = new PdfStringLayoutOptions();
            centerLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            // True before the first record and again after each page break, so the header is drawn
            // once per page, just ahead of that page's first row.
            bool firstRow = true;
            string strPrint = string.Empty;
            foreach (CashFlowRecord record in viewModel.CashFlowRecords)
            {
                if (firstRow)
                {
                    firstRow = false;

                    // A 1-point dark rule, then a 20-point light title bar spanning the page width
                    // less 20; the title text sits 3 points into the bar.
                    _page.Graphics.DrawRectangle(blueDarkBrush, xpos, _y, _page.Width - 20, 1, 0);
                    _y = _y + 1;
                    DrawRectangle(_page, blueLightBrush, blackPen, xpos, _y, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    _y = _y + 3;
                    _page.Graphics.DrawString("Annual Premium, Risk Cover Details", headerFont, blackBrush, marginLeft, _y);
                    _y = _y + 20;
                    // The header band is 30 points tall and starts 24 points below the table's
                    // start y. Single-level columns fill all 30 points. Grouped columns get a
                    // 15-point top cell plus 13-point sub-cells at y + 17.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 49, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Y = _y + 3;
                    // Text width is the cell width less four cell margins. The next column starts
                    // at the cell width plus 2, e.g. Date is 49 wide and the next column is 51 to
                    // the right.
                    centerLayoutOptions.Width = 49 - (cellMargin * 2 * 2);
                    appearanceOptions.Font = boldTextFont;
                    centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                    centerLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                    // Header labels get a box almost the full band height, top-aligned, so labels
                    // such as "Annual Premium" can wrap inside their 30-point cell.
                    centerLayoutOptions.Height = 30 - (cellMargin * 2);
                    _page.Graphics.DrawString("Date", appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 51;

                    // With child ages, a 58-wide Age cell spans Parent and Child sub-columns of 28
                    // each, placed 30 apart. Without them, Age is one 28-wide column. Each age
                    // column shifts everything after it 30 points right.
                    if (viewModel.EnableChildAge)
                    {
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 58, 15, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        centerLayoutOptions.X = xpos;
                        centerLayoutOptions.Width = 50 - (cellMargin * 2 * 2);
                        _page.Graphics.DrawString("Age", appearanceOptions, centerLayoutOptions);

                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, (_y + 17), 28, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        centerLayoutOptions.X = xpos;
                        // Moves the label down to the sub-cell row; Y stays there for the Child
                        // label too.
                        centerLayoutOptions.Y = centerLayoutOptions.Y + 17;
                        centerLayoutOptions.Width = 28 - (cellMargin * 2 * 2);
                        _page.Graphics.DrawString("Parent", appearanceOptions, centerLayoutOptions);
                        xpos = xpos + 30;

                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, (_y + 17), 28, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        centerLayoutOptions.X = xpos;
                        centerLayoutOptions.Width = 28 - (cellMargin * 2 * 2);
                        _page.Graphics.DrawString("Child", appearanceOptions, centerLayoutOptions);
                    }
                    else
                    {
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 28, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        centerLayoutOptions.X = xpos;
                        centerLayoutOptions.Width = 28 - (cellMargin * 2 * 2);
                        _page.Graphics.DrawString("Age", appearanceOptions, centerLayoutOptions);
                        // Leaves Y at the sub-cell row in this branch as well, so both branches
                        // reach Risk Cover with the same Y and its minus 17 brings it back to the
                        // top row.
                        centerLayoutOptions.Y = centerLayoutOptions.Y + 17;
                    }
                    xpos = xpos + 30;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 108, 15, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    centerLayoutOptions.X = xpos;
                    // Back to the top row for the group title. The Normal and Accidental sub-cells
                    // then drop 17 again, and the Annual Premium cell rises 17, keeping Y on the
                    // right row for each cell.
                    centerLayoutOptions.Y = centerLayoutOptions.Y - 17;
                    centerLayoutOptions.Width = 120 - (cellMargin * 2 * 2);
                    _page.Graphics.DrawString("Risk Cover", appearanceOptions, centerLayoutOptions);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, (_y + 17), 53, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Y = centerLayoutOptions.Y + 17;
                    centerLayoutOptions.Width = 53 - (cellMargin * 2 * 2);
                    _page.Graphics.DrawString("Normal", appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 55;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, (_y + 17), 53, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Width = 53 - (cellMargin * 2 * 2);
                    _page.Graphics.DrawString("Accidental", appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 55;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Y = centerLayoutOptions.Y - 17;
                    centerLayoutOptions.Width = 50 - (cellMargin * 2 * 2);
                    _page.Graphics.DrawString("Annual Premium", appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 52;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 34, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Width = 34 - (cellMargin * 2 * 2);
                    _page.Graphics.DrawString("Tax Saved", appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 36;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Width = 50 - (cellMargin * 2 * 2);
                    _page.Graphics.DrawString("Net Premium", appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 52;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 56, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Width = 56 - (cellMargin * 2 * 2);
                    _page.Graphics.DrawString("Returns", appearanceOptions, centerLayoutOptions);
                    // finalX is the last column's x plus 58 (56 width plus the 2-point gap). It
                    // ends every row's separator line and is the right edge passed to the footer.
                    // Example without child ages: Returns starts at marginLeft + 331, so finalX is
                    // marginLeft + 389, and each enabled optional column pushes it further.
                    finalX = xpos + 58;

                    // xpos is advanced before an optional column is drawn, so it always holds the
                    // x of the last column drawn. Cash In Hand sits 58 right of Returns.
                    if (viewModel.QuotationSetting.CashInHand)
                    {
                        xpos = xpos + 58;
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 56, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        centerLayoutOptions.X = xpos;
                        centerLayoutOptions.Width = 56 - (cellMargin * 2 * 2);
                        _page.Graphics.DrawString("Cash In Hand", appearanceOptions, centerLayoutOptions);
                        finalX = xpos + 58;
                    }

                    // Surrender steps 58 from the last column drawn, either Returns or Cash In
                    // Hand, both 56 wide.
                    if (viewModel.QuotationSetting.Surrender)
                    {
                        xpos = xpos + 58;
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 48, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        centerLayoutOptions.X = xpos;
                        centerLayoutOptions.Width = 48 - (cellMargin * 2 * 2);
                        _page.Graphics.DrawString("Surrender", appearanceOptions, centerLayoutOptions);
                        finalX = xpos + 50;
                    }

                    if (PrintLoan(viewModel))
                    {
                        // Loan steps 50 from Surrender. When Surrender is off, it steps 58 from
                        // the Returns or Cash In Hand x, matching the data rows.
                        xpos = xpos + (viewModel.QuotationSetting.Surrender ? 50 : 58);
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, 48, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        centerLayoutOptions.X = xpos;
                        centerLayoutOptions.Width = 48 - (cellMargin * 2 * 2);
                        _page.Graphics.DrawString("Loan", appearanceOptions, centerLayoutOptions);
                        finalX = xpos + 50;
                    }
                    // Data rows begin directly below the 30-point header band.
                    _y = _y + 30;
                }

                //Sets the PDF string layout options which define position of the PDF string on the page.
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                centerLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                appearanceOptions.Font = textFont;
                xpos = marginLeft;
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                centerLayoutOptions.X = xpos;
                // Row text sits 3 points below the row top in a 10-point-high box; rows are 12
                // points apart.
                centerLayoutOptions.Y = _y + 3;
                centerLayoutOptions.Width = 49 - (cellMargin * 2 * 2);
                centerLayoutOptions.Height = 10;
                // Dates print as day/month/four-digit year, left-aligned; every other value is
                // right-aligned in its column.
                _page.Graphics.DrawString(record.Date.ToString("dd/MM/yyyy"), appearanceOptions, centerLayoutOptions);
                xpos = xpos + 51;
                centerLayoutOptions.X = xpos;
                centerLayoutOptions.Width = 28 - (cellMargin * 2 * 2);
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // Age prints under the single Age column, or under Parent when child ages are
                // shown; only then does the child's age follow in the next 30-point slot.
                _page.Graphics.DrawString(record.Age.ToString(), appearanceOptions, centerLayoutOptions);
                xpos = xpos + 30;

                if (viewModel.EnableChildAge)
                {
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Width = 28 - (cellMargin * 2 * 2);
                    centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    _page.Graphics.DrawString(record.ChildAge.ToString(), appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 30;
                }

                centerLayoutOptions.X = xpos;
                centerLayoutOptions.Width = 53 - (cellMargin * 2 * 2);
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // Every money column, and each total, goes through Convert.ToDecimal and
                // Helper.CurrencyFormat with both flags false.
                strPrint = Helper.CurrencyFormat(Convert.ToDecimal(record.NormalRiskCover), false, false);
                _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
                xpos = xpos + 55;

                centerLayoutOptions.X = xpos;
                centerLayoutOptions.Width = 53 - (cellMargin * 2 * 2);
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                strPrint = Helper.CurrencyFormat(Convert.ToDecimal(record.AccidentRiskCover), false, false);
                _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
                xpos = xpos + 55;

                centerLayoutOptions.X = xpos;
                centerLayoutOptions.Width = 50 - (cellMargin * 2 * 2);
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // Annual Premium adds health premium and service tax to the normal premium, e.g.
                // 10000 + 500 + 1890 prints as the formatted 12390.
                strPrint = Helper.CurrencyFormat(Convert.ToDecimal(record.NormalPremium + record.HealthPremium + record.ServiceTax), false, false);
                _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
                xpos = xpos + 52;

                centerLayoutOptions.X = xpos;
                centerLayoutOptions.Width = 34 - (cellMargin * 2 * 2);
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                strPrint = Helper.CurrencyFormat(Convert.ToDecimal(record.TaxRebate), false, false);
                _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
                xpos = xpos + 36;

                centerLayoutOptions.X = xpos;
                centerLayoutOptions.Width = 50 - (cellMargin * 2 * 2);
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // Net Premium adds the same health premium and service tax to NetPremium, so the
                // two premium columns differ only in NormalPremium versus NetPremium.
                strPrint = Helper.CurrencyFormat(Convert.ToDecimal(record.NetPremium + record.HealthPremium + record.ServiceTax), false, false);
                _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
                xpos = xpos + 52;

                centerLayoutOptions.X = xpos;
                centerLayoutOptions.Width = 56 - (cellMargin * 2 * 2);
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                strPrint = Helper.CurrencyFormat(Convert.ToDecimal(record.Returns), false, false);
                _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
                xpos = xpos + 58;

                if (viewModel.QuotationSetting.CashInHand)
                {
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Width = 56 - (cellMargin * 2 * 2);
                    centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    strPrint = Helper.CurrencyFormat(Convert.ToDecimal(record.CashInHand), false, false);
                    _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 58;
                }

                if (viewModel.QuotationSetting.Surrender)
                {
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Width = 48 - (cellMargin * 2 * 2);
                    centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    strPrint = Helper.CurrencyFormat(Convert.ToDecimal(record.SurrenderAmount), false, false);
                    _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 50;
                }

                // Each earlier optional block moves xpos past its own column. Loan therefore lands
                // 50 right of Surrender or 58 right of Returns or Cash In Hand, the same x as its
                // header cell.
                if (PrintLoan(viewModel))
                {
                    centerLayoutOptions.X = xpos;
                    centerLayoutOptions.Width = 48 - (cellMargin * 2 * 2);
                    centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    strPrint = Helper.CurrencyFormat(Convert.ToDecimal(record.LoanAmount), false, false);
                    _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
                    xpos = xpos + 50;
                }
                // Separator 10 points below the row top, running from the left margin to finalX. A
                // continuation page redraws the header with the same settings, so finalX keeps its
                // value.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, _y + 10, finalX, _y + 10);
                _y = _y + 12;
                // Page break after a row when fewer than 70 points would remain. The page gets its
                // warning footer and continuation marker before closing; the new page gets
                // letterhead and subheading. The check also runs after the last record, so the
                // totals bar can begin a fresh page with no header.
                if ((_y + 70) >= _page.Height)
                {
                    WarningFooter(viewModel);
                    ToBeContinued();
                    _page.Graphics.CompressAndClose();
                    // Makes the next record redraw the header on the new page.
                    firstRow = true;
                    AddPage(_page.Document);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);
                    _y = PAGE_PRINT_START;
                    xpos = marginLeft;
                }
            }

            // The footer starts at the y after the last row. Its returned value is not kept, and
            // this method adds the 10 for the totals bar itself.
            CashFlowFooter(viewModel, finalX, _y);
            _y = _y + 10;
            return _y;
        }

        /// <summary>
        /// Draws a 10-point light bar from marginLeft to maxLineWidth at y and writes bold totals
        /// under Annual Premium, Tax Saved, Net Premium, Returns and, when enabled, Cash In Hand.
        /// It then calls CashFlowRemark and returns y + 10.
        /// </summary>
        private double CashFlowFooter(QuotationReportViewModel viewModel, double maxLineWidth, double y)
        {
            //Sets the PDF string appearence options
            PdfStringAppearanceOptions appearanceOptions = new PdfStringAppearanceOptions();
            appearanceOptions.Brush = blackBrush;

            //Sets the PDF string layout options which define position of the PDF string on the page.
            PdfStringLayoutOptions centerLayoutOptions = new PdfStringLayoutOptions();
            centerLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            appearanceOptions.Font = boldTextFont;
            centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
            centerLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;

            double xpos = marginLeft;
            double _y = y;
            double maxLineWidth_new = maxLineWidth;
            // This local margin of 1 hides the class's cellMargin inside this method, so text
            // widths here are the column width less 4.
            double cellMargin = 1;
            string strPrint = string.Empty;
            // maxLineWidth is an x position, so subtracting marginLeft gives the bar's width;
            // finalX = marginLeft + 389 gives a 389-point bar.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xpos, _y, maxLineWidth_new - marginLeft, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

            centerLayoutOptions.X = xpos;
            centerLayoutOptions.Y = _y + 3;
            // "Total" is centered in a 58-point box at the left margin, over the Date column and
            // into the age columns.
            centerLayoutOptions.Width = 60 - (cellMargin * 2);
            centerLayoutOptions.Height = 30 - (cellMargin * 2);
            _page.Graphics.DrawString("Total", appearanceOptions, centerLayoutOptions);
            // Skips Date (51), the age columns (30, or 60 with child ages) and both risk-cover
            // columns (55 + 55 = 110) to reach the rows' Annual Premium x. That is marginLeft +
            // 191 without child ages and marginLeft + 221 with them.
            xpos = xpos + 51;
            if (viewModel.EnableChildAge)
            {
                xpos = xpos + 60;
            }
            else
            {
                xpos = xpos + 30;
            }
            xpos = xpos + 110;

            centerLayoutOptions.X = xpos;
            centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            centerLayoutOptions.Width = 50 - (cellMargin * 2 * 2);
            strPrint = Helper.CurrencyFormat(Convert.ToDecimal(viewModel.TotalPremium), false, false);
            _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
            xpos = xpos + 52;

            centerLayoutOptions.X = xpos;
            centerLayoutOptions.Width = 34 - (cellMargin * 2 * 2);
            centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            strPrint = Helper.CurrencyFormat(Convert.ToDecimal(viewModel.TotalTaxSaved), false, false);
            _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
            xpos = xpos + 36;

            centerLayoutOptions.X = xpos;
            centerLayoutOptions.Width = 50 - (cellMargin * 2 * 2);
            centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The net total is the premium total less the tax-saved total, not a sum of the rows'
            // Net Premium values.
            strPrint = Helper.CurrencyFormat(Convert.ToDecimal(viewModel.TotalPremium - viewModel.TotalTaxSaved), false, false);
            _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
            xpos = xpos + 52;

            centerLayoutOptions.X = xpos;
            centerLayoutOptions.Width = 56 - (cellMargin * 2 * 2);
            centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The maturity total sits under Returns. xpos is not advanced here, so the Cash In
            // Hand step below adds its own 58.
            strPrint = Helper.CurrencyFormat(Convert.ToDecimal(viewModel.TotalMaturityAmount), false, false);
            _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);

            if (viewModel.QuotationSetting.CashInHand)
            {
                xpos = xpos + 58;
                centerLayoutOptions.X = xpos;
                centerLayoutOptions.Width = 56 - (cellMargin * 2 * 2);
                centerLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                strPrint = Helper.CurrencyFormat(Convert.ToDecimal(viewModel.TotalCashInHand), false, false);
                _page.Graphics.DrawString(strPrint, appearanceOptions, centerLayoutOptions);
            }

            if (viewModel.QuotationSetting.Surrender)
            {
                xpos = xpos + 58;
            }

            if (PrintLoan(viewModel))
            {
                xpos = xpos + 50;
            }

            // Gets the footer's start y, not the advanced one, so the note can be placed just
            // below the 10-point bar.
            CashFlowRemark(viewModel, y, maxLineWidth);

            return _y + 10;
        }

        /// <summary>
        /// Collects plan numbers of policies whose plan lacks maturity installments but whose
        /// Installment is positive, and draws one note naming them if any are found. Returns y + 12
        /// when the note is drawn and y otherwise.
        /// </summary>
        private double CashFlowRemark(QuotationReportViewModel viewModel, double y, double maxLineWidth)
        {
            List<string> notInstallment = new List<string>();
            string text = string.Empty;
            double currentY = y;
            foreach (PolicyDetail pol in viewModel.PolicyDetails)
            {
                if (!pol.Plan.IsMaturityInstallmentsAvailable)
                {
                    if ((pol.Installment > 0))
                    {
                        // IndexOf keeps each plan number once, in first-seen order; qualifying
                        // policies on plans P1, P2, P1 give "P1,P2".
                        if (notInstallment.IndexOf(pol.Plan.No) == -1)
                        {
                            notInstallment.Add(pol.Plan.No);
                        }
                    }
                }
            }
            if (notInstallment.Count > 0)
            {
                // The numbers are joined with a bare comma and no space.
                text = String.Join(",", notInstallment);
                string txt = "* Plan " + text + " does not support Maturity in Installment. The purpose of using this feature in this presentation is just for illustration purpose only.";
                PdfFormattedParagraph paragraph = new PdfFormattedParagraph();
                paragraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
                paragraph.Blocks.Add(new PdfFormattedTextBlock(txt, textFont));
                PdfFormattedContent formattedContent = new PdfFormattedContent();
                formattedContent.Paragraphs.Add(paragraph);

                // Drawn at a fixed x of 10 in a box maxLineWidth wide and 10 high. It sits 12
                // below the footer start, clearing the 10-point totals bar.
                _page.Graphics.DrawFormattedContent(formattedContent, 10, currentY + 12, maxLineWidth, 10);
                currentY = currentY + 12;
            }
            return currentY;
        }
        #endregion

    }
}
