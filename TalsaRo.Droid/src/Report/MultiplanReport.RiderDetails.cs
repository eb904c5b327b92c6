/*
 * Draws the rider-details table of a multi-plan quotation PDF, together with the subheading band
 * used on continuation pages and two footer bands. The methods share the page being written
 * (_page), its fonts, brushes and pens, and hand a running vertical position back and forth as a
 * double. PrintRiderDetails walks every policy detail and each of its riders, writing a column
 * header once and then one row per rider. When a page fills up it starts a new page with the
 * letterhead and PrintSubHeading, and it finishes with RiderDetailFooter. PlanDetailFooter writes
 * a totals row and any plan remarks; both footers place their cells at hard-coded offsets, so a
 * column width changed elsewhere must be changed here too.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.ViewModels;
using MvvmCross;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        /// <summary>
        /// Returns the y position just below the rider footer, which is 12 points under its band.
        /// If no policy has riders, no header or rows are drawn, but the footer band still is.
        /// </summary>
        double PrintRiderDetails(double startingPoint, QuotationReportViewModel viewModel)
        {
            // The table starts one table gap below the caller's position and at the left margin.
            double currentY = startingPoint + GAP_BETWEEN_TWO_TABLES;
            double currentX = marginLeft;

            // These two option objects are reused for every cell, so each cell must set any font,
            // alignment, X or width that differs from the cell before it.
            PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions();
            stringAppearanceOptions.Brush = blackBrush;

            PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
            stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;
            // The header is drawn lazily when the first rider is found, and again after each page
            // break. This keeps a rider-less quotation from getting an empty table.
            bool printHeader = true;
            // index counts policy details, not riders. Every rider of the third policy shows "3",
            // and a policy without riders still uses up a number.
            int index = 0;
            string value = string.Empty;

            foreach (PolicyDetail policyDetail in viewModel.PolicyDetails)
            {
                // Incremented before the rider loop, so numbering is 1-based.
                index++;
                stringAppearanceOptions.Font = boldTextFont;
                stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                foreach (var rider in policyDetail.Riders)
                {
                    if (printHeader)
                    {
                        printHeader = false;
                        stringAppearanceOptions.Font = boldTextFont;
                        stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                        stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                        // Title band spanning the page width less 20 points; its text is placed at
                        // a fixed x of 10, 3 points down.
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        currentY += 3;
                        _page.Graphics.DrawString("Rider Details", headerFont, blackBrush, 10, currentY);
                        currentY += 20;

                        // Column header cells are 30 tall. The widths are 20, 90, 90, 25, 25, 50
                        // and 50, and each cell's x advances by its width plus 2, leaving a
                        // 2-point white gap. The first row's cells therefore start at
                        // marginLeft+0, +22, +114, +206, +233, +260 and +312.
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 20, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        stringLayoutOptions.X = currentX;
                        stringLayoutOptions.Y = currentY + 3;
                        // Text width is the cell width less cellMargin on each side, while X stays
                        // at the cell's left edge.
                        stringLayoutOptions.Width = 20 - (cellMargin) * 2;
                        stringLayoutOptions.Height = 30;
                        _page.Graphics.DrawString("Plan S.No", stringAppearanceOptions, stringLayoutOptions);
                        currentX += 22;

                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 90, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        stringLayoutOptions.X = currentX;
                        stringLayoutOptions.Width = 90 - (cellMargin) * 2;
                        _page.Graphics.DrawString("Holder", stringAppearanceOptions, stringLayoutOptions);
                        currentX += 92;

                        //rider name
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 90, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        stringLayoutOptions.X = currentX;
                        stringLayoutOptions.Width = 90 - (cellMargin) * 2;
                        _page.Graphics.DrawString("Rider Name", stringAppearanceOptions, stringLayoutOptions);
                        currentX += 92;

                        //term
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 25, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        stringLayoutOptions.X = currentX;
                        stringLayoutOptions.Width = 25 - (cellMargin) * 2;
                        _page.Graphics.DrawString("Term", stringAppearanceOptions, stringLayoutOptions);
                        currentX += 27;

                        //PPT
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 25, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        stringLayoutOptions.X = currentX;
                        stringLayoutOptions.Width = 25 - (cellMargin) * 2;
                        _page.Graphics.DrawString("PPT", stringAppearanceOptions, stringLayoutOptions);
                        currentX += 27;

                        //Sum Assured
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        stringLayoutOptions.X = currentX;
                        stringLayoutOptions.Width = 50 - (cellMargin) * 2;
                        _page.Graphics.DrawString("Sum Assured", stringAppearanceOptions, stringLayoutOptions);
                        currentX += 52;

                        //Premium
                        DrawRectangle(_page, blueLightBrush, WHITE_PEN, currentX, currentY, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        stringLayoutOptions.X = currentX;
                        stringLayoutOptions.Width = 50 - (cellMargin) * 2;
                        _page.Graphics.DrawString("Premium", stringAppearanceOptions, stringLayoutOptions);

                        // Moves below the 30-point header cells so the first data row starts under
                        // them.
                        currentY += 30;
                    }

                    // Data rows are top-aligned in a 10-point-high box; each cell then sets its
                    // own horizontal alignment.
                    stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;

                    stringAppearanceOptions.Font = textFont;
                    // Resetting x per row is needed because the previous row, or the header, left
                    // currentX at the right end of the table.
                    currentX = marginLeft;
                    stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    stringLayoutOptions.X = currentX;
                    stringLayoutOptions.Y = currentY + 3;
                    stringLayoutOptions.Width = 20 - (cellMargin) * 2;
                    stringLayoutOptions.Height = 10;
                    // The serial column is right-aligned, while the text and count columns that
                    // follow are left-aligned.
                    _page.Graphics.DrawString(index.ToString(), stringAppearanceOptions, stringLayoutOptions);
                    currentX += 22;
                 

                    stringLayoutOptions.X = currentX;
                    stringLayoutOptions.Width = 90 - (cellMargin) * 2;
                    stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(rider.Member.Name, stringAppearanceOptions, stringLayoutOptions);
                    currentX += 92;
                    
                    //rider name
                    stringLayoutOptions.X = currentX;
                    stringLayoutOptions.Width = 90 - (cellMargin) * 2;
                    stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(rider.Rider.Name, stringAppearanceOptions, stringLayoutOptions);
                    currentX += 92;
                  
                    //trem
                    stringLayoutOptions.X = currentX;
                    stringLayoutOptions.Width = 25 - (cellMargin) * 2;
                    stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(rider.Term.ToString(), stringAppearanceOptions, stringLayoutOptions);
                    currentX += 27;

                    //ppt
                    stringLayoutOptions.X = currentX;
                    stringLayoutOptions.Width = 25 - (cellMargin) * 2;
                    stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    _page.Graphics.DrawString(rider.Ppt.ToString(), stringAppearanceOptions, stringLayoutOptions);
                    currentX += 27;

                    //Sum Assured
                    stringLayoutOptions.X = currentX;
                    stringLayoutOptions.Width = 50 - (cellMargin) * 2;
                    stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    // Amounts are right-aligned so their digits line up across rows.
                    value = TalsaRo.Core.Helpers.Helper.CurrencyFormat(rider.Sa);
                    _page.Graphics.DrawString(value, stringAppearanceOptions, stringLayoutOptions);
                    currentX += 52;

                    //Premium
                    stringLayoutOptions.X = currentX;
                    stringLayoutOptions.Width = 50 - (cellMargin) * 2;
                    stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    // The premium is calculated when the row is drawn, from the rider definition,
                    // the policy detail, the rider entry and the policy's Doc value.
                    value = TalsaRo.Core.Helpers.Helper.CurrencyFormat(rider.Rider.Premium(policyDetail, rider, policyDetail.Doc));
                    _page.Graphics.DrawString(value, stringAppearanceOptions, stringLayoutOptions);
                    // The last step is 50 rather than 52, so currentX ends at the table's right
                    // edge and the separator line below stops there.
                    currentX += 50;

                    // A light rule 10 points under the row's top, then 12 points of advance, gives
                    // each row a 10-point text box plus a 2-point gap.
                    _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentY + 10, currentX, currentY + 10);
                    currentY += 12;
                    // A break happens once fewer than 70 points remain below the next row. For
                    // example, on an 842-point-high page, a row that leaves currentY at 772
                    // triggers it. The space left over holds at least the footer and its trailing
                    // gap.
                    if (currentY + 70 >= _page.Height)
                    {
                        printHeader = true;
                        // The current page's graphics are compressed and closed before the next
                        // page is added; later drawing calls go through _page again.
                        _page.Graphics.CompressAndClose();
                        AddPage(_page.Document);
                        PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        PrintSubHeading(viewModel);
                        // Continuation pages repeat the letterhead and subheading, then resume at
                        // the fixed PAGE_PRINT_START. printHeader is set so the column header is
                        // redrawn before the next rider.
                        currentY = PAGE_PRINT_START;
                        currentX = marginLeft;
                    }
                }
            }

            // The footer is drawn wherever the last row ended; there is no page-space check before
            // it.
            currentY = RiderDetailFooter(viewModel, currentY);
            currentY += 12;
            return currentY;
        }

        /// <summary>
        /// Draws a full-width band from y 102 to 152 holding the holder's print name and age. A
        /// darker box at the right, 100 wide and 60 tall, holds the quotation number. The constant
        /// 10 held in currentY is passed as the x coordinate of the name and age text. The method
        /// always returns 162, the bottom of the number box.
        /// </summary>
        double PrintSubHeading(QuotationReportViewModel viewModel)
        {
            double currentY = 10;
            DrawRectangle(_page, blueMedBrush, blackPen, 0, 102, _page.Width, 50, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            _page.Graphics.DrawString(viewModel.Holder.PrintName, headerFont, blackBrush, currentY, 105);
            // The age is computed relative to the quotation's date, not the current date.
            _page.Graphics.DrawString("Age " + viewModel.Holder.Age(viewModel.Date).ToString(), boldTextFont, blackBrush, currentY, 125);

            DrawRectangle(_page, blueDarkBrush, blackPen,  _page.Width - 110, 102, 100, 60, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions();
            stringAppearanceOptions.Brush = blackBrush;
            stringAppearanceOptions.Font = headerFont;

            PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
            stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
            stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;            
            // The number text is centred in a 95 by 55 area inside the 100 by 60 box, which leaves
            // a small right and bottom inset.
            stringLayoutOptions.X = _page.Width - 110;
            stringLayoutOptions.Y = 102;
            stringLayoutOptions.Width = 95;
            stringLayoutOptions.Height = 55;
            _page.Graphics.DrawString("No : " + viewModel.No, stringAppearanceOptions, stringLayoutOptions);
            return 162;
        }

        /// <summary>
        /// Draws a 10-point totals band across the page at currentY, then lists remark lines from
        /// every plan. It returns the y of the last remark line, or 2 points above the band's
        /// bottom when there are no remarks.
        /// </summary>
        double PlanDetailFooter(QuotationReportViewModel viewModel, double currentY)
        {
            PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions();
            stringAppearanceOptions.Brush = blackBrush;

            PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
            stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            stringAppearanceOptions.Font = boldTextFont;
            stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
            stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;

            double currentX = 10;

            DrawRectangle(_page, blueLightBrush, blackPen, currentX, currentY, _page.Width - 20, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

            // "Total" sits at x 34, in a 60-wide centred box.
            currentX += 24;
            //Total
            stringLayoutOptions.X = currentX;
            stringLayoutOptions.Y = currentY + 2;
            stringLayoutOptions.Width = 60;
            _page.Graphics.DrawString("Total", stringAppearanceOptions, stringLayoutOptions);
            string value = string.Empty;
            double gap = 1;

            // These steps skip over columns with no totals. x goes 34, 96, 123, 215, 242, 269,
            // 296, so the sum-assured total starts at 296.
            currentX += 62;
            currentX += 27;
            currentX += 92;
            currentX += 27;
            currentX += 27;
            currentX += 27;

            //sum Assured
            stringLayoutOptions.X = currentX;
            // Totals use a 1-point gap instead of cellMargin, so each text box is 2 points
            // narrower than its column. The next columns follow at x 348, 400 and 452.
            stringLayoutOptions.Width = 50 - gap * 2;
            stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            value = TalsaRo.Core.Helpers.Helper.CurrencyFormat(viewModel.CoverPageTotalSa);
            _page.Graphics.DrawString(value, stringAppearanceOptions, stringLayoutOptions);
            currentX += 52;

            //accident sum Assured
            stringLayoutOptions.X = currentX;
            stringLayoutOptions.Width = 50 - gap * 2;
            stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            value = TalsaRo.Core.Helpers.Helper.CurrencyFormat(viewModel.CoverPageTotalAccidentSa);
            _page.Graphics.DrawString(value, stringAppearanceOptions, stringLayoutOptions);
            currentX += 52;

            //Premium
            stringLayoutOptions.X = currentX;
            stringLayoutOptions.Width = 50 - gap * 2;
            stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            value = TalsaRo.Core.Helpers.Helper.CurrencyFormat(viewModel.CoverPageTotalPremium);
            _page.Graphics.DrawString(value, stringAppearanceOptions, stringLayoutOptions);
            currentX += 52;

            //Service Tax            
            stringLayoutOptions.X = currentX;
            stringLayoutOptions.Width = 40 - gap * 2;
            stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            value = TalsaRo.Core.Helpers.Helper.CurrencyFormat(viewModel.CoverPageTotalServiceTax);
            _page.Graphics.DrawString(value, stringAppearanceOptions, stringLayoutOptions);
            // After service tax at 452 (38 wide), x moves to 494 and then skips a 32-point column,
            // so maturity is drawn at 526 in a 58-wide box.
            currentX += 42;

            currentX += 32;
            //Maturity
            stringLayoutOptions.X = currentX;
            stringLayoutOptions.Width = 60 - gap * 2;
            stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            value = TalsaRo.Core.Helpers.Helper.CurrencyFormat(viewModel.CoverPageTotalMaturityAmount);
            _page.Graphics.DrawString(value, stringAppearanceOptions, stringLayoutOptions);


            // Remarks start 12 points below the band's top, which is 2 points under its 10-point
            // height.
            currentY += 12;

            // Remarks are collected first so that the font and layout are switched only when at
            // least one exists. Policy details whose Plan is null add nothing.
            List<string> strings = new List<string>();
            foreach (PolicyDetail policyDetail in viewModel.PolicyDetails)
            {
                if (policyDetail.Plan != null)
                {
                    foreach (string s in policyDetail.Plan.PresentationRemark(policyDetail))
                    {
                        strings.Add(s);
                    }
                }
            }
            if (strings.Count > 0)
            {
                stringAppearanceOptions.Font = textFont;
                stringLayoutOptions.X = 10;
                stringLayoutOptions.Width = _page.Width - 20;
                stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;

                // Each remark gets its own 10-point line at full page width less 20, starting 2
                // points further down.
                currentY += 2;
                foreach (string r in strings)
                {
                    stringLayoutOptions.Y = currentY;
                    _page.Graphics.DrawString(r, stringAppearanceOptions, stringLayoutOptions);
                    currentY += 10;
                }
            }

            // Subtracting 10 undoes the last line's advance, so the caller gets the top of the
            // last remark line. With no remarks it gets currentY + 2, which is 2 points above the
            // band's bottom.
            currentY -= 10;
            return currentY;
        }

        /// <summary>
        /// Draws a plain 10-point band under the rider table, with no text, and returns the y just
        /// below it.
        /// </summary>
        double RiderDetailFooter(QuotationReportViewModel viewModel, double currentY)
        {
            PdfStringAppearanceOptions stringAppearanceOptions = new PdfStringAppearanceOptions();
            stringAppearanceOptions.Brush = blackBrush;

            PdfStringLayoutOptions stringLayoutOptions = new PdfStringLayoutOptions();
            stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            stringAppearanceOptions.Font = boldTextFont;
            stringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
            stringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;

            // The offsets repeat the rider column steps from a left edge of 10:
            // 10+22+92+92+27+27+52+50 = 372. The band is then 362 wide, from 10 to 372, matching
            // the separator lines in PrintRiderDetails when marginLeft is 10.
            double currentX = 10;
            currentX += 22;
            currentX += 92;
            currentX += 92;
            currentX += 27;
            currentX += 27;
            currentX += 52;
            currentX += 50;
            DrawRectangle(_page, blueLightBrush, blackPen, 10, currentY, currentX - 10, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            currentY += 10;
            return currentY;
        }
    }
}
