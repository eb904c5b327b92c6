/*
 * Draws the "Other Premium Details" table of a quotation PDF onto the shared `_page` field,
 * followed by a totals row. OtherPremiumDetails starts at the y it is given, draws the title bar
 * and column headers, then one 10-point-high row per record in `viewModel.OtherPremiums`. It
 * breaks to a new page when space runs out, calling WarningFooter, AddPage, PrintLetterHead and
 * PrintSubHeading in that order and redrawing the headers before the next row. It then hands the
 * final y to OtherPremiumFooter, which draws totals taken from the view model. Both methods return
 * the y just below what they drew, so the caller can keep laying out content. The column offsets
 * are repeated in the header, the data rows and the footer, so changing a column width means
 * changing it in all three places.
 */
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;
using System;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        /// <summary>
        /// Returns the y below the table. That is the position after the last row, plus 12 for the
        /// totals row drawn by OtherPremiumFooter.
        /// </summary>
        private double OtherPremiumDetails(QuotationReportViewModel viewModel, double y)
        {
            double yPos = y;
            double xPos = marginLeft;
            // Fixed reserve of 100 points checked before the table starts. For example, with a
            // page height of 842 and y = 760, 760 + 100 = 860 > 842, so the table begins on a new
            // page instead of printing a lone title at the bottom.
            double heightRequired = 100;
            // Set only when a header row is drawn, and used as the right end of each row's divider
            // line; it stays 0 until then.
            double tableXPosEnd = 0;
            if (yPos + heightRequired > _page.Height)
            {
                //Page break is required
                WarningFooter(viewModel);

                // The warning footer is drawn before the current page's graphics are closed so it
                // lands on the old page. Only after that is a new page added and `_page` used for
                // the letterhead.
                _page.Graphics.CompressAndClose();
                AddPage(_page.Document);

                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                // Content on the new page starts below the letterhead and subheading, at
                // PAGE_PRINT_START.
                yPos = PAGE_PRINT_START;
                xPos = marginLeft;
            }

            // The gap is added after the possible page break, so the table always sits
            // GAP_BETWEEN_TWO_TABLES below either the previous content or PAGE_PRINT_START.
            yPos = yPos + GAP_BETWEEN_TWO_TABLES;

            // These two option objects are reused for every cell. Each cell sets its own X, Width
            // and alignment, while Y, Height and Font carry over from the previous cell unless set
            // again.
            PdfStringAppearanceOptions pdfStringOptions = new PdfStringAppearanceOptions();
            pdfStringOptions.Brush = blackBrush;
            PdfStringLayoutOptions pdfStringLayoutOptions = new PdfStringLayoutOptions();
            pdfStringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            // Controls whether the title and column headers are drawn before the current record.
            // It is set back to true after a page break so the headers repeat on each new page. If
            // OtherPremiums is empty, no headers or rows are drawn, but the totals row is still
            // drawn.
            bool firstTime = true;

            //Other Premium Details Table
            int rowNo = 0;
            string amount = string.Empty;
            foreach (QuotationReportOtherPremiumRecord record in viewModel.OtherPremiums)
            {
                // Counts across page breaks and is never reset, so serial numbers continue on the
                // next page.
                rowNo++;
                pdfStringOptions.Font = boldTextFont;
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                if (firstTime)
                {
                    firstTime = false;

                    pdfStringOptions.Font = boldTextFont;
                    pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;
                    pdfStringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;

                    //Other Premium Details Heading
                    _page.Graphics.DrawRectangle(blueDarkBrush, xPos, yPos, _page.Width - 58, 1, 0);
                    yPos++;

                    // Title bar 20 points high. The title text starts 3 points down, and yPos ends
                    // 23 points below the bar's top before the column headers begin.
                    DrawRectangle(_page, blueLightBrush, blackPen, xPos, yPos, _page.Width - 58, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    yPos = yPos + 3;

                    // The title is placed at a fixed x of 10, independent of xPos.
                    _page.Graphics.DrawString("Other Premium Details", headerFont, blackBrush, 10, yPos);
                    yPos = yPos + 20;

                    // Each header cell is a rectangle of width w. The next column starts at xPos +
                    // w + 2, leaving a 2-point gap, and its text is inset by cellMargin on each
                    // side, e.g. 20 - 2*cellMargin for S.No.
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 20, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //S.No
                    pdfStringLayoutOptions.X = xPos;
                    // Y and Height are set once here because all header cells share one
                    // 30-point-high row.
                    pdfStringLayoutOptions.Y = yPos + 3;
                    pdfStringLayoutOptions.Width = (20 - cellMargin - cellMargin);
                    pdfStringLayoutOptions.Height = 30;
                    _page.Graphics.DrawString("S.No", pdfStringOptions, pdfStringLayoutOptions);

                    xPos = xPos + 22;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 60, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Doc
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (60 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("Doc", pdfStringOptions, pdfStringLayoutOptions);


                    xPos = xPos + 62;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 25, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Plan
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (25 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("Plan", pdfStringOptions, pdfStringLayoutOptions);

                    xPos = xPos + 27;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 25, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Term
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (25 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("Term", pdfStringOptions, pdfStringLayoutOptions);


                    xPos = xPos + 27;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 25, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //PPT
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (25 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("PPT", pdfStringOptions, pdfStringLayoutOptions);


                    xPos = xPos + 27;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 60, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Sum Assured
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (60 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("Sum Assured", pdfStringOptions, pdfStringLayoutOptions);

                    xPos = xPos + 62;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Daily
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("Daily", pdfStringOptions, pdfStringLayoutOptions);

                    xPos = xPos + 52;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Yearly 
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("Yly", pdfStringOptions, pdfStringLayoutOptions);

                    xPos = xPos + 52;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Half Yearly
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("Hly", pdfStringOptions, pdfStringLayoutOptions);

                    xPos = xPos + 52;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Quarterly
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("Qly", pdfStringOptions, pdfStringLayoutOptions);

                    xPos = xPos + 52;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //SSS/Monthly Ecs
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("SSS/MlyEcs", pdfStringOptions, pdfStringLayoutOptions);


                    xPos = xPos + 52;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, yPos, 50, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Single
                    pdfStringLayoutOptions.X = xPos;
                    pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                    _page.Graphics.DrawString("Single", pdfStringOptions, pdfStringLayoutOptions);

                    // The data rows start directly below the 30-point header row.
                    yPos = yPos + 30;

                    // Right edge of the last column. The offsets 22+62+27+27+27+62+52*5 = 487 put
                    // Single at marginLeft + 487, so the edge is marginLeft + 537.
                    tableXPosEnd = xPos + 50;
                }


                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                pdfStringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
                // Data rows use the regular text font with top alignment, unlike the bold, centred
                // headers.
                pdfStringOptions.Font = textFont;

                // Each row restarts at the left margin and steps through the same offsets as the
                // header, so its values line up under the headings.
                xPos = marginLeft;

                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Y = yPos + 3;
                pdfStringLayoutOptions.Width = (20 - cellMargin - cellMargin);
                // Row text is 10 points high; the divider is drawn at +10 and the next row starts
                // 12 below.
                pdfStringLayoutOptions.Height = 10;
                _page.Graphics.DrawString(rowNo.ToString(), pdfStringOptions, pdfStringLayoutOptions); //S.No

                xPos = xPos + 22;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (60 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // The "/" in a custom .NET date format is the current culture's date separator, so
                // the output is day, month, year with that separator.
                _page.Graphics.DrawString(record.Doc.ToString("dd/MM/yyyy"), pdfStringOptions, pdfStringLayoutOptions); //Doc

                xPos = xPos + 62;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (25 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;

                // The plan number is printed only when PdfPlanDetails is on; otherwise the column
                // stays in place but is left blank.
                if (viewModel.QuotationSetting.PdfPlanDetails)
                {
                    _page.Graphics.DrawString(record.PlanNo, pdfStringOptions, pdfStringLayoutOptions); //Plan
                }

                xPos = xPos + 27;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (25 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(record.Term.ToString(), pdfStringOptions, pdfStringLayoutOptions); //Term

                xPos = xPos + 27;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (25 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(record.Ppt.ToString(), pdfStringOptions, pdfStringLayoutOptions); //Ppt

                xPos = xPos + 27;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (60 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // Amounts are right-aligned in their cells so the digits line up down the column.
                amount = Helper.CurrencyFormat(record.Sa, false, false);
                _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Sum Assured

                xPos = xPos + 62;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;

                // Daily is derived from the yearly premium divided by 365 and rounded to a whole
                // number, e.g. Yly = 36500 gives 100. A yearly value of zero or less leaves the
                // Daily cell blank.
                if (record.Yly > 0)
                {
                    amount = Helper.CurrencyFormat(Math.Round(record.Yly / 365, 0), false, false);
                }
                else
                {
                    amount = string.Empty;
                }
                _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Daily
                

                xPos = xPos + 52;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // Unlike Daily, the yearly amount is printed even when it is zero.
                amount = Helper.CurrencyFormat(record.Yly, false, false);
                _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Yearly

                xPos = xPos + 52;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                amount = Helper.CurrencyFormat(record.Hly, false, false);
                _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Half Yearly

                xPos = xPos + 52;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                amount = Helper.CurrencyFormat(record.Qly, false, false);
                _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Quarterly

                xPos = xPos + 52;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                amount = Helper.CurrencyFormat(record.MlyEcs, false, false);
                // The Monthly ECS amount gets a trailing "*" when the record's Mly equals its
                // MlyEcs.
                if (record.Mly == record.MlyEcs)
                {
                    amount = amount + "*";
                }
                _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Monthly Ecs

                xPos = xPos + 52;
                pdfStringLayoutOptions.X = xPos;
                pdfStringLayoutOptions.Width = (50 - cellMargin - cellMargin);
                pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
                amount = Helper.CurrencyFormat(record.Single, false, false);
                _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Single

                // Light-gray divider under the row, from the left margin to the right edge saved
                // when the header was last drawn.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, yPos + 10, tableXPosEnd, yPos + 10);
                yPos = yPos + 12;

                // Breaks when fewer than 70 points remain below yPos, e.g. height 842 and yPos 772
                // gives 842 >= 842. The check also runs after the last record, so the totals row
                // can start a new page without column headers.
                if (yPos + 70 >= _page.Height)
                {
                    //Page full, print the warning footer before moving on
                    WarningFooter(viewModel);
                    firstTime = true;

                    //Close this page and continue on another page
                    _page.Graphics.CompressAndClose();
                    AddPage(_page.Document);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);
                    yPos = PAGE_PRINT_START;
                    xPos = marginLeft;
                }
            }

            // The footer's returned y is not used; adding 12 here covers its 10-point row plus a
            // 2-point gap.
            OtherPremiumFooter(viewModel, yPos);
            yPos = yPos + 12;


            return yPos;
        }

        /// <summary>
        /// Draws one 10-point-high totals row at currentY and returns currentY + 10. The cells are
        /// 2 points wider than the data columns (22, 62, 27, ...), so they touch with no gaps,
        /// except Single, which is 50. The row starts at a fixed x of 10, and the totals come from
        /// precomputed view-model properties rather than from summing the drawn rows.
        /// </summary>
        private double OtherPremiumFooter(QuotationReportViewModel viewModel, double currentY)
        {
            //Other Premium Details Table
            PdfStringAppearanceOptions pdfStringOptions = new PdfStringAppearanceOptions();
            pdfStringOptions.Brush = blackBrush;
            PdfStringLayoutOptions pdfStringLayoutOptions = new PdfStringLayoutOptions();
            pdfStringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Middle;

            pdfStringOptions.Font = boldTextFont;
            pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Center;

            pdfStringLayoutOptions.VerticalAlign = PdfStringVerticalAlign.Top;
            double xPos = 10;
            string amount = string.Empty;
            // With a border of 1 on each side, the text width in each amount cell is 48 inside a
            // 50-point column.
            double tblBorder = 1;


            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 22, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //S.No
            xPos = xPos + 22;
            // "Total" is centred, in bold, within a 60-point span starting at the Doc cell.
            pdfStringLayoutOptions.X = xPos;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 62, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Doc
            pdfStringLayoutOptions.Width = 60;
            // Y is set once, so all totals in this row share the same baseline offset of 3 points.
            pdfStringLayoutOptions.Y = currentY + 3;
            _page.Graphics.DrawString("Total", pdfStringOptions, pdfStringLayoutOptions);

            xPos = xPos + 62;
            // The Plan, Term, PPT and Sum Assured cells are drawn empty to keep the band
            // continuous under those columns.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 27, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Plan           
            xPos = xPos + 27;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 27, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Term
            xPos = xPos + 27;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 27, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //PPT
            xPos = xPos + 27;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 62, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Sum Assured

            xPos = xPos + 62;
            // The Daily total is taken from OtherPremiumDailyTotal, not recomputed from the
            // rounded per-row daily values, so it may differ from their sum.
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 52, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Daily                     
            pdfStringLayoutOptions.X = xPos;
            pdfStringLayoutOptions.Width = (50 - tblBorder - tblBorder);
            pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            amount = Helper.CurrencyFormat(viewModel.OtherPremiumDailyTotal, false, false);
            _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions);

            xPos = xPos + 52;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 52, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Yearly
            pdfStringLayoutOptions.X = xPos;
            pdfStringLayoutOptions.Width = (50 - tblBorder - tblBorder);
            pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            amount = Helper.CurrencyFormat(viewModel.OtherPremiumYlyTotal, false, false);
            _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Yearly

            xPos = xPos + 52;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 52, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Half Yearly
            pdfStringLayoutOptions.X = xPos;
            pdfStringLayoutOptions.Width = (50 - tblBorder - tblBorder);
            pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            amount = Helper.CurrencyFormat(viewModel.OtherPremiumHlyTotal, false, false);
            _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Half Yearly

            xPos = xPos + 52;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 52, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Quarterly
            pdfStringLayoutOptions.X = xPos;
            pdfStringLayoutOptions.Width = (50 - tblBorder - tblBorder);
            pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            amount = Helper.CurrencyFormat(viewModel.OtherPremiumQlyTotal, false, false);
            _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Quarterly

            xPos = xPos + 52;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 52, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Monthly Ecs
            pdfStringLayoutOptions.X = xPos;
            pdfStringLayoutOptions.Width = (50 - tblBorder - tblBorder);
            pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // Unlike the data rows, the Monthly ECS total gets no "*" marker.
            amount = Helper.CurrencyFormat(viewModel.OtherPremiumMlyEcsTotal, false, false);
            _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Monthly Ecs

            xPos = xPos + 52;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xPos, currentY, 50, 10, 0, viewModel.QuotationSetting.PrinterFriendlyPdf); //Single
            pdfStringLayoutOptions.X = xPos;
            pdfStringLayoutOptions.Width = (50 - tblBorder - tblBorder);
            pdfStringLayoutOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            amount = Helper.CurrencyFormat(viewModel.OtherPremiumSingleTotal, false, false);
            _page.Graphics.DrawString(amount, pdfStringOptions, pdfStringLayoutOptions); //Single

            // Moves y to just below the 10-point totals row so the caller can continue under it.
            currentY = currentY + 10;

            return currentY;
        }
    }
}
