/*
 * Draws the unit-linked summary tables of a PDF quotation report with the Xfinium.Pdf graphics
 * API. It also draws a totals row for a permanent disability table and splits unit-linked expense
 * items by plan. UnitLinkSummary and UnitLinkExpense group the view model's items by PlanName and
 * hand each plan's rows to a per-plan drawing method, passing the vertical position y from one
 * call to the next so each table starts where the last one ended. UnitLinkSummaryForOneFund draws
 * a title, a two-level header and one row per item, and starts a new page with letterhead and
 * subheading whenever space runs out. Its totals row comes from UnitLinkSummaryFooter, which reads
 * the _unitLinkFooterItems field; the per-plan method sets that field just before the call and
 * clears it right after.
 */
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        // Rows of the summary table being drawn, used for its totals row when set.
        private IEnumerable<UnitLinkSummaryRecord> _unitLinkFooterItems;
        /// <summary>
        /// Draws one totals row at y and returns y + 10, the row height. Cells sit at fixed x
        /// positions starting from 10: a 60-wide "Total" label, a blank 20-wide cell at 72, blank
        /// 62-wide cells at 94 and 158, then the premium total at 222 and the return total at 286.
        /// Only the two totals come from viewModel; the other cells are empty boxes.
        /// </summary>
        private double PermanentDisabilityBenefitFooter(QuotationReportViewModel viewModel, double y)
        {
            PdfStringAppearanceOptions opt = new PdfStringAppearanceOptions() { Brush = blackBrush };
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions()
            {
                VerticalAlign = PdfStringVerticalAlign.Middle
            };
            opt.Font = boldTextFont;
            layout.HorizontalAlign = PdfStringHorizontalAlign.Center;
            // Center replaces the Middle set in the initializer, so every string in this row is
            // drawn with Center as its vertical alignment.
            layout.VerticalAlign = PdfStringVerticalAlign.Center;

            // x is the left edge of the current cell; each step adds the previous cell's width
            // plus a 2-point gap, e.g. 10 + 60 + 2 = 72 for the second cell.
            double x = 10;
            // itemPadding is taken off both sides of a cell, so the 60-wide label cell gets a
            // 58-wide text box.
            double itemPadding = 1;
            double gap = 2;
            double rowHeight = 10;
            // coor holds the formatted text of whichever cell is being drawn.
            var coor = string.Empty;
            // The box is drawn before its text so the label lands on top of the fill.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, y, 60, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layout.X = x;
            // Text starts 3 points below the row top; layout.Y is set only here, so every string
            // in this row shares it.
            layout.Y = y + 3;
            layout.Width = 60 - (itemPadding * 2);
            layout.Height = 30 - (itemPadding * 2);
            _page.Graphics.DrawString("Total", opt, layout);

            // Steps past the 60-wide label and a 2-point gap; this 20-wide cell gets no text.
            x = x + 62;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, y, 20, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

            //Age
            x = x + 20 + gap;
            // Two blank 62-wide cells follow at x = 94 and x = 158, each step being 62 + 2.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, y, 62, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            x = x + 62 + 2;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, y, 62, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            //Premium
            x = x + 62 + 2;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, y, 62, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layout.X = x;
            layout.Width = 62 - (itemPadding * 2);
            // Amounts are right-aligned in a 60-wide box at x = 222, so the last digit sits one
            // padding unit inside the cell's right edge.
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // Helper.CurrencyFormat turns the total into text; both flags are passed as false here
            // and in every other call in this file.
            coor = Helper.CurrencyFormat(viewModel.PermanentDisabilityTotalPremium, false, false);
            _page.Graphics.DrawString(coor, opt, layout);

            //Returns
            x = x + 62 + 2;
            // The return total goes in the last cell at x = 286, which ends at 348.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, y, 62, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layout.X = x;
            layout.Width = 62 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            coor = Helper.CurrencyFormat(viewModel.PermanentDisabilityTotalReturn, false, false);
            _page.Graphics.DrawString(coor, opt, layout);

            // Only one row is drawn, so the position moves down by exactly rowHeight.
            y = y + rowHeight;

            return y;
        }

        /// <summary>
        /// Draws one summary table per distinct PlanName in viewModel.UnitLinkSummaryItems and
        /// returns the y below the last one. GroupBy keeps groups in the order each key first
        /// appears, so for items with plan names A, B, A it draws A's two rows first, then B's row.
        /// With no items nothing is drawn and y comes back unchanged.
        /// </summary>
        double UnitLinkSummary(QuotationReportViewModel viewModel, double y)
        {
            //First of group all planname
            var groupedItems = viewModel.UnitLinkSummaryItems.GroupBy(x => x.PlanName)
                .Select(g => g.First())
                .ToList();


            // yVar carries the running vertical position: each per-plan call starts where the
            // previous one ended, possibly on a later page.
            var yVar = y;
            //Then print one by one
            foreach (var fund in groupedItems)
            {
                // The full list is filtered again for each plan, so each call gets every row of
                // that plan in source order, even rows that are not next to each other in the
                // list.
                var items = viewModel.UnitLinkSummaryItems.Where(x => x.PlanName == fund.PlanName).ToList();

                // The returned y already includes that plan's totals row, footnote and any page
                // breaks taken inside the call.
                yVar = UnitLinkSummaryForOneFund(items, viewModel, yVar);
            }

            return yVar;
        }

        //For printing a block
        private double UnitLinkSummaryForOneFund(IList<UnitLinkSummaryRecord> items, QuotationReportViewModel viewModel, double y)
        {
            //Check for next page
            var currentY = y;
            var xVar = marginLeft;
            // The table needs 115 points below y before it starts; if currentY + 115 exceeds the
            // page height, the page is finished and a new one begun, so the title and header are
            // not left alone at a page bottom. E.g. on a page 842 high, y = 700 gives 815 and
            // fits, while y = 730 gives 845 and moves the table to a new page.
            var heightNeeded = 115;
            if (currentY + heightNeeded > _page.Height)
            {
                // The warning footer is drawn while the old page's graphics are still open, before
                // CompressAndClose ends drawing on it.
                WarningFooter(viewModel);

                //New page
                _page.Graphics.CompressAndClose();
                // A new page is added to the same document, and the letterhead and subheading are
                // repeated on it before any table content.
                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);

                // currentY holds the vertical position in this method, and xVar holds the horizontal one.
                currentY = PAGE_PRINT_START;
                xVar = marginLeft;
            }

            // The gap is added in both branches, so a table at the top of a new page also starts
            // GAP_BETWEEN_TWO_TABLES below PAGE_PRINT_START.
            currentY = currentY + GAP_BETWEEN_TWO_TABLES;

            // opt and layout are reused for every string in the table; each cell overwrites X,
            // Width and alignment, while Y and Height carry over from the last cell that set them.
            PdfStringAppearanceOptions opt = new PdfStringAppearanceOptions() { Brush = blackBrush };
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions()
            {
                VerticalAlign = PdfStringVerticalAlign.Middle
            };


            // isFirst makes the first row, and the first row after each page break inside the
            // loop, draw the title block and the two-level header above itself.
            var isFirst = true;
            // rowHeight is set only in the header branch, to 30; data rows use a fixed 12-point
            // step instead.
            double rowHeight = 0;
            // xValue holds the formatted text of the current data cell.
            var xValue = string.Empty;

            foreach (var item in items)
            {
                // Bold centred text is set on each pass for the header branch; the data-row code
                // below switches back to textFont and left alignment.
                opt.Font = boldTextFont;
                layout.HorizontalAlign = PdfStringHorizontalAlign.Center;
                layout.VerticalAlign = PdfStringVerticalAlign.Center;

                if (isFirst)
                {
                    isFirst = false;
                    // A 1-point dark rule spans the page width minus 20, followed by a 20-high
                    // light box that the title line is drawn on.
                    _page.Graphics.DrawRectangle(blueDarkBrush, xVar, currentY, _page.Width - 20, 1, 0);
                    currentY = currentY + 1;
                    DrawRectangle(_page, blueLightBrush, blackPen, xVar, currentY, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    //Draw Title
                    currentY = currentY + 3;
                    // The title names the plan through PlanWithFund; the next two lines describe
                    // the columns and state the NAV, with four decimals, and the annual return,
                    // both looked up by plan name.
                    _page.Graphics.DrawString("Summary (" + PlanWithFund(item.PlanName, viewModel) + ")", headerFont, blackBrush, marginLeft, currentY);
                    currentY = currentY + 20;
                    _page.Graphics.DrawString("The below table shows Datewise Growth in NAV, Alloted Units, Deduction, Total Units in hand and Surrender Value.", textFont, blackBrush, marginLeft, currentY);
                    currentY = currentY + 10;
                    _page.Graphics.DrawString(string.Format("The N.A.V is assuemd {0:0.0000} and the expected growth is assuemed to be {1}%", Nav(item.PlanName, viewModel), AnnualReturn(item.PlanName, viewModel)), textFont, blackBrush, marginLeft, currentY);
                    // The header row begins 1 + 3 + 20 + 10 + 20 = 54 points below the top of the
                    // dark rule.
                    currentY = currentY + 20;
                    // The header row is 30 high; columns are 46 wide on a 48-point pitch, leaving
                    // a 2-point gap between them.
                    rowHeight = 30;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY, 46, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    // Header text starts 3 points below the row top; layout.Y then moves by +17
                    // and -17 as the code alternates between upper group captions and lower
                    // sub-captions.
                    layout.Y = currentY + 3;
                    layout.Width = 46 - (cellMargin * 2);
                    layout.Height = 30 - (cellMargin * 2);
                    _page.Graphics.DrawString("Date", opt, layout);

                    //Nav
                    xVar = xVar + 48;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY, 46, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Nav", opt, layout);

                    //Premium
                    xVar = xVar + 48;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY, 46, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Premium", opt, layout);

                    //Topup
                    xVar = xVar + 48;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY, 46, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Topup", opt, layout);

                    //Allocation
                    xVar = xVar + 48;
                    // "Allocation" spans two columns: a 94-wide, 15-high caption cell (46 + 2 +
                    // 46) over two 13-high sub-cells at currentY + 17 for Units and Amount.
                    // Deduction and At Year End use the same layout.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY, 94, 15, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Width = 94 - (cellMargin * 2);
                    _page.Graphics.DrawString("Allocation", opt, layout);

                    //Allocation Units
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY + 17, 46, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    // Moves the text box down to the sub-caption row at currentY + 20; the Amount
                    // caption beside it reuses that Y.
                    layout.Y = layout.Y + 17;
                    layout.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Units", opt, layout);

                    //Allocation Amount
                    xVar = xVar + 48;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY + 17, 46, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Amount", opt, layout);


                    //Deduction Unit
                    xVar = xVar + 48;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY, 94, 15, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    // Moves back up to the caption row at currentY + 3 for "Deduction", then down
                    // again for its Units sub-caption.
                    layout.Y = layout.Y - 17;
                    layout.Width = 94 - (cellMargin * 2);
                    _page.Graphics.DrawString("Deduction", opt, layout);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY + 17, 46, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Y = layout.Y + 17;
                    layout.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Units", opt, layout);

                    //Deduction Amount
                    xVar = xVar + 48;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY + 17, 46, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Amounts", opt, layout);

                    //Withdraw
                    xVar = xVar + 48;
                    // Withdraw is a single full-height 30-point cell like Date, Nav, Premium and
                    // Topup, so its text moves back up to the caption row.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY, 46, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Y = layout.Y - 17;
                    layout.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Withdraw", opt, layout);

                    //At Year End
                    xVar = xVar + 48;
                    // The "At Year End" caption keeps the caption-row Y set for Withdraw; its
                    // sub-captions then drop to currentY + 20.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY, 94, 15, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Width = 94 - (cellMargin * 2);
                    _page.Graphics.DrawString("At Year End", opt, layout);

                    //At year end Unit
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY + 17, 46, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Y = layout.Y + 17;
                    layout.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Units", opt, layout);

                    //At year end Amount
                    xVar = xVar + 48;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xVar, currentY + 17, 46, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    layout.X = xVar;
                    layout.Width = 46 - (cellMargin * 2);
                    // The asterisk ties this column to the footnote printed under the table.
                    _page.Graphics.DrawString("Amount*", opt, layout);

                    // Data rows start directly below the 30-point header.
                    currentY = currentY + rowHeight;
                }

                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                layout.VerticalAlign = PdfStringVerticalAlign.Center;
                opt.Font = textFont;

                // Each data row restarts at the left margin; xVar then steps 48 per column, as in
                // the header.
                xVar = marginLeft;

                //Date
                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                layout.X = xVar;
                layout.Y = currentY + 3;
                layout.Width = 46 - (cellMargin * 2);
                // Data text boxes are 10 high, matching the separator line drawn 10 points below
                // the row top.
                layout.Height = 10;
                // In a .NET custom format the / is replaced by the current culture's date
                // separator, so the printed separator follows the device culture.
                _page.Graphics.DrawString(item.Date.ToString("dd/MM/yyyy"), opt, layout);

                //NAV
                xVar = xVar + 48;
                layout.X = xVar;
                // The NAV text box is 20 minus margins wide although the column is 46; the value
                // is left-aligned with four decimals, e.g. 12.5 prints as 12.5000.
                layout.Width = 20 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString($"{item.Nav:0.0000}", opt, layout);


                //Premium
                xVar = xVar + 48;
                layout.X = xVar;
                layout.Width = 46 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // Each money value is formatted by Helper.CurrencyFormat and right-aligned so its
                // last digit sits near the column's right edge.
                xValue = Helper.CurrencyFormat(item.Premium, false, false);
                _page.Graphics.DrawString(xValue, opt, layout);

                //Topup
                xVar = xVar + 48;
                layout.X = xVar;
                layout.Width = 46 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                xValue = Helper.CurrencyFormat(item.Topup, false, false);
                _page.Graphics.DrawString(xValue, opt, layout);

                //Allocation Unit
                xVar = xVar + 48;
                layout.X = xVar;
                layout.Width = 46 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // Unit counts go through the same currency formatter as amounts.
                xValue = Helper.CurrencyFormat(item.AllocationUnits, false, false);
                _page.Graphics.DrawString(xValue, opt, layout);

                //Allocation amount
                xVar = xVar + 48;
                layout.X = xVar;
                layout.Width = 46 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                xValue = Helper.CurrencyFormat(item.AllocationAmount, false, false);
                _page.Graphics.DrawString(xValue, opt, layout);

                //Deduction Unit
                xVar = xVar + 48;
                layout.X = xVar;
                layout.Width = 46 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                xValue = Helper.CurrencyFormat(item.DeductionUnits, false, false);
                _page.Graphics.DrawString(xValue, opt, layout);

                //Deduction amount
                xVar = xVar + 48;
                layout.X = xVar;
                layout.Width = 46 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                xValue = Helper.CurrencyFormat(item.DeductionAmount, false, false);
                _page.Graphics.DrawString(xValue, opt, layout);

                //Withdraw
                xVar = xVar + 48;
                layout.X = xVar;
                layout.Width = 46 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                xValue = Helper.CurrencyFormat(item.Withdrawal, false, false);
                _page.Graphics.DrawString(xValue, opt, layout);

                //Year End Unit
                xVar = xVar + 48;
                layout.X = xVar;
                layout.Width = 46 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                xValue = Helper.CurrencyFormat(item.BalanceUnits, false, false);
                _page.Graphics.DrawString(xValue, opt, layout);

                //Year End Amount
                xVar = xVar + 48;
                layout.X = xVar;
                layout.Width = 46 - (cellMargin * 2);
                layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                xValue = Helper.CurrencyFormat(item.BalanceAmount, false, false);
                _page.Graphics.DrawString(xValue, opt, layout);

                //Draw line between rows
                xVar = xVar + 46;

                // xVar + 46 is the right edge of the last column, marginLeft + 526, so the light
                // gray separator spans exactly the drawn columns; the next row starts 12 below,
                // leaving 2 points under the line.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentY + 10, xVar, currentY + 10);
                currentY = currentY + 12;

                //Check for next page
                if (currentY + 70 >= _page.Height)
                {
                    // When fewer than 70 points remain after a row, the page gets the warning
                    // footer and a continuation mark and is closed, and a new page with letterhead
                    // begins; isFirst goes back to true so the next item redraws the title and
                    // header. If this follows the last item, the new page has no header and the
                    // totals row below is drawn on it.
                    WarningFooter(viewModel);
                    ToBeContinued();

                    //End of page
                    _page.Graphics.CompressAndClose();

                    //New page
                    isFirst = true;
                    AddPage(_page.Document);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);

                    currentY = PAGE_PRINT_START;
                    xVar = marginLeft;
                }
            }
            
            //Summation(Footer of table)
            _unitLinkFooterItems = items;
            // _unitLinkFooterItems is set just before this call and cleared right after, so the
            // footer totals only this plan's rows and any other caller falls back to all items. An
            // empty list is not null, so it would give zero totals. The footer's returned y is not
            // used; the gap added next moves past the 10-point totals row.
            UnitLinkSummaryFooter(viewModel, currentY);
            _unitLinkFooterItems = null;
            currentY = currentY + GAP_BETWEEN_TWO_TABLES;

            // The footnote explains the asterisk on the year-end Amount header and takes 10
            // points; the returned y lies just below it.
            _page.Graphics.DrawString("* The Value has been calculated using NAV at the end of year.", textFont, blackBrush, marginLeft, currentY);
            currentY = currentY + 10;

            return currentY;
        }


        //Print the footer(total)
        double UnitLinkSummaryFooter(QuotationReportViewModel viewModel, double y)
        {
            //Summation
            decimal totalPremium = 0;
            // The running sums are decimal, so adding many currency values keeps exact base-10
            // results; Topup and Nav are not summed.
            decimal totalAllocationUnits = 0;
            decimal totalAllocationAmount = 0;
            decimal totalDeductionUnits = 0;
            decimal totalDeductionAmount = 0;
            decimal totalWithdrawal = 0;
            decimal totalBalanceUnits = 0;
            decimal totalBalanceAmount = 0;

            // The totals come from the rows of the table just drawn when they are known,
            // otherwise from every item in viewModel.UnitLinkSummaryItems.
            foreach (var item in _unitLinkFooterItems ?? viewModel.UnitLinkSummaryItems)
            {
                //Summation
                totalPremium = totalPremium + item.Premium;
                totalAllocationUnits = totalAllocationUnits + item.AllocationUnits;
                totalAllocationAmount = totalAllocationAmount + item.AllocationAmount;
                totalDeductionUnits = totalDeductionUnits + item.DeductionUnits;
                totalDeductionAmount = totalDeductionAmount + item.DeductionAmount;
                totalWithdrawal = totalWithdrawal + item.Withdrawal;
                totalBalanceUnits = totalBalanceUnits + item.BalanceUnits;
                totalBalanceAmount = totalBalanceAmount + item.BalanceAmount;
            }

            // Drawing starts only after all sums are known; the row uses the same bold centred
            // options as the table header.
            PdfStringAppearanceOptions opt = new PdfStringAppearanceOptions() { Brush = blackBrush };
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions()
            {
                VerticalAlign = PdfStringVerticalAlign.Middle
            };
            opt.Font = boldTextFont;
            layout.HorizontalAlign = PdfStringHorizontalAlign.Center;
            layout.VerticalAlign = PdfStringVerticalAlign.Center;

            // The footer starts at a fixed x of 10 rather than marginLeft and steps by 48, the
            // same pitch as the table columns.
            double x = 10;
            double itemPadding = 1;
            double rowHeight = 10;
            var coor = string.Empty;
            // One light box, page width minus 22, spans the whole row instead of one box per cell.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, y, _page.Width - 22, rowHeight, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            layout.X = x;
            layout.Y = y + 3;
            layout.Width = 46 - (itemPadding * 2);
            layout.Height = 30 - (itemPadding * 2);
            _page.Graphics.DrawString("Total", opt, layout);
            // Two 48-point steps skip the Date and Nav columns, so the premium total lands at x =
            // 106; e.g. rows with premiums 1000 and 1500 print the formatted 2500 here.
            x = x + 48;
            x = x + 48;
            layout.X = x;
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            layout.Width = 46 - (itemPadding * 2);
            coor = Helper.CurrencyFormat(totalPremium, false, false);
            _page.Graphics.DrawString(coor, opt, layout);
            x = x + 48;
            layout.X = x;
            layout.Width = 46 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The Topup column at x = 154 gets an empty string, so no total shows there.
            coor = "";
            _page.Graphics.DrawString(coor, opt, layout);
            x = x + 48;
            layout.X = x;
            layout.Width = 46 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The remaining totals follow at x = 202, 250, 298, 346, 394, 442 and 490 in the
            // header's column order: allocation units and amount, deduction units and amount,
            // withdrawal, balance units and amount.
            coor = Helper.CurrencyFormat(totalAllocationUnits, false, false);
            _page.Graphics.DrawString(coor, opt, layout);
            x = x + 48;
            layout.X = x;
            layout.Width = 46 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            coor = Helper.CurrencyFormat(totalAllocationAmount, false, false);
            _page.Graphics.DrawString(coor, opt, layout);
            x = x + 48;
            layout.X = x;
            layout.Width = 46 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            coor = Helper.CurrencyFormat(totalDeductionUnits, false, false);
            _page.Graphics.DrawString(coor, opt, layout);
            x = x + 48;
            layout.X = x;
            layout.Width = 46 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            coor = Helper.CurrencyFormat(totalDeductionAmount, false, false);
            _page.Graphics.DrawString(coor, opt, layout);
            x = x + 48;
            layout.X = x;
            layout.Width = 46 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            coor = Helper.CurrencyFormat(totalWithdrawal, false, false);
            _page.Graphics.DrawString(coor, opt, layout);
            x = x + 48;
            layout.X = x;
            layout.Width = 46 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            coor = Helper.CurrencyFormat(totalBalanceUnits, false, false);
            _page.Graphics.DrawString(coor, opt, layout);
            x = x + 48;
            layout.X = x;
            layout.Width = 46 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            coor = Helper.CurrencyFormat(totalBalanceAmount, false, false);
            _page.Graphics.DrawString(coor, opt, layout);
            // A last empty string is drawn one step past the balance amount, at x = 538.
            x = x + 48;
            layout.X = x;
            layout.Width = 46 - (itemPadding * 2);
            layout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            coor = "";
            _page.Graphics.DrawString(coor, opt, layout);

            // Returns the y just below the 10-point totals row.
            return y + 10;
        }


        /// <summary>
        /// Applies the same split as UnitLinkSummary to viewModel.UnitLinkExpenseItems: plans come
        /// in order of first appearance, and each plan's rows, in source order, go to
        /// UnitLinkExpenseForOneFund.
        /// </summary>
        double UnitLinkExpense(QuotationReportViewModel viewModel, double y)
        {
            //First of group all planname
            var groupedItems = viewModel.UnitLinkExpenseItems.GroupBy(x => x.PlanName)
                .Select(g => g.First())
                .ToList();

            // The y returned for one plan becomes the start of the next; with no expense items y
            // comes back unchanged.
            var yVar = y;
            //Then print one by one
            foreach (var fund in groupedItems)
            {
                var items = viewModel.UnitLinkExpenseItems.Where(x => x.PlanName == fund.PlanName).ToList();

                yVar = UnitLinkExpenseForOneFund(items, viewModel, yVar);
            }

            return yVar;
        }
    }
}
