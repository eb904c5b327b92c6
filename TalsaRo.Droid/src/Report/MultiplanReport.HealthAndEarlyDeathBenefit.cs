/*
 * Draws two tabular sections of a multi-plan quotation PDF onto the shared _page: a health plan
 * benefit table and an early death benefit table. Each method takes a running vertical position,
 * lays out a two-tier header of shaded cells, then writes one 12-point row per record, advancing X
 * by fixed column widths plus a 2-point gutter. When a row leaves less than 70 points at the
 * bottom, the current page gets its warning footer and is compressed and closed, a new page is
 * added with letterhead and sub-heading, and the table header is redrawn. Both methods return the
 * Y position where the next content may start.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xfinium.Pdf;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        #region Health Plan Benefit Section

        /// <summary>
        /// Builds the health plan table on a fresh layout that starts at PAGE_PRINT_START rather
        /// than at the incoming position, so the letterhead, sub-heading and warning footer are
        /// drawn on the current page first. If no member yields any record, only those three are
        /// drawn and PAGE_PRINT_START is returned.
        /// </summary>
        double HealthBenefit(QuotationReportViewModel viewModel, double y)
        {
            PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
            PrintSubHeading(viewModel);

            WarningFooter(viewModel);

            // currentX is reset to marginLeft at the start of every data row; the header block
            // advances it across the columns once per page.
            double currentY = PAGE_PRINT_START;
            double currentX = marginLeft;

            // A single appearance object and a single layout object are reused for every cell, so
            // each cell must set its own X, Width and alignment before drawing; values left from
            // the previous cell otherwise carry over.
            Xfinium.Pdf.Graphics.PdfStringAppearanceOptions txt = new Xfinium.Pdf.Graphics.PdfStringAppearanceOptions();
            txt.Brush = blackBrush;
            Xfinium.Pdf.Graphics.PdfStringLayoutOptions p = new Xfinium.Pdf.Graphics.PdfStringLayoutOptions();
            p.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Middle;

            // Set to true again after each page break so the column header is repeated at the top
            // of every page the table spans.
            bool isFirstTime = true;

            string printText = string.Empty;

            List<HealthPlanBenefitRecord> records = new List<HealthPlanBenefitRecord>();
            HealthPlanBenefit healthPlan = new HealthPlanBenefit();

            // One-based position of the member in HealthPlanMembers, stamped on each of that
            // member's records to order them within the same date.
            int policyDetailOrder = 1;
            foreach (Member member in viewModel.HealthPlanMembers)
            {
                // DocWise returns the benefit records for one member against the quotation's
                // policy details; all members' records are merged into a single list before
                // printing.
                var docRecords = healthPlan.DocWise(viewModel.PolicyDetails, member);

                foreach (var docRecord in docRecords)
                {
                    docRecord.SortOrder = policyDetailOrder;

                    records.Add(docRecord);
                }

                // Incremented once per member, not per record, so every record of the same member
                // shares one SortOrder value.
                policyDetailOrder++;
            }

            // Rows are grouped chronologically, and within one date the members appear in their
            // original order. For example, member 1 and member 2 both dated the same day print as
            // member 1 then member 2.
            records = records.OrderBy(x => x.Date).ThenBy(x => x.SortOrder).ToList();

            // Starts at MinValue so the first row always prints its date; afterwards it holds the
            // date of the row just drawn, so repeated dates are left blank.
            DateTime previousDate = DateTime.MinValue;

            foreach (HealthPlanBenefitRecord x in records)
            {
                txt.Font = boldTextFont;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Center;
                // The header is drawn before the first row and before the first row after each
                // page break; the fonts and alignment set just above are reapplied here because
                // data rows change them.
                if (isFirstTime)
                {
                    isFirstTime = false;

                    txt.Font = boldTextFont;

                    p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Center;

                    p.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Top;
                    // The title sits at currentY and the header cells start 20 points lower; the
                    // header block is 30 points tall in total.
                    _page.Graphics.DrawString("Health Plan Details", headerFont, blackBrush, marginLeft, currentY);
                    currentY += 20;
                    // Header columns sit at marginLeft + 0 (Date, 60 wide), +62 (Name, 90), +154
                    // (Age, 20), +176, +258, +340 and +422 for the four benefit groups (80 wide
                    // each) and +504 for Major Surgical Benefit (50 wide), ending at +554.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 60, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = currentY + 3;
                    p.Width = 60 - cellMargin * 2;
                    p.Height = 30 - cellMargin * 2;
                    _page.Graphics.DrawString("Date", txt, p);
                    currentX += 62;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 90, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 90 - cellMargin * 2;
                    _page.Graphics.DrawString("Name", txt, p);
                    currentX += 92;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 20, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 20 - cellMargin * 2;
                    _page.Graphics.DrawString("Age", txt, p);
                    currentX += 22;

                    //HCB_Non_ICU
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 80, 15, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    // Each benefit group is a 15-point top cell spanning both sub-columns, with
                    // 13-point Daily (28 wide) and Yly(Max) (50 wide) cells 17 points below; only
                    // the sub-cells advance currentX, by 30 and 52.
                    p.X = currentX;
                    p.Width = 80 - cellMargin * 2;
                    _page.Graphics.DrawString("HCB Non-ICU", txt, p);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 28, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    // Moves the label 17 points down into the sub-cell row; the next group's title
                    // moves it back up by 17, so p.Y alternates between currentY + 3 and currentY
                    // + 20.
                    p.Y = p.Y + 17;
                    p.Width = 28 - cellMargin * 2;
                    _page.Graphics.DrawString("Daily", txt, p);
                    currentX += 30;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 50, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 48 - cellMargin * 2;
                    _page.Graphics.DrawString("Yly(Max)", txt, p);
                    currentX += 52;


                    //HCB_ICU
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 80, 15, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    // Returns p.Y to the top-cell row, currentY + 3, for this group's title.
                    p.Y = p.Y - 17;
                    p.Width = 80 - cellMargin * 2;
                    _page.Graphics.DrawString("HCB ICU", txt, p);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 28, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = p.Y + 17;
                    p.Width = 28 - cellMargin * 2;
                    _page.Graphics.DrawString("Daily", txt, p);
                    currentX += 30;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 50, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 48 - cellMargin * 2;
                    _page.Graphics.DrawString("Yly(Max)", txt, p);
                    currentX += 52;

                    //DCPB
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 80, 15, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = p.Y - 17;
                    p.Width = 80 - cellMargin * 2;
                    _page.Graphics.DrawString("DCPB", txt, p);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 28, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = p.Y + 17;
                    p.Width = 28 - cellMargin * 2;
                    _page.Graphics.DrawString("Daily", txt, p);
                    currentX += 30;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 50, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 48 - cellMargin * 2;
                    _page.Graphics.DrawString("Yly(Max)", txt, p);
                    currentX += 52;

                    //OSB
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 80, 15, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = p.Y - 17;
                    p.Width = 80 - cellMargin * 2;
                    _page.Graphics.DrawString("OSB", txt, p);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 28, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = p.Y + 17;
                    p.Width = 28 - cellMargin * 2;
                    _page.Graphics.DrawString("Daily", txt, p);
                    currentX += 30;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 50, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 48 - cellMargin * 2;
                    _page.Graphics.DrawString("Yly(Max)", txt, p);
                    currentX += 52;

                    //MSB
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    // p.Y is currentY + 20 after the OSB sub-cells, so subtracting 15 places this
                    // label at currentY + 5 inside the full-height 30-point cell.
                    p.Y = p.Y - 15;
                    p.Width = 50 - cellMargin * 2;
                    _page.Graphics.DrawString("Major Surgical Benefit", txt, p);

                    // Moves below the 30-point header so the first data row starts directly under
                    // it.
                    currentY += 30;
                }



                //Data First Row
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                p.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Top;

                txt.Font = textFont;
                // Each data row reuses the header's X offsets, so the values line up with the
                // header cells above them.
                currentX = marginLeft;

                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                p.X = currentX;
                p.Y = currentY + 3;
                p.Width = 60 - cellMargin * 2;
                p.Height = 10;
                // The date is printed only when it differs from the previous row's date. Because
                // previousDate is not reset at a page break, a date group that continues onto a
                // new page shows no date on its first row there.
                if (previousDate != x.Date)
                {
                    _page.Graphics.DrawString(x.Date.ToString("dd/MM/yyyy"), txt, p);
                }
                currentX += 62;


                p.X = currentX;
                p.Width = 90 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(x.Name, txt, p);
                currentX += 92;

                p.X = currentX;
                p.Width = 20 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(x.Age.ToString(), txt, p);
                currentX += 22;

                //HCB_Non_ICU
                p.X = currentX;
                // Data cells under each benefit group are 30 and 52 points apart, matching the
                // Daily and Yly(Max) header cells, and their values are right-aligned so figures
                // line up on the right edge of each cell.
                p.Width = 30 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                // All money cells use the same CurrencyFormat call with both flags false, so every
                // amount in the table has the same format.
                printText = Helper.CurrencyFormat(x.HcbNonIcuDaily, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 30;

                p.X = currentX;
                p.Width = 50 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.HcbNonIcuYearly, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 52;

                //HCB_ICU
                p.X = currentX;
                p.Width = 30 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.HcbIcuDaily, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 30;

                p.X = currentX;
                p.Width = 50 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.HcbIcuYearly, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 52;

                //DCPB
                p.X = currentX;
                p.Width = 30 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.DcpbDaily, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 30;

                p.X = currentX;
                p.Width = 50 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.DcpbYearly, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 52;

                //OSB
                p.X = currentX;
                p.Width = 30 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.OsbDaily, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 30;

                p.X = currentX;
                p.Width = 50 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.OsbYearly, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 52;

                //MSB
                p.X = currentX;
                p.Width = 50 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.Msb, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 52;

                // The gray separator is drawn 10 points below the row top, running from marginLeft
                // to the end of the MSB column at marginLeft + 556.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentY + 10, currentX, currentY + 10);



                // Each data row takes 12 points: 10 points of text height plus a 2-point gap below
                // the separator.
                currentY = currentY + 12;


                // Breaks the page once fewer than 70 points remain below the row just drawn,
                // leaving room at the bottom for the warning footer.
                if (currentY + 70 >= _page.Height)
                {
                    WarningFooter(viewModel);
                    // The footer is drawn before the page's graphics are compressed and closed,
                    // because nothing can be drawn on a closed page.
                    _page.Graphics.CompressAndClose();

                    isFirstTime = true;
                    // Everything after this call draws on _page, including the redrawn letterhead,
                    // sub-heading and table header.
                    AddPage(_page.Document);

                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);



                    currentY = PAGE_PRINT_START;
                    currentX = marginLeft;

                }
                // Recorded after any page break so the next row compares its date with this row's
                // date.
                previousDate = x.Date;

            }


            // The returned Y is the top of the next free row, below the last separator and on
            // whichever page the table ended.
            return currentY;
        }
        #endregion

        #region EarlyDeathBenefit

        /// <summary>
        /// Continues the report from position y with the early death benefit table, whose three
        /// scenario column groups are headed by the view model's scenario headings. After the rows
        /// it draws the section footer and returns a position 10 points below the last row.
        /// </summary>
        double EarlyDeathBenefit(QuotationReportViewModel viewModel, double y)
        {
            double currentY = y;
            double currentX = marginLeft;
            double thirdColumnEndX = 0;

            // Rough fit check made before anything is drawn, allowing 5 points per item in integer
            // arithmetic. For example, 21 items give 21 * 10 / 2 = 105, so the table moves to a
            // new page if y + 105 exceeds the page height.
            if (currentY + (viewModel.EarlyDeathBenefitItems.Count() * 10 / 2) > _page.Height)
            {
                WarningFooter(viewModel);
                _page.Graphics.CompressAndClose();

                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                currentY = PAGE_PRINT_START;

                currentX = marginLeft;
            }

            // The gap between tables is added even when a new page was just started, and even when
            // there are no items.
            currentY += GAP_BETWEEN_TWO_TABLES;

            //first row text
            Xfinium.Pdf.Graphics.PdfStringAppearanceOptions txt = new Xfinium.Pdf.Graphics.PdfStringAppearanceOptions();
            txt.Brush = blackBrush;
            Xfinium.Pdf.Graphics.PdfStringLayoutOptions p = new Xfinium.Pdf.Graphics.PdfStringLayoutOptions();
            p.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Middle;

            // With no items the loop never runs, so no title or header is drawn, but the footer
            // call below still runs.
            bool isFirstTime = true;

            string printText = string.Empty;

            foreach (EarlyDeathBenefitRecord x in viewModel.EarlyDeathBenefitItems)
            {
                txt.Font = boldTextFont;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Center;
                p.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Top;
                if (isFirstTime)
                {
                    isFirstTime = false;

                    // A 1-point dark bar spans the page width less 20, followed by a 20-point
                    // shaded title band. The title text sits 3 points into the band, and the
                    // column header starts 24 points below the top of the bar.
                    _page.Graphics.DrawRectangle(blueDarkBrush, currentX, currentY, _page.Width - 20, 1, 0);
                    currentY++;
                    DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    currentY += 3;
                    _page.Graphics.DrawString("Early Death Benefit", headerFont, blackBrush, marginLeft, currentY);
                    currentY += 20;


                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 60, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = currentY + 3;
                    p.Width = 60 - cellMargin * 2;
                    p.Height = 30 - cellMargin * 2;
                    _page.Graphics.DrawString("Date", txt, p);
                    currentX += 62;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 20, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 20 - cellMargin * 2;
                    _page.Graphics.DrawString("Age", txt, p);
                    currentX += 22;

                    // Each scenario group has a 118-wide top cell whose height is
                    // GAP_BETWEEN_TWO_TABLES, with Premium and Returns sub-cells (58 wide, 13
                    // tall) 17 points below. Groups start at marginLeft + 84, +204 and +324.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 118, GAP_BETWEEN_TWO_TABLES, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 120 - cellMargin * 2;
                    _page.Graphics.DrawString(viewModel.EarlyDeathScenario1Heading, txt, p);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = p.Y + 17;
                    p.Width = 58 - cellMargin * 2;
                    _page.Graphics.DrawString("Premium", txt, p);
                    currentX += 60;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 58 - cellMargin * 2;
                    _page.Graphics.DrawString("Returns", txt, p);
                    currentX += 60;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 118, GAP_BETWEEN_TWO_TABLES, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    // Returns the label from the sub-cell row (currentY + 20) to the top row
                    // (currentY + 3) for the next scenario heading.
                    p.Y = p.Y - 17;
                    p.Width = 120 - cellMargin * 2;
                    _page.Graphics.DrawString(viewModel.EarlyDeathScenario2Heading, txt, p);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = p.Y + 17;
                    p.Width = 58 - cellMargin * 2;
                    _page.Graphics.DrawString("Premium", txt, p);
                    currentX += 60;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 58 - cellMargin * 2;
                    _page.Graphics.DrawString("Returns", txt, p);
                    currentX += 60;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 118, GAP_BETWEEN_TWO_TABLES, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = p.Y - 17;
                    p.Width = 120 - cellMargin * 2;
                    _page.Graphics.DrawString(viewModel.EarlyDeathScenario3Heading, txt, p);

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Y = p.Y + 17;
                    p.Width = 58 - cellMargin * 2;
                    _page.Graphics.DrawString("Premium", txt, p);
                    currentX += 60;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    p.X = currentX;
                    p.Width = 58 - cellMargin * 2;
                    _page.Graphics.DrawString("Returns", txt, p);


                    // currentX is left at the start of the last Returns cell, marginLeft + 384,
                    // and is used just below.
                    currentY += 30;

                    // The right edge of the last Returns cell, marginLeft + 442. Because the
                    // header always runs before the first row, this is set before any separator
                    // uses it.
                    thirdColumnEndX = currentX + 58;
                }



                //Data First Row
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                p.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Top;

                txt.Font = textFont;
                currentX = marginLeft;

                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                p.X = currentX;
                p.Y = currentY + 3;
                p.Width = 60 - cellMargin * 2;
                p.Height = 10;
                // Unlike the health table, every row prints its date.
                _page.Graphics.DrawString(x.Date.ToString("dd/MM/yyyy"), txt, p);
                currentX += 62;



                p.X = currentX;
                p.Width = 20 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(x.Age.ToString(), txt, p);
                currentX += 22;

                // The six money columns advance 60 points each and draw right-aligned in a 60-wide
                // box; the header sub-cells at the same X are 58 wide.
                p.X = currentX;
                p.Width = 60 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.Scenario1Premium, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 60;

                p.X = currentX;
                p.Width = 60 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.Scenario1Return, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 60;

                p.X = currentX;
                p.Width = 60 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.Scenario2Premium, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 60;

                p.X = currentX;
                p.Width = 60 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.Scenario2Return, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 60;

                p.X = currentX;
                p.Width = 60 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.Scenario3Premium, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 60;

                p.X = currentX;
                p.Width = 60 - cellMargin * 2;
                p.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                printText = Helper.CurrencyFormat(x.Scenario3Return, false, false);
                _page.Graphics.DrawString(printText, txt, p);
                currentX += 58;

                // The separator ends at the right edge of the header rather than at currentX, so
                // its length does not depend on the data cells' advances.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentY + 10, thirdColumnEndX, currentY + 10);


                currentY += 12;


                // Same 70-point bottom reserve as the health table; the header is redrawn on the
                // new page because isFirstTime is reset.
                if (currentY + 70 >= _page.Height)
                {
                    WarningFooter(viewModel);
                    _page.Graphics.CompressAndClose();



                    isFirstTime = true;
                    AddPage(_page.Document);

                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);
                    currentY = PAGE_PRINT_START;
                    currentX = marginLeft;

                }
            }

            // The footer is drawn at the Y just below the last row, on whatever page the table
            // ended.
            EarlyDeathBenefitFooter(viewModel, currentY);


            // Only a fixed 10 points is added after the footer call; the call's result, if any, is
            // not used to advance the position.
            currentY += 10;

            return currentY;
        }


        #endregion
    }
}
