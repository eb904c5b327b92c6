/*
 * Draws the per-fund table of unit-linked charges into the current PDF page, repeats its header
 * and starts new pages as rows run out, and ends each table with a totals row.
 * UnitLinkExpenseForOneFund lays out the title, the two-level column header and one 12-point row
 * per record, and moves currentY down as it goes. Before calling UnitLinkExpenseFooter it stores
 * its records in the shared field _unitLinkExpenseFooterItems, so the totals cover only that fund,
 * and then clears the field. PlanWithFund, Nav and AnnualReturn each look up a PolicyDetail whose
 * Id, as a string, matches the given id, and read one value from it.
 */
using Android.OS;

using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;

using System.Collections.Generic;

using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        /// <summary>
        /// Records that UnitLinkExpenseFooter should total. It is non-null only while
        /// UnitLinkExpenseForOneFund is calling the footer; when it is null, the footer totals
        /// viewModel.UnitLinkExpenseItems instead.
        /// </summary>
        IEnumerable<UnitLinkExpenseRecord> _unitLinkExpenseFooterItems;

        /// <summary>
        /// Draws one fund's charge table, starting at y, and returns the y where the next content
        /// should begin. The first item's PlanName is resolved through PlanWithFund to build the
        /// title. The header is drawn again after every page break inside the loop. Each column
        /// advances currentX by its cell width plus 2. The row code and UnitLinkExpenseFooter must
        /// use the same advances, or the values will not line up under their headers.
        /// </summary>
        double UnitLinkExpenseForOneFund(IList<UnitLinkExpenseRecord> items, QuotationReportViewModel viewModel, double y)
        {
            double currentY = y;
            var currentX = marginLeft;
            // Space needed below y before the table starts. If there is less room than this, the
            // table moves to a new page rather than starting near the bottom.
            double amount = 75;
            double cellMargin = 1;

            // The check runs before GAP_BETWEEN_TWO_TABLES is added, so that gap is not part of
            // the 75. The old page gets the warning footer and is compressed and closed before
            // AddPage replaces _page. Every later draw then goes to the new page.
            if (currentY + amount > _page.Height)
            {
                WarningFooter(viewModel);
                _page.Graphics.CompressAndClose();
                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                currentY = PAGE_PRINT_START;
                currentX = marginLeft;
            }

            // Separates this table from whatever was drawn above it. This also applies on a fresh
            // page, after PAGE_PRINT_START.
            currentY += GAP_BETWEEN_TWO_TABLES;

            // One pair of appearance and layout objects is reused for every cell. Each cell only
            // overwrites X, Y, Width, alignment and font, so any value a cell does not set carries
            // over from the previous cell.
            PdfStringAppearanceOptions tableDataAppearancetOptions = new PdfStringAppearanceOptions();
            tableDataAppearancetOptions.Brush = blackBrush;
            PdfStringLayoutOptions tableDataLayoutOptions = new PdfStringLayoutOptions();
            tableDataLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            // Set again to true after each in-loop page break, so the next record redraws the
            // title and the column header at the top of the new page.
            bool isFirst = true;
            var txtTotal = string.Empty;

            foreach (UnitLinkExpenseRecord item in items)
            {
                // The header is drawn bold and centred. The row code below switches back to
                // textFont and left or right alignment.
                tableDataAppearancetOptions.Font = boldTextFont;
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                tableDataLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;

                // Header block: a 1-point dark rule, a 20-point light band with the title, then
                // 30-point column headers. Worked height: 1, then 3, then 20, then 30 adds 54 to
                // currentY before the first row.
                if (isFirst)
                {
                    isFirst = false;
                    _page.Graphics.DrawRectangle(blueDarkBrush, currentX, currentY, _page.Width - 20, 1);
                    currentY += 1;
                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    currentY += 3;
                    // PlanWithFund is passed item.PlanName and compares it with
                    // PolicyDetail.Id.ToString(). PlanName must therefore hold that id text. If
                    // nothing matches, the title reads "Detail of charges for ()".
                    _page.Graphics.DrawString("Detail of charges for (" + PlanWithFund(item.PlanName, viewModel) + ")", headerFont, blackBrush, marginLeft, currentY);
                    currentY += 20;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 38, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Y = currentY + 3;
                    // The text box is the 38-point cell shrunk by cellMargin on each side, giving
                    // 36. The height of 28 is set once here and reused by every header cell.
                    tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                    tableDataLayoutOptions.Height = 30 - (cellMargin * 2);
                    _page.Graphics.DrawString("Date", tableDataAppearancetOptions, tableDataLayoutOptions);

                    // Column step is cell width plus a 2-point gap: 38 + 2 = 40. Later steps
                    // follow the same rule: 20+2, 40+2, 42+2, 42+2.
                    currentX += 40;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 20, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 20 - (cellMargin * 2);
                    _page.Graphics.DrawString("Age", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 22;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 40, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 40 - (cellMargin * 2);
                    _page.Graphics.DrawString("Premium", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 42;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 42, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 42 - (cellMargin * 2);
                    _page.Graphics.DrawString("Allocation Charges", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 44;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 42, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 42 - (cellMargin * 2);
                    _page.Graphics.DrawString("Net Allocation", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 44;
                    // The Riders group cell spans the five rider sub-columns below it. Five steps
                    // of 40 cover 200 points, minus the final 2-point gap, which gives 198. Only
                    // the top part of the 30-point header row is filled here; the sub-cells fill
                    // the bottom 13 points.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 198, GAP_BETWEEN_TWO_TABLES, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 198 - (cellMargin * 2);
                    _page.Graphics.DrawString("Riders", tableDataAppearancetOptions, tableDataLayoutOptions);
                    
                    // Each rider sub-cell sits 17 points lower and is 13 high, so together with
                    // the group cell it fills the 30-point header height.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 38, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    // The text baseline moves down 17 to match the sub-cells. It stays shifted for
                    // all five rider labels, and the next column undoes it.
                    tableDataLayoutOptions.Y += 17;
                    tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                    _page.Graphics.DrawString("Life", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 40;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 38, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                    _page.Graphics.DrawString("Accident", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 40;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 38, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                    _page.Graphics.DrawString("C.Illness", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 40;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 38, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                    _page.Graphics.DrawString("H.C.B.", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 40;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 38, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                    _page.Graphics.DrawString("M.S.B.", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 40;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 35, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    // Undoes the earlier 17-point shift, so the remaining single-level headers are
                    // top-aligned with Date, Age and the other first columns.
                    tableDataLayoutOptions.Y -= 17;
                    tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                    _page.Graphics.DrawString("Fund Mng Charge", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 37;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 35, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                    _page.Graphics.DrawString("Admin Charge", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 37;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 35, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                    _page.Graphics.DrawString("Guarantee Charge", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 37;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 35, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                    _page.Graphics.DrawString("G.S.T.", tableDataAppearancetOptions, tableDataLayoutOptions);

                    currentX += 37;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 35, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    tableDataLayoutOptions.X = currentX;
                    tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                    _page.Graphics.DrawString("Total Charges", tableDataAppearancetOptions, tableDataLayoutOptions);

                    // Moves past the 30-point header row. Data rows start directly beneath it.
                    currentY += 30;
                }

                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                tableDataLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                tableDataAppearancetOptions.Font = textFont;
                // Each data row restarts at the left margin and reuses the header's column steps:
                // 40, 22, 42, 44, 44, then 40 five times, then 37 four times.
                currentX = marginLeft;

                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                tableDataLayoutOptions.X = currentX;
                // Row text is inset 3 points from the row top and limited to 10 points high,
                // inside a row that advances 12.
                tableDataLayoutOptions.Y = currentY + 3;
                tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                tableDataLayoutOptions.Height = 10;
                // Only the year of item.Date is printed.
                _page.Graphics.DrawString(item.Date.ToString("yyyy"), tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 40;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 20 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(item.Age.ToString(), tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 22;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 40 - (cellMargin * 2);
                // Amounts are right-aligned so their digits line up. Date and Age stay
                // left-aligned.
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.Premium, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 42;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 42 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.AllocationCharge, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 44;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 42 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.NetAllocation, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 44;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.LifeCharge, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 40;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.DabCharge, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 40;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.CriticalIllnessCharge, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 40;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.HCBCharge, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 40;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.MSBCharge, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 40;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.Fmc, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 37;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.AdminCharge, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 37;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // The Guarantee Charge column is drawn with an empty string for every row, so the
                // column stays blank.
                txtTotal = "";
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 37;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // The column headed "G.S.T." shows the record's ServiceTax value.
                txtTotal = Helper.CurrencyFormat(item.ServiceTax, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                currentX += 37;
                tableDataLayoutOptions.X = currentX;
                tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
                tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                txtTotal = Helper.CurrencyFormat(item.TotalCharge, false, false);
                _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

                // After the last column's 37-point step, adding 33 brings currentX to marginLeft +
                // 573 (40+22+42+44+44+200+148+33). That is where the row separator ends.
                currentX += 33;
                // A light-grey separator sits 10 points below the row top, just under the text.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentY + 10, currentX, currentY + 10);

                // Each data row takes 12 points.
                currentY += 12;
                // Keeps at least 70 points free below the row. This leaves room for further rows
                // and the totals row plus WarningFooter. When the limit is reached, the page is
                // closed with a continuation marker and a new page is started. This also happens
                // after the last record, in which case the totals are drawn at the top of the new
                // page with no header.
                if (currentY + 70 >= _page.Height)
                {
                    WarningFooter(viewModel);
                    ToBeContinued();
                    _page.Graphics.CompressAndClose();
                    // Forces the header to be redrawn for the next record on the new page.
                    isFirst = true;
                    AddPage(_page.Document);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);
                    currentY = PAGE_PRINT_START;
                    currentX = marginLeft;
                }
            }

            // The footer reads its records from this field, so it must be set before the call and
            // cleared after it. Otherwise a later footer call with no field set would total this
            // fund instead of viewModel.UnitLinkExpenseItems.
            _unitLinkExpenseFooterItems = items;
            // The footer's returned y is discarded. The 10 points it takes are added below
            // instead.
            UnitLinkExpenseFooter(viewModel, currentY);
            _unitLinkExpenseFooterItems = null;

            // Accounts for the 10-point totals band drawn at currentY by the footer.
            currentY += 10;
            return currentY;
        }

        /// <summary>
        /// Sums every amount column over _unitLinkExpenseFooterItems, or over
        /// viewModel.UnitLinkExpenseItems when that field is null. It then draws one bold 10-point
        /// "Total" band at y and returns y + 10. An empty record list prints every total as the
        /// formatted zero.
        /// </summary>
        double UnitLinkExpenseFooter(QuotationReportViewModel viewModel, double y)
        {
            decimal Premium = 0;
            decimal AllocationCharge = 0;
            decimal NetAllocation = 0;
            decimal LifeCharge = 0;
            decimal DabCharge = 0;
            decimal CriticalIllnessCharge = 0;
            decimal HCBCharge = 0;
            decimal MSBCharge = 0;
            decimal Fmc = 0;
            decimal AdminCharge = 0;
            decimal GuaranteeCharge = 0;
            decimal ServiceTax = 0;
            decimal TotalCharge = 0;

            // The per-fund records passed in by UnitLinkExpenseForOneFund take priority over the
            // view model's full list.
            IEnumerable<UnitLinkExpenseRecord> records = _unitLinkExpenseFooterItems ?? viewModel.UnitLinkExpenseItems;
            foreach (UnitLinkExpenseRecord item in records)
            {
                Premium += item.Premium;
                AllocationCharge += item.AllocationCharge;
                NetAllocation += item.NetAllocation;
                LifeCharge += item.LifeCharge;
                DabCharge += item.DabCharge;
                CriticalIllnessCharge += item.CriticalIllnessCharge;
                HCBCharge += item.HCBCharge;
                MSBCharge += item.MSBCharge;
                Fmc += item.Fmc;
                AdminCharge += item.AdminCharge;
                // This stays zero and is never printed; the matching column is drawn empty, as in
                // the data rows.
                GuaranteeCharge += 0;
                ServiceTax += item.ServiceTax;
                TotalCharge += item.TotalCharge;
            }

            PdfStringAppearanceOptions tableDataAppearancetOptions = new PdfStringAppearanceOptions();
            tableDataAppearancetOptions.Brush = blackBrush;
            PdfStringLayoutOptions tableDataLayoutOptions = new PdfStringLayoutOptions();
            tableDataLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;
            tableDataAppearancetOptions.Font = boldTextFont;
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
            tableDataLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;

            // Starts at a fixed x of 10, not at marginLeft, and the band spans _page.Width - 20.
            var currentX = 10.0;
            var currentY = y;
            double cellMargin = 1;
            var txtTotal = string.Empty;

            // The band is 10 high, while the text box below is 28 high. The text box height only
            // limits the layout; it draws nothing.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, _page.Width - 20, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Y = currentY + 3;
            tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
            tableDataLayoutOptions.Height = 30 - (cellMargin * 2);
            _page.Graphics.DrawString("Total", tableDataAppearancetOptions, tableDataLayoutOptions);

            // The Age column is skipped: 40 + 22 moves past Date and Age, so Premium lands under
            // the Premium column. Worked offset: 10 + 62 = 72 from the page's left edge.
            currentX += 40;
            currentX += 22;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            tableDataLayoutOptions.Width = 40 - (cellMargin * 2);
            txtTotal = Helper.CurrencyFormat(Premium, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 42;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 42 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(AllocationCharge, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 44;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 42 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(NetAllocation, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 44;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(LifeCharge, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 40;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(DabCharge, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 40;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(CriticalIllnessCharge, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 40;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(HCBCharge, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 40;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 38 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(MSBCharge, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 40;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(Fmc, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 37;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(AdminCharge, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 37;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // Blank Guarantee total, keeping the following columns at their positions.
            txtTotal = string.Empty;
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 37;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(ServiceTax, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            currentX += 37;
            tableDataLayoutOptions.X = currentX;
            tableDataLayoutOptions.Width = 35 - (cellMargin * 2);
            tableDataLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            txtTotal = Helper.CurrencyFormat(TotalCharge, false, false);
            _page.Graphics.DrawString(txtTotal, tableDataAppearancetOptions, tableDataLayoutOptions);

            // Returns the y just below the 10-point band.
            return currentY + 10;
        }

        /// <summary>
        /// Finds the first PolicyDetail whose Id, as a string, equals id, and returns "Plan.Name -
        /// FundType". The FundType enum or value is turned into text with ToString(). It returns an
        /// empty string when no detail matches or PolicyDetails is empty.
        /// </summary>
        string PlanWithFund(string id, QuotationReportViewModel viewModel)
        {
            string name = string.Empty;
            foreach (PolicyDetail itm in viewModel.PolicyDetails)
            {
                // Matching is by exact string equality on Id.ToString(), so id must be formatted
                // exactly as ToString() formats it.
                if (itm.Id.ToString() == id)
                {
                    name = itm.Plan.Name + " - " + itm.FundType.ToString();
                    break;
                }
            }

            return name;
        }

        /// <summary>
        /// Returns the Nav of the first PolicyDetail whose Id text equals id, or 0 when none
        /// matches. A caller cannot tell a missing detail from a real zero.
        /// </summary>
        decimal Nav(string id, QuotationReportViewModel viewModel)
        {
            decimal nav = 0;

            foreach (PolicyDetail itm in viewModel.PolicyDetails)
            {
                if (itm.Id.ToString() == id)
                {
                    nav = itm.Nav;
                    break;
                }
            }

            return nav;
        }

        /// <summary>
        /// Returns the AnnualReturn of the first PolicyDetail whose Id text equals id, or 0 when
        /// none matches, using the same lookup as Nav and PlanWithFund.
        /// </summary>
        decimal AnnualReturn(string id, QuotationReportViewModel viewModel)
        {
            decimal annualReturn = 0;

            foreach (PolicyDetail itm in viewModel.PolicyDetails)
            {
                if (itm.Id.ToString() == id)
                {
                    annualReturn = itm.AnnualReturn;
                    break;
                }
            }

            return annualReturn;
        }
    }
}
