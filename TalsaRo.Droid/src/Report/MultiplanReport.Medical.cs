/*
 * Draws sections of a multi-page PDF quotation report with Xfinium.Pdf: a medical-report table, a
 * paid-up benefit section with a survival-benefit table, and helpers for page breaks, footers, an
 * appended brochure and the plan title. The drawing methods share the current page through _page
 * and pass a vertical cursor along: each takes a y position, draws downward, and returns the y
 * where the next section should start. When content would run into the bottom of a page, they draw
 * the warning footer, close the page's graphics, add a fresh page with AddPage, redraw the
 * letterhead and subheading, and resume at PAGE_PRINT_START. Table columns are placed by stepping
 * x by each cell's width plus a 2-point gap.
 */
using System;
using System.IO;
using System.Reflection;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.ViewModels;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.FormattedContent;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        /// <summary>
        /// Draws the medical table: a title band, a row of six column headers, then up to two rows,
        /// one for the non-health sum and one for the health sum. A row is drawn only when its sum
        /// is above zero. Returns the y below the last row, or PAGE_PRINT_START if a trailing page
        /// break happened.
        /// </summary>
        private double MedicalReport(QuotationReportViewModel viewModel, double y)
        {
            double lastTableYaxis = y;
            double xAxis = marginLeft;
            // highHeight is the space the whole table is expected to need. The table moves to a
            // new page only if that much space is not left below y. paraDrawHeight is the height
            // of each data row's text box.
            double highHeight = 90;
            double paraDrawHeight = 30;

            if (viewModel.NonHealthSuc > 0 && viewModel.HealthSuc > 0)
            {
                highHeight = 120;
            }
            // This check runs after the two-row check, so a sum of 40,000,000 or more gives 180
            // even when only one row is drawn. In that case each row also gets a 60-high text box.
            if (viewModel.NonHealthSuc >= 40000000 || viewModel.HealthSuc >= 40000000)
            {
                paraDrawHeight = 60;
                highHeight = 180;
            }
            double medicalRepotDescrptionBoundaryPoint = 0;
            // The page break here happens before anything of the table is drawn, so no
            // "..continued" marker is needed. The footer must be drawn before CompressAndClose,
            // because AddPage then replaces _page.
            if (lastTableYaxis + highHeight > _page.Height)
            {
                WarningFooter(viewModel);

                _page.Graphics.CompressAndClose();
                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                lastTableYaxis = PAGE_PRINT_START;
                xAxis = marginLeft;
            }

            lastTableYaxis += GAP_BETWEEN_TWO_TABLES;
            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();
            appearance.Brush = blackBrush;

            PdfStringLayoutOptions para = new PdfStringLayoutOptions();
            para.VerticalAlign = PdfStringVerticalAlign.Center;


            appearance.Font = boldTextFont;
            para.HorizontalAlign = PdfStringHorizontalAlign.Center;
            para.VerticalAlign = PdfStringVerticalAlign.Top;

            // The table starts with a 1-point dark rule and a 20-high light band under it. The
            // title is written 3 points into the band, and the cursor then moves past it to the
            // header row.
            _page.Graphics.DrawRectangle(blueDarkBrush, xAxis, lastTableYaxis, _page.Width - 20, 1, 0);
            lastTableYaxis++;
            DrawRectangle(_page, blueLightBrush, blackPen, xAxis, lastTableYaxis, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            lastTableYaxis += 3;
            _page.Graphics.DrawString("Special Medical Report", this.headerFont, blackBrush, marginLeft, lastTableYaxis);
            lastTableYaxis += 20;

            appearance.Font = boldTextFont;
            para.HorizontalAlign = PdfStringHorizontalAlign.Center;
            para.VerticalAlign = PdfStringVerticalAlign.Top;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xAxis, lastTableYaxis, 22, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            para.X = xAxis;
            // para.Y is set once here and is kept for all six header labels. Each label cell below
            // changes only para.X and para.Width, so every label shares the same top line.
            para.Y = lastTableYaxis + 3;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xAxis, lastTableYaxis, 120, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            para.X = xAxis;
            para.Width = 120 - cellMargin * 2;
            _page.Graphics.DrawString("Holder Name", appearance, para);

            // Column x offsets from marginLeft come out as 0, 122, 199, 271, 373 and 475, for
            // widths 120, 75, 70, 100, 100 and 100 with a 2-point gap after each.
            xAxis += 122;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xAxis, lastTableYaxis, 75, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            para.X = xAxis;
            para.Width = 75 - cellMargin * 2;
            _page.Graphics.DrawString("Type", appearance, para);

            xAxis += 77;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xAxis, lastTableYaxis, 70, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            para.X = xAxis;
            para.Width = 70 - cellMargin * 2;
            _page.Graphics.DrawString("SUC", appearance, para);

            xAxis += 72;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xAxis, lastTableYaxis, 100, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            para.X = xAxis;
            para.Width = 100 - cellMargin * 2;
            _page.Graphics.DrawString("General", appearance, para);

            xAxis += 102;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xAxis, lastTableYaxis, 100, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            para.X = xAxis;
            para.Width = 100 - cellMargin * 2;
            _page.Graphics.DrawString("Non Medical Special", appearance, para);

            xAxis += 102;
            DrawRectangle(_page, blueLightBrush, WHITE_PEN, xAxis, lastTableYaxis, 100, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            para.X = xAxis;
            para.Width = 100 - cellMargin * 2;
            _page.Graphics.DrawString("Non Medical Professional", appearance, para);

            lastTableYaxis += 30;
            // This is the table's right edge. With the offsets above it is marginLeft + 475 + 100
            // = marginLeft + 575, and both row separators end here.
            medicalRepotDescrptionBoundaryPoint = xAxis + 100;

            para.HorizontalAlign = PdfStringHorizontalAlign.Left;
            para.VerticalAlign = PdfStringVerticalAlign.Top;
            appearance.Font = this.textFont;
            xAxis = marginLeft;
            // Non-health row. Holder name and type are left-aligned and the sum is right-aligned,
            // all in 10-high string boxes. The three report texts are drawn as formatted content,
            // so they can wrap within a 100-wide box of paraDrawHeight.
            if (viewModel.NonHealthSuc > 0)
            {
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                para.X = xAxis;
                para.Y = lastTableYaxis + 3;
                para.Width = 120 - cellMargin * 2;
                para.Height = 10;
                _page.Graphics.DrawString(viewModel.Holder.PrintName, appearance, para);

                xAxis += 122;
                para.X = xAxis;
                para.Width = 75 - cellMargin * 2;
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString("Non-Health", appearance, para);

                xAxis += 77;
                para.HorizontalAlign = PdfStringHorizontalAlign.Right;
                para.X = xAxis;
                para.Width = 70 - cellMargin * 2;
                para.Height = 10;
                // The sum is printed with the default ToString, not with Helper.CurrencyFormat as
                // the amounts in the paid-up section are.
                _page.Graphics.DrawString(viewModel.NonHealthSuc.ToString(), appearance, para);

                xAxis += 72;
                para.X = xAxis;
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                var healthParagraph = new PdfFormattedParagraph();
                healthParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // The "General" column of this row shows MedicalReportOthers. The health row shows
                // MedicalReportHealth in that position instead.
                healthParagraph.Blocks.Add(new PdfFormattedTextBlock(viewModel.MedicalReportOthers, this.textFont));
                var postContent = new PdfFormattedContent();
                postContent.Paragraphs.Add(healthParagraph);
                _page.Graphics.DrawFormattedContent(postContent, xAxis, lastTableYaxis + 3, 100, paraDrawHeight);

                xAxis += 102;
                para.X = xAxis;
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                var specialParagraph = new PdfFormattedParagraph();
                specialParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
                specialParagraph.Blocks.Add(new PdfFormattedTextBlock(viewModel.MedicalReportSpecial, this.textFont));
                var specialPostContent = new PdfFormattedContent();
                specialPostContent.Paragraphs.Add(specialParagraph);
                _page.Graphics.DrawFormattedContent(specialPostContent, xAxis, lastTableYaxis + 3, 100, paraDrawHeight);

                xAxis += 102;
                para.X = xAxis;
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                var postMedicalProfessionalParagrpah = new PdfFormattedParagraph();
                postMedicalProfessionalParagrpah.HorizontalAlign = PdfStringHorizontalAlign.Left;
                postMedicalProfessionalParagrpah.Blocks.Add(new PdfFormattedTextBlock(viewModel.MedicalReportProfessional, this.textFont));
                var postMedicalProfessionalContent = new PdfFormattedContent();
                postMedicalProfessionalContent.Paragraphs.Add(postMedicalProfessionalParagrpah);
                _page.Graphics.DrawFormattedContent(postMedicalProfessionalContent, xAxis, lastTableYaxis + 3, 100, paraDrawHeight);

                // A light separator is drawn at the bottom of the row's text box. The cursor moves
                // on by paraDrawHeight + 2, and xAxis is reset so the health row starts again at
                // the left margin.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, lastTableYaxis + paraDrawHeight, medicalRepotDescrptionBoundaryPoint, lastTableYaxis + paraDrawHeight);
                lastTableYaxis += (paraDrawHeight + 2);
                xAxis = marginLeft;

            }
            // If the non-health row was skipped, xAxis is still marginLeft from the reset before
            // the first row. The health row therefore always starts at the left column.
            if (viewModel.HealthSuc > 0)
            {
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                para.X = xAxis;
                para.Y = lastTableYaxis + 3;
                para.Width = 120 - cellMargin * 2;
                para.Height = 10;
                _page.Graphics.DrawString(viewModel.Holder.PrintName, appearance, para);

                xAxis += 122;
                para.X = xAxis;
                para.Width = 75 - cellMargin * 2;
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString("Health", appearance, para);

                xAxis += 77;
                para.HorizontalAlign = PdfStringHorizontalAlign.Right;
                para.X = xAxis;
                para.Width = 70 - cellMargin * 2;
                para.Height = 10;
                _page.Graphics.DrawString(viewModel.HealthSuc.ToString(), appearance, para);

                // Here xAxis is marginLeft + 271, so the health text box is 575 − 271 = 304 wide.
                // That width covers the three 100-wide columns and the two 2-point gaps between
                // them.
                xAxis += 72;
                para.X = xAxis;
                para.Width = 100 - cellMargin * 2;
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                var healthParagraph = new PdfFormattedParagraph();
                healthParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
                healthParagraph.Blocks.Add(new PdfFormattedTextBlock(viewModel.MedicalReportHealth, this.textFont));
                var medicalReportHealth = new PdfFormattedContent();
                medicalReportHealth.Paragraphs.Add(healthParagraph);
                // The health text spans one wide box, up to the table's right edge, instead of the
                // three separate 100-wide cells used in the non-health row.
                _page.Graphics.DrawFormattedContent(medicalReportHealth, xAxis, lastTableYaxis + 3, medicalRepotDescrptionBoundaryPoint - xAxis, paraDrawHeight);

                _page.Graphics.DrawLine(lightGrayPen, marginLeft, lastTableYaxis + paraDrawHeight, medicalRepotDescrptionBoundaryPoint, lastTableYaxis + paraDrawHeight);
                lastTableYaxis += (paraDrawHeight + 2);
            }

            // Fewer than 70 points left means the next section would run into the footer area: the
            // 40-high band plus the "..continued" line at Height − 55. The page is then closed
            // with both markers, and the cursor returns to the top of a fresh page.
            if ((lastTableYaxis + 70) >= _page.Height)
            {
                WarningFooter(viewModel);
                ToBeContinued();
                _page.Graphics.CompressAndClose();
                AddPage(_page.Document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                lastTableYaxis = PAGE_PRINT_START;
                xAxis = marginLeft;

            }

            return lastTableYaxis;
        }

        /// <summary>
        /// Appends the brochure PDF of the first policy's plan. It is read from an embedded
        /// resource named TalsaRo.Droid.Images.&lt;plan No&gt;.pdf. PolicyDetails must hold at
        /// least one entry.
        /// </summary>
        private void PrintDescription(QuotationReportViewModel viewModel)
        {
            // The index runs before the try block, so an empty PolicyDetails throws to the caller
            // instead of being swallowed.
            var planNo = viewModel.PolicyDetails[0].Plan.No;
            // GetManifestResourceStream returns null when no resource has that name. Whatever
            // AppendFile then does, any exception here is discarded, and the report is saved
            // without the brochure pages.
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                Stream stream = assembly.GetManifestResourceStream(string.Format("TalsaRo.Droid.Images.{0}.pdf", planNo));
                _page.Document.AppendFile(stream);
            }
            catch
            {

            }

        }

        /// <summary>
        /// Replaces _page with a new page about A4 size in points (595 × 841). Callers close the
        /// old page's graphics before this call, because the old page can no longer be reached
        /// through _page afterwards.
        /// </summary>
        private void AddPage(PdfFixedDocument document)
        {
            _page = document.Pages.Add();
            _page.Width = 595;
            _page.Height = 841;
        }

        /// <summary>
        /// Writes "..continued" across the page width in a 10-high box from Height − 55 to Height −
        /// 45, just above the footer band that starts at Height − 40.
        /// </summary>
        private void ToBeContinued()
        {
            var toBeContinued = new PdfFormattedParagraph();
            toBeContinued.HorizontalAlign = PdfStringHorizontalAlign.Left;
            toBeContinued.Blocks.Add(new PdfFormattedTextBlock("..continued", this.textFont));
            // The second assignment overrides the first, so the marker ends up right-aligned.
            toBeContinued.HorizontalAlign = PdfStringHorizontalAlign.Right;
            var toBeContinuedContent = new PdfFormattedContent();
            toBeContinuedContent.Paragraphs.Add(toBeContinued);
            _page.Graphics.DrawFormattedContent(toBeContinuedContent, 10, _page.Height - 55, _page.Width - 20, 10);

        }

        /// <summary>
        /// Fills a 40-high band across the full page width at the bottom. The two-part disclaimer
        /// is written inside it, 10 points in from each side, in a 35-high box starting at Height −
        /// 35.
        /// </summary>
        private void WarningFooter(QuotationReportViewModel viewModel)
        {
            DrawRectangle(_page, blueLightBrush, blackPen, 0, _page.Height - 40, _page.Width, 40, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            var text = "* The above benefit illustration is for illustration purpose only and subject to payment of stipulated premiums on the due dates. The main objective of the illustration is that the client is able to appreciate the features of the product and the flow of benefits in different circumstances with some level of quantification.";
            text += "\n* Liable to Change as per government policy.";
            PdfFormattedParagraph footerWarning = new PdfFormattedParagraph();
            footerWarning.HorizontalAlign = PdfStringHorizontalAlign.Left;
            footerWarning.Blocks.Add(new PdfFormattedTextBlock(text, this.textFont));
            var footerContent = new PdfFormattedContent();
            footerContent.Paragraphs.Add(footerWarning);
            _page.Graphics.DrawFormattedContent(footerContent, 10, _page.Height - 35, _page.Width - 20, 35);
        }

        /// <summary>
        /// In combination mode the result is always true. Otherwise it follows the Surrender
        /// setting of the quotation.
        /// </summary>
        private bool PrintLoan(QuotationReportViewModel viewModel)
        {
            bool printLoan = false;
            if (!_combination)
            {
                printLoan = viewModel.QuotationSetting.Surrender;
            }
            else
            {
                printLoan = true;
            }
            return printLoan;

        }

        /// <summary>
        /// A heading that is not blank always wins. Otherwise more than one policy gives the
        /// default title, and a single policy gives its plan name only when PdfPlanDetails is set.
        /// With an empty PolicyDetails and PdfPlanDetails set, the [0] index throws.
        /// </summary>
        private string GetPlanName(QuotationReportViewModel viewModel, string heading)
        {
            string plan = "Multiplan Presentation";

            if (string.IsNullOrWhiteSpace(heading))
            {
                if (viewModel.PolicyDetails.Count > 1)
                {
                    plan = "Multiplan Presentation";
                }
                else if (viewModel.QuotationSetting.PdfPlanDetails)
                {
                    plan = viewModel.PolicyDetails[0].Plan.Name;
                }
            }
            else
            {
                plan = heading;
            }
            return plan;
        }

        /// <summary>
        /// Draws the paid-up section: a title band, a sentence built from the first report item,
        /// four bullet lines, then a two-column table with one row per report item.
        /// JeevanUmangReportItems must have at least one entry, because index 0 is read before the
        /// loop. Returns the y below the table plus a 10-point gap.
        /// </summary>
        private double JeevanUmangBenefit(QuotationReportViewModel viewModel, double y)
        {
            double lastTableYaxis = y;
            double xAxis = marginLeft;
            double valueCheckAxis = 0;
            PdfStringAppearanceOptions appearance = new PdfStringAppearanceOptions();
            appearance.Brush = blackBrush;

            PdfStringLayoutOptions para = new PdfStringLayoutOptions();
            para.VerticalAlign = PdfStringVerticalAlign.Center;
           

            _page.Graphics.DrawRectangle(blueDarkBrush, marginLeft, lastTableYaxis, _page.Width - 20, 1, 0);
            lastTableYaxis++;
            DrawRectangle(_page, blueLightBrush, blackPen,xAxis, lastTableYaxis, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
            lastTableYaxis += 3;
            _page.Graphics.DrawString("Jeevan Umang Paid Up Feature", this.headerFont, blackBrush, 10, lastTableYaxis);
            lastTableYaxis += 30;

            var resultedPaidupValue = viewModel.JeevanUmangReportItems[0].PaidupValue;
            var resultedSurvivalAmount = viewModel.JeevanUmangReportItems[0].SurvialAmount;
            var resultedYearsPrenmiumPaid = viewModel.JeevanUmangReportItems[0].YearsPremiumPaid;
            // The term comes from the first policy whose Plan.Id is 845 or 945. If none matches,
            // it stays 0, and the sentence then reads "0 years".
            var jeevanUmangPpt = 0;
            foreach(var policyDetails in viewModel.PolicyDetails)
            {
                if(policyDetails.Plan.Id == 845 || policyDetails.Plan.Id == 945)
                {
                    jeevanUmangPpt = policyDetails.Ppt;
                    break;
                }
            }
            var description = "Please note that in case of Jeevan Umang, if premium is not paid fully for " + jeevanUmangPpt + " years but minimum of " + resultedYearsPrenmiumPaid + " years, policy will acquire paid up value of Rs. " + Helper.CurrencyFormat(resultedPaidupValue, false, false);

            PdfFormattedParagraph jeevanUmangHeaderParagraph = new PdfFormattedParagraph();
            jeevanUmangHeaderParagraph.HorizontalAlign = PdfStringHorizontalAlign.Left;
            jeevanUmangHeaderParagraph.Blocks.Add(new PdfFormattedTextBlock(description, this.textFont));
            var jeevanUmangHeaderContent = new PdfFormattedContent();
            jeevanUmangHeaderContent.Paragraphs.Add(jeevanUmangHeaderParagraph);
            // The sentence box is 20 high, but the cursor advances only by GAP_BETWEEN_TWO_TABLES.
            // Bullet lines are placed relative to the box's top and not to where its text ends.
            _page.Graphics.DrawFormattedContent(jeevanUmangHeaderContent, marginLeft + 10, lastTableYaxis, _page.Width - 20, 20);

            //survival amount
            lastTableYaxis += GAP_BETWEEN_TWO_TABLES;
            xAxis = marginLeft + 10;
            description = "This wll provide you a minimum survival benefit of Rs. " + Helper.CurrencyFormat(resultedSurvivalAmount, false, false);
            // Each bullet is a 3 × 3 dark dot, and its text starts 10 points to the right of the
            // dot. None of the bullet lines is wrapped or checked against the page bottom.
            _page.Graphics.DrawEllipse(blueDarkBrush, xAxis, lastTableYaxis, 3, 3);
            _page.Graphics.DrawString(description, this.textFont, blackBrush, xAxis + 10, lastTableYaxis);

            lastTableYaxis += GAP_BETWEEN_TWO_TABLES;
            xAxis = marginLeft + 10;
            _page.Graphics.DrawEllipse(blueDarkBrush, xAxis, lastTableYaxis, 3,3);
            _page.Graphics.DrawString("The more no of years premium is paid, the amount of survival benefit would increase",this.textFont, blackBrush, xAxis  + 10, lastTableYaxis);

            lastTableYaxis += GAP_BETWEEN_TWO_TABLES;
            xAxis = marginLeft + 10;
            _page.Graphics.DrawEllipse(blueDarkBrush, xAxis, lastTableYaxis, 3, 3);
            _page.Graphics.DrawString("Death/Maturity Benefit payable will also increase correspondingly", this.textFont, blackBrush, xAxis + 10, lastTableYaxis);

            lastTableYaxis += GAP_BETWEEN_TWO_TABLES;
            xAxis = marginLeft + 10;
            _page.Graphics.DrawEllipse(blueDarkBrush, xAxis, lastTableYaxis,3,3);
            _page.Graphics.DrawString("Below mentioned Regular Income rates are guaranteed even if plan is withdrawn or Income Benefits are reduced in future", this.textFont, blackBrush, xAxis + 10, lastTableYaxis);


            lastTableYaxis += GAP_BETWEEN_TWO_TABLES;
            xAxis = marginLeft;
            lastTableYaxis += GAP_BETWEEN_TWO_TABLES;
            // The header is drawn before the first record and again after each page break, because
            // the break sets this flag back to true.
            bool printHeader = true;
            foreach(var record in viewModel.JeevanUmangReportItems)
            {
                appearance.Font = this.boldTextFont;
                para.HorizontalAlign = PdfStringHorizontalAlign.Center;
                para.VerticalAlign = PdfStringVerticalAlign.Top;
                if (printHeader)
                {
                    printHeader = false;
                    _page.Graphics.DrawRectangle(blueDarkBrush, marginLeft, lastTableYaxis, _page.Width - 20, 1, 0);
                    lastTableYaxis++;
                    DrawRectangle(_page, blueLightBrush, blackPen, xAxis, lastTableYaxis, _page.Width - 20, 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    lastTableYaxis += 3;
                    _page.Graphics.DrawString("Survival Benefits available when premium is paid for minimum years", this.headerFont, blackBrush, 10, lastTableYaxis);
                    lastTableYaxis += 20;

                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xAxis, lastTableYaxis, 80, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    para.X = xAxis;
                    para.Y = lastTableYaxis + 3;
                    para.Width = 80 - cellMargin * 2;
                    para.Height = 60 - cellMargin * 2;
                    _page.Graphics.DrawString("Premium Paid in Years", appearance, para);

                    xAxis += 82;
                    DrawRectangle(_page, blueLightBrush, WHITE_PEN, xAxis, lastTableYaxis, 80, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    para.X = xAxis;
                    para.Width = 80 - cellMargin * 2;
                    _page.Graphics.DrawString("New Regular Income", appearance, para);
                    lastTableYaxis += 30;
                    // The row separators run from marginLeft to this x, which is marginLeft + 82 +
                    // 18 = marginLeft + 100.
                    valueCheckAxis = xAxis + 18;
                }
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                para.VerticalAlign = PdfStringVerticalAlign.Top;
                appearance.Font = this.textFont;
                xAxis = marginLeft;

                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                para.X = xAxis;
                para.Y = lastTableYaxis + 3;
                para.Width = 80 - cellMargin * 2;
                para.Height = 10;
                // Each data row uses 10-high text boxes that start 3 points below the row's y. The
                // separator is drawn at y + 10, and the next row starts at y + 12.
                _page.Graphics.DrawString(record.YearsPremiumPaid.ToString(), appearance, para);

                xAxis += 82;
                para.X = xAxis;
                para.Width = 80 - cellMargin * 2;
                para.HorizontalAlign = PdfStringHorizontalAlign.Left;
                // The survival amount is formatted with Helper.CurrencyFormat, which is given the
                // same two false flags as in the sentence and first bullet above.
                _page.Graphics.DrawString(Helper.CurrencyFormat(record.SurvialAmount,false,false), appearance, para);

                xAxis += 78;
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, lastTableYaxis + 10, valueCheckAxis, lastTableYaxis + 10);

                lastTableYaxis += 12;

                // This page break draws the footer but no "..continued" marker. It is checked
                // after every record, so a break after the last record leaves a new page holding
                // only the letterhead and subheading, and the method returns PAGE_PRINT_START +
                // 10.
                if ((lastTableYaxis + 70) >= _page.Height)
                {
                    WarningFooter(viewModel);
                    _page.Graphics.CompressAndClose();
                    printHeader = true;
                    AddPage(_page.Document);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);
                    lastTableYaxis = PAGE_PRINT_START;
                    xAxis = marginLeft;

                }
            }

            lastTableYaxis += 10;

            return lastTableYaxis;
        }
    }
}
