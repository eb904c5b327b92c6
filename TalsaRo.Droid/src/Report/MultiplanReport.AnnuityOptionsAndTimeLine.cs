/*
 * Draws parts of a multi-plan PDF quotation report with the Xfinium library: a table of annuity
 * options, section bands for graphs, a bottom disclaimer, and age-based timeline graphs. Cash-flow
 * and disability records are first turned into age/amount pairs. PrintTimeLine then draws the age
 * axis, and PrintTimeLineAmount hangs amounts above or below it. Both put the axis at y + 35 and
 * space x evenly over the age span, so they line up when given the same y and the same first and
 * last ages. The table and band methods draw on the shared _page. When space runs out they close
 * it, add a page, redraw the letterhead and return the next free y.
 */
using System;
using System.Collections.Generic;

using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;

using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.FormattedContent;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        /// <summary>
        /// Draws the Benefits During Annuity Period table, one row per entry of
        /// viewModel.OtherAnnuityOptions, starting at y, and returns the y below it. The header is
        /// drawn before the first row and again after every page break inside the loop. Columns run
        /// left to right, and x moves by each cell's width plus 2: S.No 20, Plan 46, Description
        /// 140, four frequency amounts of 50 each, commutation Amount 56 and Pension 48, plus
        /// Interest 46 when Yield is set. With no options no table is drawn, yet y still grows by
        /// GAP_BETWEEN_TWO_TABLES + 12.
        /// </summary>
        private double AnnuityOptionsDetails(QuotationReportViewModel viewModel, double y)
        {
            double currentY = y;
            double x = marginLeft;
            // Room the table needs before it starts; if less than 100 points are left below y, the
            // table begins on a fresh page.
            double rowHeight = 100;
            // Right end of the row separator lines. It stays 0 until a header is drawn, which sets
            // it from the x of the last header cell plus 46.
            double PAGE_X = 0;

            // Page break: the warning footer goes on the old page before its graphics are
            // compressed and closed. Then a new page is added and gets the letterhead and
            // sub-heading before y restarts at PAGE_PRINT_START.
            if (currentY + rowHeight > _page.Height)
            {
                WarningFooter(viewModel);

                _page.Graphics.CompressAndClose();

                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);

                PrintSubHeading(viewModel);

                currentY = PAGE_PRINT_START;
                x = marginLeft;

            }

            // The gap is added after any page break, so the table always starts
            // GAP_BETWEEN_TWO_TABLES below its start point.
            currentY += GAP_BETWEEN_TWO_TABLES;

            // sao and slo are reused for every cell, and each cell overwrites only the fields it
            // needs. A field that is not set again keeps the previous cell's value; slo.Y and
            // slo.Height carry over this way.
            PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions();
            sao.Brush = blackBrush;

            PdfStringLayoutOptions slo = new PdfStringLayoutOptions();
            slo.VerticalAlign = PdfStringVerticalAlign.Middle;

            // Set back to true after each page break in the loop, so the next row begins with a
            // fresh header.
            bool printHeader = true;

            string amount = string.Empty;

            foreach (QuotationReportAnnuityOptionRecord item in viewModel.OtherAnnuityOptions)
            {
                sao.Font = boldTextFont;

                slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                slo.VerticalAlign = PdfStringVerticalAlign.Top;

                if (printHeader)
                {
                    printHeader = false;

                    // Header: a 1-point dark rule, then a 20-high light band with the title at x
                    // 10, then the 30-high column caption row.
                    _page.Graphics.DrawRectangle(blueDarkBrush, marginLeft, currentY, _page.Width - 20, 1, 0);

                    currentY += 1;
                    DrawRectangle(_page, blueLightBrush, blackPen, x, currentY, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    currentY += 3;
                    _page.Graphics.DrawString("Benefits During Annuity Period", headerFont, blackBrush, 10, currentY);

                    currentY += 20;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY, 20, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    slo.Y = currentY + 3;
                    // The text width is the cell width less cellMargin on both sides.
                    slo.Width = 20 - (cellMargin * 2);
                    slo.Height = 30;

                    _page.Graphics.DrawString("S.No", sao, slo);

                    // Each step is the previous cell's width plus 2, leaving a 2-point gap between
                    // cells: 20 + 2 = 22, 46 + 2 = 48, 140 + 2 = 142.
                    x += 22;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY, 46, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    slo.Width = 46 - (cellMargin * 2);
                    _page.Graphics.DrawString("Plan", sao, slo);

                    x += 48;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY, 140, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    slo.Width = 140 - (cellMargin * 2);
                    _page.Graphics.DrawString("Description", sao, slo);

                    x += 142;
                    // The Pension Amount caption spans the four frequency columns: 4 × 50 + 3 × 2
                    // = 206. The Yly/Hly/Qly/Mly sub-captions sit in a 13-high strip at currentY + 17,
                    // the bottom of the 30-high header.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY, 206, GAP_BETWEEN_TWO_TABLES, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    slo.Width = 206 - (cellMargin * 2);
                    _page.Graphics.DrawString("Pension Amount", sao, slo);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY + 17, 50, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    // slo.Y moves from currentY + 3 to currentY + 20, 3 below the top of the
                    // 13-high sub-caption strip.
                    slo.Y += 17;
                    slo.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Yly", sao, slo);

                    x += 52;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY + 17, 50, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    slo.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Hly", sao, slo);

                    x += 52;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY + 17, 50, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    slo.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Qly", sao, slo);

                    x += 52;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY + 17, 50, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    slo.Width = 50 - (cellMargin * 2);
                    _page.Graphics.DrawString("Mly", sao, slo);

                    // After the four steps of 52, x is 208 past the start of Pension Amount: its
                    // 206 width plus the 2-point gap.
                    x += 52;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY, 106, GAP_BETWEEN_TWO_TABLES, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    // slo.Y was currentY + 3, then + 17 = currentY + 20 for the sub-captions. Subtracting 19
                    // puts the On Commutation caption at currentY + 1, in the top part of the cell. Its
                    // width of 106 = 56 + 2 + 48 spans Amount and Pension.
                    slo.Y = slo.Y - 19;
                    slo.Width = 106 - (cellMargin * 2);
                    _page.Graphics.DrawString("On Commutation", sao, slo);

                    // slo.Y + 17 gives currentY + 18, so the Amount and Pension sub-captions sit
                    // in the strip under On Commutation.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY + 17, 56, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    slo.Y = slo.Y + 17;
                    slo.Width = 56 - (cellMargin * 2);
                    _page.Graphics.DrawString("Amount", sao, slo);

                    x += 58;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY + 17, 48, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    slo.X = x;
                    slo.Width = 48 - (cellMargin * 2);
                    _page.Graphics.DrawString("Pension", sao, slo);

                    // The optional Interest cell is drawn the full 30 high. slo.Y - 17 moves its
                    // caption back from the sub-caption row to currentY + 1.
                    if (viewModel.QuotationSetting.Yield == true)
                    {
                        x += 50;
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, currentY, 46, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                        slo.X = x;
                        slo.Y = slo.Y - 17;
                        slo.Width = 46 - (cellMargin * 2);
                        _page.Graphics.DrawString("Interest On Purchase Price", sao, slo);
                    }

                    // PAGE_X is the x of the last header cell plus 46: the Interest cell when
                    // Yield is set, otherwise the Pension cell.
                    currentY += 30;
                    PAGE_X = x + 46;
                }

                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                slo.VerticalAlign = PdfStringVerticalAlign.Top;
                sao.Font = textFont;

                // Data rows restart at marginLeft and step x by the same widths as the header, so
                // each value falls under its caption.
                x = marginLeft;

                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;
                slo.X = x;
                slo.Y = currentY + 3;
                slo.Width = 20 - (cellMargin * 2);
                // Row text is 10 high, and rows are 12 apart.
                slo.Height = 10;
                _page.Graphics.DrawString(item.Sno.ToString(), sao, slo);

                x += 22;

                slo.X = x;
                slo.Width = 46 - (cellMargin * 2);
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // Without PdfPlanDetails the Plan cell is left blank, but the column keeps its
                // width.
                if (viewModel.QuotationSetting.PdfPlanDetails == true)
                {
                    _page.Graphics.DrawString(item.PlanNo, sao, slo);
                }

                x += 48;

                slo.X = x;
                slo.Width = 140 - (cellMargin * 2);
                slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(item.AnnuityOptionDescription, sao, slo);

                x += 142;

                slo.X = x;
                slo.Width = 50 - (cellMargin * 2);
                // Amounts are right-aligned in their cells and formatted by Helper.CurrencyFormat
                // with both flags false.
                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;

                amount = Helper.CurrencyFormat(item.Yly, false, false);
                _page.Graphics.DrawString(amount, sao, slo);

                x += 52;

                slo.X = x;
                slo.Width = 50 - (cellMargin * 2);
                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;

                amount = Helper.CurrencyFormat(item.Hly, false, false);
                _page.Graphics.DrawString(amount, sao, slo);

                x += 52;

                slo.X = x;
                slo.Width = 50 - (cellMargin * 2);
                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;

                amount = Helper.CurrencyFormat(item.Qly, false, false);
                _page.Graphics.DrawString(amount, sao, slo);

                x += 52;

                slo.X = x;
                slo.Width = 50 - (cellMargin * 2);
                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;

                amount = Helper.CurrencyFormat(item.Mly, false, false);
                _page.Graphics.DrawString(amount, sao, slo);

                x += 52;

                slo.X = x;
                slo.Width = 56 - (cellMargin * 2);
                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;

                amount = Helper.CurrencyFormat(item.CommutationAmount, false, false);
                _page.Graphics.DrawString(amount, sao, slo);

                x += 58;

                slo.X = x;
                slo.Width = 48 - (cellMargin * 2);
                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;

                amount = Helper.CurrencyFormat(item.CommutationPension, false, false);
                _page.Graphics.DrawString(amount, sao, slo);

                if (viewModel.QuotationSetting.Yield == true)
                {
                    x += 50;

                    slo.X = x;
                    slo.Width = 46 - (cellMargin * 2);
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Right;

                    // The interest value is the only one formatted with the third CurrencyFormat
                    // argument set to true.
                    amount = Helper.CurrencyFormat(item.Interest, false, true);
                    _page.Graphics.DrawString(amount, sao, slo);
                }

                // Row separator 10 points below the row top. The 2 points before the next row (currentY
                // += 12) keep the text off the line.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentY + 10, PAGE_X, currentY + 10);

                currentY += 12;

                // After each row, a new page starts once less than 70 points remain below
                // currentY. If that happens after the last row, the new page gets the letterhead
                // but no table header, because the loop ends first.
                if (currentY + 70 >= _page.Height)
                {
                    WarningFooter(viewModel);

                    printHeader = true;

                    _page.Graphics.CompressAndClose();
                    AddPage(_page.Document);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    PrintSubHeading(viewModel);
                    currentY = PAGE_PRINT_START;
                    x = marginLeft;

                }
            }

            // Leaves 12 points below the last row before the next section.
            currentY += 12;

            return currentY;
        }
        /// <summary>
        /// Each timeline builder maps one input record to one TimeLineRecord in the same order. It
        /// keeps Age and takes a single amount, here Returns. An empty list gives an empty list.
        /// </summary>
        private IList<TimeLineRecord> SurvivalBenefitTimeLine(IList<CashFlowRecord> cashflowRecords)
        {
            List<TimeLineRecord> records = new List<TimeLineRecord>();

            foreach (CashFlowRecord item in cashflowRecords)
            {
                records.Add(new TimeLineRecord { Age = item.Age, Amount = item.Returns });
            }

            return records;
        }
        private IList<TimeLineRecord> PremiumTimeLine(IList<CashFlowRecord> cashflowRecords)
        {
            List<TimeLineRecord> records = new List<TimeLineRecord>();

            foreach (CashFlowRecord item in cashflowRecords)
            {
                // The premium includes tax: NormalPremium 10000 and ServiceTax 450 give an Amount
                // of 10450.
                records.Add(new TimeLineRecord { Age = item.Age, Amount = item.NormalPremium + item.ServiceTax });
            }

            return records;
        }
        private IList<TimeLineRecord> NormalDeathBenefitTimeLine(IList<CashFlowRecord> cashflowRecords)
        {
            List<TimeLineRecord> records = new List<TimeLineRecord>();

            foreach (CashFlowRecord item in cashflowRecords)
            {
                // Amount is the normal risk cover at that age.
                records.Add(new TimeLineRecord { Age = item.Age, Amount = item.NormalRiskCover });
            }

            return records;
        }
        private IList<TimeLineRecord> AccidentDeathBenefitTimeLine(IList<CashFlowRecord> cashflowRecords)
        {
            List<TimeLineRecord> records = new List<TimeLineRecord>();

            foreach (CashFlowRecord item in cashflowRecords)
            {
                // Amount is the accident risk cover at that age.
                records.Add(new TimeLineRecord { Age = item.Age, Amount = item.AccidentRiskCover });
            }

            return records;
        }
        private IList<TimeLineRecord> LoanTimeLine(IList<CashFlowRecord> cashflowRecords)
        {
            List<TimeLineRecord> records = new List<TimeLineRecord>();

            foreach (CashFlowRecord item in cashflowRecords)
            {
                // Amount is the loan amount available at that age.
                records.Add(new TimeLineRecord { Age = item.Age, Amount = item.LoanAmount });
            }

            return records;
        }
        private IList<TimeLineRecord> SurrenderTimeLine(IList<CashFlowRecord> cashflowRecords)
        {
            List<TimeLineRecord> records = new List<TimeLineRecord>();

            foreach (CashFlowRecord item in cashflowRecords)
            {
                // Amount is the surrender amount at that age.
                records.Add(new TimeLineRecord { Age = item.Age, Amount = item.SurrenderAmount });
            }

            return records;
        }

        /// <summary>
        /// The same one-to-one projection over PermanentDisabilityRecord, taking Premium.
        /// </summary>
        private IList<TimeLineRecord> PermanentDisabilityPremiumTimeLine(IList<PermanentDisabilityRecord> cashFlowRecords)
        {
            List<TimeLineRecord> records = new List<TimeLineRecord>();

            foreach (PermanentDisabilityRecord item in cashFlowRecords)
            {
                records.Add(new TimeLineRecord { Age = item.Age, Amount = item.Premium });
            }

            return records;
        }

        /// <summary>
        /// The same projection, taking Returns from each disability record.
        /// </summary>
        private IList<TimeLineRecord> PermanentDisabilityReturnTimeLine(IList<PermanentDisabilityRecord> cashFlowRecords)
        {
            List<TimeLineRecord> records = new List<TimeLineRecord>();

            foreach (PermanentDisabilityRecord item in cashFlowRecords)
            {
                records.Add(new TimeLineRecord { Age = item.Age, Amount = item.Returns });
            }

            return records;
        }
        /// <summary>
        /// Draws a section band for a graph: after GAP_BETWEEN_TWO_TABLES, a 1-point dark rule and
        /// a 20-high light band with the caption at x 10. Without a page break it returns y +
        /// GAP_BETWEEN_TWO_TABLES + 34, which is 30 below the caption's top.
        /// </summary>
        private double GraphHeader(double y, string caption, bool logoRequired, QuotationReportViewModel viewModel)
        {
            double totalHeight = HIGHLIGHT_HEIGHT;

            // When the band does not fit, the warning footer is drawn on the old page and again on
            // the new one. y then restarts at a fixed 102 rather than PAGE_PRINT_START, and no
            // sub-heading is drawn. logoRequired is used here where the table uses the DisplayLogo
            // setting.
            if ((y + totalHeight) > _page.Height)
            {
                WarningFooter(viewModel);
                _page.Graphics.CompressAndClose();

                AddPage(_page.Document);

                PrintLetterHead(_page, logoRequired, viewModel.QuotationSetting.PrinterFriendlyPdf);

                WarningFooter(viewModel);
                y = 102;
            }

            y += GAP_BETWEEN_TWO_TABLES;

            double x = marginLeft;

            PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions slo = new PdfStringLayoutOptions();

            sao.Font = boldTextFont;

            slo.HorizontalAlign = PdfStringHorizontalAlign.Center;

            _page.Graphics.DrawRectangle(blueDarkBrush, x, y, _page.Width - 20, 1, 0);

            y += 1;
            DrawRectangle(_page, blueLightBrush, blackPen, x, y, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

            y += 3;
            _page.Graphics.DrawString(caption, headerFont, blackBrush, 10, y);

            y += 30;

            return y;
        }

        /// <summary>
        /// Fills a 40-high band across the bottom of the page and writes a fixed bonus-rate
        /// disclaimer in it as a wrapped, left-aligned paragraph, 10 from each side and 35 high. It
        /// does not move any y, so callers must keep that strip free.
        /// </summary>
        private void Disclaimer(QuotationReportViewModel viewModel)
        {
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, 0, _page.Height - 40, _page.Width, 40, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

            string sharePeriod = "* Benefit amount given under the illustration are based on current bonus rates of LIC of India.Actual amount payable will depend on bonus rates declared by LIC of India every year.";

            PdfFormattedParagraph paragraph = new PdfFormattedParagraph();
            paragraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
            paragraph.Blocks.Add(new PdfFormattedTextBlock(sharePeriod, textFont));

            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(paragraph);

            _page.Graphics.DrawFormattedContent(content, 10, _page.Height - 35, _page.Width - 20, 35);
        }

        /// <summary>
        /// Draws the age axis: a line across the page between TimeLineMargin on each side, with a
        /// labelled dot every skipBy records and a small tick for every record. It returns y + 35 +
        /// 30 + GAP_BETWEEN_TWO_TABLES. It expects the records in age order, one per year, with at
        /// least two distinct ages and pointsToBePrinted above zero. The integer divisions by
        /// ageSpan and by pointsToBePrinted depend on this.
        /// </summary>
        private double PrintTimeLine(double y, IList<TimeLineRecord> records, int pointsToBePrinted)
        {
            // The axis sits 35 below y, the same offset PrintTimeLineAmount uses, so amounts drawn
            // with the same y start from this line.
            double y2 = y + 35;

            double x = marginLeft;

            PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions slo = new PdfStringLayoutOptions();

            sao.Brush = blackBrush;


            sao.Font = TIMELINE_TEXT_FONT;

            slo.VerticalAlign = PdfStringVerticalAlign.Middle;
            slo.Y = y2;

            string age = string.Empty;

            int minAge = records[0].Age;
            // The age span, last age minus first age, not the largest age.
            int ageSpan = records[records.Count - 1].Age - minAge;
            // Ceiling division. With ageSpan 35 and pointsToBePrinted 10, 35 / 10 = 3 with
            // remainder 5, so skipBy becomes 4. Labels then fall at indexes 0, 4, 8 … 32, plus 35
            // at the end.
            int skipBy = ageSpan / pointsToBePrinted;

            if ((ageSpan % pointsToBePrinted) != 0)
            {
                skipBy++;
            }

            // Despite its name, this is the whole axis length, and gap is the width of one year.
            // With an axis of 500 and ageSpan 25, each record moves x by 20.
            double PIX_PER_POINT = _page.Width - (TimeLineMargin * 2);
            double gap = PIX_PER_POINT / ageSpan;

            x = TimeLineMargin;

            _page.Graphics.DrawLine(BLUE_PEN, x, y2, x + PIX_PER_POINT, y2);

            int index = 0;

            foreach (TimeLineRecord item in records)
            {
                // Index equals the years since minAge only when there is one record per year. Then
                // index == ageSpan labels the final age even when it is not a multiple of skipBy.
                if (index == 0 || index % skipBy == 0 || index == ageSpan)
                {
                    slo.X = x - 5;
                    slo.Y = y2 - 5;

                    // A 10 × 10 dot centred on the axis point, with the age centred in a 50-wide
                    // box on the axis.
                    _page.Graphics.DrawEllipse(blueLightBrush, slo.X, slo.Y, 10, 10);

                    slo.X = x - 25;
                    slo.Y = y2;
                    slo.Width = 50;
                    slo.HorizontalAlign = PdfStringHorizontalAlign.Center;
                    sao.Brush = blackBrush;
                    age = item.Age.ToString();
                    _page.Graphics.DrawString(age, sao, slo);
                    sao.Brush = blackBrush;
                }

                // Every record gets a 2-point tick on the axis, labelled or not.
                _page.Graphics.DrawRectangle(blueLightBrush, x, y2, 0.5, -2, 0);

                x += gap;

                index++;
            }

            // Index 0 always draws a label, so slo.Y is y2 at this point, which fixes the returned
            // height.
            slo.Y = slo.Y + (30);
            y2 = slo.Y + GAP_BETWEEN_TWO_TABLES;

            return y2;
        }

        /// <summary>
        /// Hangs one amount series on the timeline axis at y + 35: below it when bottom is true,
        /// above it otherwise, through the sign in multiplier. Consecutive records with equal
        /// amounts form a run. A run of one record gets a tick and a rotated label; a longer run
        /// gets a bracket across its ages with the amount centred. Amounts of zero or less are not
        /// drawn. A legend swatch and caption go at y + 80. y is returned unchanged, so the axis
        /// and several series can share one y.
        /// </summary>
        private double PrintTimeLineAmount(double y, IList<TimeLineRecord> records, bool bottom, PdfBrush color, string caption, int gapsBetweenAmount)
        {
            int multiplier = 1;

            if (!bottom)
            {
                multiplier = -1;
            }

            double y2 = y + 35;

            double x = marginLeft;

            PdfStringAppearanceOptions sao = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions slo = new PdfStringLayoutOptions();

            sao.Brush = color;

            sao.Font = TIMELINE_TEXT_FONT;

            slo.VerticalAlign = PdfStringVerticalAlign.Middle;
            slo.Y = y2;

            string amount = string.Empty;

            int minAge = records[0].Age;
            int ageSpan = records[records.Count - 1].Age - minAge;
            // gapToBeSkipped and skipBy stay 1, which fixes the bracket height at 20 and the tick
            // height at 10.
            int gapToBeSkipped = 1;

            // Width of one year. The x for a record is TimeLineMargin plus its index times this
            // width, matching PrintTimeLine's points for the same first and last ages. A zero age
            // span makes this infinite, so the ages must differ.
            double PIX_PER_POINT = (_page.Width - (TimeLineMargin * 2)) / ageSpan;

            x = TimeLineMargin;

            Int64 previousAmount = 0;
            Int32 index = 0;
            Int32 rightIndex = 0;
            // Stays -1 until the first single-record run with a positive amount is handled; that
            // first run is always labelled, whatever gapsBetweenAmount says.
            Int32 lastRightIndex = -1;

            Int32 skipBy = 1;

            // index jumps past the end of each run, so every record is visited once, inside
            // exactly one run.
            while (index <= records.Count - 1)
            {
                bool shouldPrintNumbers = true;
                previousAmount = records[index].Amount;
                rightIndex = index;

                x = TimeLineMargin + PIX_PER_POINT * index;

                // Extends the run while the following amounts equal the first. For example,
                // amounts 0, 0, 500, 500, 500, 800 give runs 0–1 (zero, skipped), 2–4 (a bracket
                // for 500) and 5 (a tick for 800).
                for (Int32 j = index + 1; j <= records.Count - 1; j++)
                {
                    if (previousAmount == records[j].Amount)
                    {
                        rightIndex = j;
                    }
                    else
                    {
                        break;
                    }
                }

                if (previousAmount > 0)
                {
                    if (index == rightIndex)
                    {
                        if (gapsBetweenAmount > 0)
                        {
                            // Thins single-value labels. With gapsBetweenAmount 5, a run at index
                            // 4 that follows an earlier one gets no label, while runs at index 5
                            // or 10 do.
                            if ((index % gapsBetweenAmount) == 0 || lastRightIndex == -1)
                            {
                                shouldPrintNumbers = true;
                            }
                            else
                            {
                                shouldPrintNumbers = false;
                            }
                        }
                        else
                        {
                            shouldPrintNumbers = true;
                        }

                        if (shouldPrintNumbers == true)
                        {
                            // A tick of 10 from the axis, with the label box starting 12 out and
                            // turned 90 degrees. Below the axis the box moves a further 50 out, to
                            // y2 + 62, and the text is right-aligned.
                            _page.Graphics.DrawRectangle(color, x, y2, 0.1, 10 * skipBy * multiplier, 0);

                            slo.X = x;
                            slo.Y = y2 + (skipBy * 10 + 2) * multiplier;
                            slo.Width = 50;
                            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                            slo.Rotation = 90;

                            if (bottom)
                            {
                                slo.Rotation = 90;
                                slo.Y = slo.Y + 50;
                                slo.HorizontalAlign = PdfStringHorizontalAlign.Right;
                            }

                            amount = previousAmount.ToString();
                            _page.Graphics.DrawString(amount, sao, slo);
                        }
                        else
                        {
                            // An unlabelled value is marked by a hairline 20 from the axis, from x
                            // - PIX_PER_POINT + 5 to x + PIX_PER_POINT - 5.
                            _page.Graphics.DrawRectangle(color, x - PIX_PER_POINT + 5, y2 + 20 * multiplier, (PIX_PER_POINT - 5) * 2, 0.1);
                        }

                        // Resets slo.Y and Rotation, so the next run starts from the axis with
                        // upright text.
                        slo.Y = y2;
                        slo.Rotation = 0;
                        lastRightIndex = rightIndex;

                        slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    }
                    else
                    {
                        _page.Graphics.DrawRectangle(color, x, y2, 0.1, gapToBeSkipped * 20 * multiplier, 0);
                        _page.Graphics.DrawRectangle(color, x + PIX_PER_POINT * (rightIndex - index), y2, 0.5, gapToBeSkipped * 20 * multiplier, 0);
                        _page.Graphics.DrawRectangle(color, x, y2 + gapToBeSkipped * 20 * multiplier, PIX_PER_POINT * (rightIndex - index), 0.1, 0);

                        slo.X = x;
                        slo.Y = y2 + (5 + gapToBeSkipped * 20) * multiplier;
                        slo.Width = PIX_PER_POINT * (rightIndex - index);
                        slo.HorizontalAlign = PdfStringHorizontalAlign.Center;

                        amount = previousAmount.ToString();
                        _page.Graphics.DrawString(amount, sao, slo);

                        slo.Y = y2;
                    }
                }

                index = rightIndex + 1;
            }

            // Legend: a top series goes at marginLeft and a bottom series 100 further right, both
            // at y + 80. Each is a 5 × 5 swatch in the series colour with the caption 10 to its
            // right.
            if (!bottom)
            {
                slo.Y = y + 80;
                slo.X = marginLeft;
            }
            else
            {
                slo.Y = y + 80;
                slo.X = marginLeft + 100;
            }

            slo.Width = _page.Width / 2;
            slo.HorizontalAlign = PdfStringHorizontalAlign.Left;
            slo.VerticalAlign = PdfStringVerticalAlign.Middle;

            _page.Graphics.DrawRectangle(color, slo.X, slo.Y, 5, 5);

            slo.X = slo.X + 10;
            slo.Y = slo.Y + 2;
            _page.Graphics.DrawString(caption, sao, slo);

            return y;
        }


        /// <summary>
        /// Draws either a filled rectangle or, when drawline is true, only its top and bottom edges
        /// as lines in a new default pen, with no fill and no rotation. The calls in this file pass
        /// PrinterFriendlyPdf as drawline, so printer-friendly reports get ruled bands instead of
        /// coloured ones.
        /// </summary>
        private void DrawRectangle(PdfPage page, PdfBrush brush, PdfPen pen1, double x, double y, double width, double height, double rotation, bool drawline)
        {
            PdfPen pen = new PdfPen();

            pen1.Color = brush.Color;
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
    }
}
