/*
 * Builds a multi-plan insurance quotation as a PDF file. Run creates the document, adds pages
 * through AddPage and draws each section onto the shared _page field; each section method takes
 * the current y and returns the y below what it drew. Which sections appear depends on flags in
 * viewModel.QuotationSetting and viewModel.Setting and on whether the view model's item lists hold
 * any items. Many sections start a fresh page with letterhead, subheading and warning footer, then
 * reset y to PAGE_PRINT_START. The cover and highlights pages are closed with CompressAndClose
 * before the following page is added, and the last page is closed just before the document is
 * written over filename.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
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
        /// Page currently being drawn on. Run and the helpers draw on _page right after each
        /// AddPage call, so AddPage is expected to point this field at the page it adds.
        /// </summary>
        private PdfPage _page;
        /// <summary>
        /// Vertical space reserved for one plan highlight block; PrintHighlightsPage uses it to
        /// decide whether another block still fits on the page.
        /// </summary>
        const double HIGHLIGHT_HEIGHT = 150;
        /// <summary>
        /// Set from Run's combination argument.
        /// </summary>
        private bool _combination;
        /// <summary>
        /// Y at which body content starts on a fresh page, below the letterhead and subheading.
        /// </summary>
        const double PAGE_PRINT_START = 172;
        /// <summary>
        /// Margin added to y in the final check that decides whether the disclaimer is drawn.
        /// </summary>
        const double GAP_BETWEEN_TWO_TABLES = 15;

        /// <summary>
        /// Writes the report to filename, deleting any existing file first. Sections are drawn top
        /// to bottom in a fixed order, and y carries the running vertical position from one section
        /// to the next.
        /// </summary>
        public void Run(QuotationReportViewModel viewModel, string filename, bool combination, string heading)
        {
            _combination = combination;
            PdfFixedDocument document = new PdfFixedDocument();
            // _heading is set before the cover page is drawn, because PrintCoverPage reads it as
            // the plan name.
            _heading = GetPlanName(viewModel, heading);
            double y = 0;
            if (viewModel.QuotationSetting.PdfCoverPage)
            {
                AddPage(document);
                y = PrintCoverPage(_page, viewModel, heading);
                _page.Graphics.CompressAndClose();
            }
            // Highlights
            if (viewModel.QuotationSetting.PdfPlanDetails && viewModel.QuotationSetting.PdfHighlights)
            {
                // A separate highlights page is drawn only when the quotation has more than one
                // policy; a single policy gets PrintDescription instead and no extra page.
                if (viewModel.PolicyDetails.Count > 1)
                {
                    AddPage(document);
                    y = PrintHighlightsPage(y, viewModel);
                    _page.Graphics.CompressAndClose();
                }
                else
                {
                    PrintDescription(viewModel);
                }
            }
            // The main body page is always added, whether or not a cover or highlights page came
            // before it.
            AddPage(document);
            PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.Setting.PrinterFriendlyPdf);
            PrintSubHeading(viewModel);
            WarningFooter(viewModel);
            y = PAGE_PRINT_START;
            if (viewModel.QuotationSetting.PdfPlanDetails)
            {
                y = PrintPlanDetails(viewModel);

                // Rider details are printed only if at least one rider on any policy has an Id
                // other than Constants.DabRiderId. A quotation whose only riders are that rider
                // skips the rider table.
                bool riders = false;
                foreach (var item in viewModel.PolicyDetails)
                {
                    foreach (var rider in item.Riders)
                    {
                        if (rider.Rider.Id != Constants.DabRiderId)
                        {
                            riders = true;
                        }
                    }
                }
                if (riders)
                {
                    y = PrintRiderDetails(y, viewModel);
                }
            }
            if (viewModel.QuotationSetting.PdfCashFlow)
            {
                y = CashFlow(viewModel, y);
            }
            if (viewModel.QuotationSetting.PdfPrintGraph)
            {
                // When the cash flow table was printed, the graphs start on a new page; otherwise
                // they continue below the plan and rider details.
                if (viewModel.QuotationSetting.PdfCashFlow)
                {
                    AddPage(document);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.Setting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);
                    WarningFooter(viewModel);
                    y = PAGE_PRINT_START;
                }
                var records = SurvivalBenefitTimeLine(viewModel.CashFlowRecords);
                var premiumRecords = PremiumTimeLine(viewModel.CashFlowRecords);
                // The Premium & Returns graph is skipped only when both the survival benefit and
                // premium timelines are empty.
                if (records.Count > 0 || premiumRecords.Count > 0)
                {
                    y = GraphHeader(y, "Premium & Returns", viewModel.QuotationSetting.DisplayLogo, viewModel);
                    // Two amount rows are laid over the same timeline: returns in AlternateBrush
                    // and premium in blackBrush, with the timeline axis drawn after them.
                    PrintTimeLineAmount(y, records, false, AlternateBrush, "Returns", 0);
                    PrintTimeLineAmount(y, premiumRecords, true, blackBrush, "Premium", 0);
                    y = PrintTimeLine(y, records, 7);
                }
                // The risk cover graph has no emptiness check, so it is drawn whenever graphs are
                // enabled.
                y = GraphHeader(y, "Natural & Accidental Risk Cover", viewModel.QuotationSetting.DisplayLogo, viewModel);
                var normalRecords = NormalDeathBenefitTimeLine(viewModel.CashFlowRecords);
                var accidentRecords = AccidentDeathBenefitTimeLine(viewModel.CashFlowRecords);
                PrintTimeLineAmount(y, accidentRecords, false, AlternateBrush, "Accidental Risk Cover", 3);
                PrintTimeLineAmount(y, normalRecords, true, blackBrush, "Natural Risk Cover", 3);
                y = PrintTimeLine(y, records, 7);
                if (viewModel.Setting.PermanentDisabilityBenefit || viewModel.Setting.PdfPrintGraph)
                {
                    if (viewModel.PermanentDisabilityItems.Count > 0)
                    {
                        y = GraphHeader(y, viewModel.PermanentDisabilityHeading, viewModel.QuotationSetting.DisplayLogo, viewModel);
                        // premiumRecords and records are reused here, so the permanent disability
                        // series replace the cash flow series from this point on.
                        premiumRecords = PermanentDisabilityPremiumTimeLine(viewModel.PermanentDisabilityItems);
                        records = PermanentDisabilityReturnTimeLine(viewModel.PermanentDisabilityItems);
                        PrintTimeLineAmount(y, records, false, AlternateBrush, "Returns", 0);
                        PrintTimeLineAmount(y, premiumRecords, true, blackBrush, "Premium", 0);
                        y = PrintTimeLine(y, records, 7);
                    }
                }
                var loanRecords = LoanTimeLine(viewModel.CashFlowRecords);
                var surrenderRecords = SurrenderTimeLine(viewModel.CashFlowRecords);
                // The loan and cash value graph needs at least one loan or surrender record and
                // also the Surrender setting to be on.
                if (loanRecords.Count > 0 || surrenderRecords.Count > 0)
                {
                    if (viewModel.Setting.Surrender)
                    {
                        y = GraphHeader(y, "Loan & Cash Value Details", viewModel.QuotationSetting.DisplayLogo, viewModel);
                        PrintTimeLineAmount(y, loanRecords, false, AlternateBrush, "Loan", 3);
                        PrintTimeLineAmount(y, surrenderRecords, true, blackBrush, "Cash Value", 3);
                        y = PrintTimeLine(y, loanRecords, 4);
                    }
                }
            }
            // Unit-linked summary and expense tables share one new page, which is added if either
            // list has items.
            if (viewModel.UnitLinkSummaryItems.Count > 0 || viewModel.UnitLinkExpenseItems.Count > 0)
            {
                AddPage(document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.Setting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                WarningFooter(viewModel);
                y = PAGE_PRINT_START;
                if (viewModel.UnitLinkSummaryItems.Count > 0)
                {
                    y = UnitLinkSummary(viewModel, y);
                }
                if (viewModel.UnitLinkExpenseItems.Count > 0)
                {
                    y = UnitLinkExpense(viewModel, y);
                }
            }
            // Three running bottoms track a two-column layout. summaryBottom is the summary's bottom,
            // summaryTop is the y it reports through its out parameter, and maturityBreakupBottom is the maturity
            // breakup's bottom. The next sections continue below whichever column ends lower.
            double summaryTop;
            double summaryBottom;
            double maturityBreakupBottom;
            summaryTop = y + 20;
            summaryBottom = y;
            maturityBreakupBottom = y;
            // X of the maturity breakup column: 10 when it stands alone, 300 when a summary
            // occupies the left column.
            double columnX = 10;
            if (viewModel.QuotationSetting.PdfSummary)
            {
                summaryBottom = Summary(viewModel, y, out summaryTop);
                if (summaryBottom < maturityBreakupBottom)
                {
                    maturityBreakupBottom = summaryBottom;
                }
                // With a summary printed, the maturity breakup moves to the right-hand column at x
                // = 300 and aligns with the summary's reported top.
                columnX = 300;
            }
            if (viewModel.QuotationSetting.MaturityBreakup && viewModel.MaturityBreakups.Count > 0)
            {
                maturityBreakupBottom = MaturityBreakup(viewModel, columnX, summaryTop);
                columnX = 10;
            }
            // The following sections continue below the lower of the two columns. For example, a
            // summary ending at 520 and a maturity breakup ending at 480 give y = 520.
            y = Math.Max(summaryBottom, maturityBreakupBottom);
            if (viewModel.QuotationSetting.OtherPremium && viewModel.OtherPremiums.Count > 0)
            {
                y = OtherPremiumDetails(viewModel, y);
            }
            if (viewModel.OtherAnnuityOptions.Count > 0)
            {
                y = AnnuityOptionsDetails(viewModel, y);
            }
            // The medical report needs the Medical setting, at least one medical report, and a
            // positive sum of HealthSuc, NonHealthSuc and CdaSuc.
            if (viewModel.QuotationSetting.Medical &&
                viewModel.MedicalReports.Count > 0 &&
                viewModel.HealthSuc +
                viewModel.NonHealthSuc +
                viewModel.CdaSuc > 0)
            {
                y = NewMedicalReport(viewModel, y);
            }
            if (viewModel.QuotationSetting.EarlyDeathBenefit && viewModel.EarlyDeathBenefitItems.Count > 0)
            {
                // Early death benefit starts a new page only when a cash flow table or graphs were
                // printed; otherwise it follows the previous section on the same page.
                if (viewModel.QuotationSetting.PdfCashFlow || viewModel.QuotationSetting.PdfPrintGraph)
                {
                    AddPage(document);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);
                    WarningFooter(viewModel);
                    y = PAGE_PRINT_START;
                }
                y = EarlyDeathBenefit(viewModel, y);
            }
            if (viewModel.QuotationSetting.PermanentDisabilityBenefit && viewModel.PermanentDisabilityItems.Count > 0)
            {
                y = PermanentDisabilityBenefit(viewModel, y);
            }
            if (viewModel.CancerCoverBenefitItems.Count > 0)
            {
                // Cancer cover follows the same rule: a new page only if cash flow or graphs were
                // printed.
                if (viewModel.QuotationSetting.PdfCashFlow || viewModel.QuotationSetting.PdfPrintGraph)
                {
                    AddPage(document);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);
                    WarningFooter(viewModel);
                    y = PAGE_PRINT_START;
                }
                y = CancerCoverBenefit(viewModel, y);
            }
            // Health plans always get a new page, and HealthBenefit receives the y left by the
            // previous section rather than PAGE_PRINT_START.
            if (viewModel.IsHealthPlan)
            {
                AddPage(document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                WarningFooter(viewModel);
                y = HealthBenefit(viewModel, y);
            }
            if (viewModel.IsJeevanUmang && viewModel.JeevanUmangReportItems.Count > 0)
            {
                AddPage(document);
                PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                PrintSubHeading(viewModel);
                WarningFooter(viewModel);
                y = PAGE_PRINT_START;
                y = JeevanUmangBenefit(viewModel, y);
            }
            // The disclaimer is drawn only when y + GAP_BETWEEN_TWO_TABLES reaches the page
            // height.
            if (y + GAP_BETWEEN_TWO_TABLES >= _page.Height)
            {
                Disclaimer(viewModel);
            }
            // The last page's graphics are closed before saving.
            _page.Graphics.CompressAndClose();
            // The existing file is removed first, and FileMode.Create then makes a fresh file at
            // the same path.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            Stream stream = File.Open(filename, FileMode.Create);
            document.Save(stream);
            stream.Flush();
            stream.Close();
        }

        /// <summary>
        /// Draws the cover page: a banner image with three icons, the holder's name, the plan name
        /// band, an introduction paragraph, and a footer band with contact and quotation details.
        /// The _page parameter hides the field of the same name. It returns the page height, so the
        /// caller's y is left at the bottom of the cover.
        /// </summary>
        private double PrintCoverPage(PdfPage _page, QuotationReportViewModel viewModel, string heading)
        {
            var assembly = Assembly.GetExecutingAssembly();
            PdfJpegImage image = new PdfJpegImage(assembly.GetManifestResourceStream("TalsaRo.Droid.Images.multiplan.jpg"));
            // The banner runs to 355 and the light blue band starts at 350, so the band overlaps
            // the image by 5.
            _page.Graphics.DrawImage(image, 0, 0, _page.Width, 355);

            DrawRectangle(_page, blueLightBrush, blackPen, 0, 350, _page.Width, 85, 0, viewModel.Setting.PrinterFriendlyPdf);
            PdfPngImage image1 = new PdfPngImage(assembly.GetManifestResourceStream("TalsaRo.Droid.Images.childstate.png"));
            _page.Graphics.DrawImage(image1, 50, 200, 120, 120);
            PdfPngImage image2 = new PdfPngImage(assembly.GetManifestResourceStream("TalsaRo.Droid.Images.familystate.png"));
            _page.Graphics.DrawImage(image2, 230, 240, 120, 120);
            PdfPngImage image3 = new PdfPngImage(assembly.GetManifestResourceStream("TalsaRo.Droid.Images.retirestate.png"));
            _page.Graphics.DrawImage(image3, 410, 275, 120, 120);

            PdfStringAppearanceOptions stringAppearance1 = new PdfStringAppearanceOptions();
            stringAppearance1.Brush = whiteBrush;
            stringAppearance1.Font = textFont;
            PdfStringLayoutOptions stringOptions = new PdfStringLayoutOptions();
            stringOptions.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // Right and bottom alignment anchor these lines at X = width - 30, so the text ends 30
            // from the right edge.
            stringOptions.VerticalAlign = PdfStringVerticalAlign.Bottom;
            stringOptions.X = _page.Width - 30;
            stringOptions.Y = 30;
            _page.Graphics.DrawString("Specially Designed For", stringAppearance1, stringOptions);

            stringAppearance1.Font = headerFont;
            stringOptions.Y = 42;
            _page.Graphics.DrawString(viewModel.Holder.PrintName, stringAppearance1, stringOptions);
            //Plan details
            string planName = _heading;
            stringOptions.X = 50;
            // The plan name box at 360 with height 65 sits inside the blue band from 350 to 435,
            // and middle alignment centres the name vertically in the box.
            stringOptions.Y = 360;
            stringAppearance1.Font = largeHeaderFont;
            stringOptions.HorizontalAlign = PdfStringHorizontalAlign.Left;
            stringOptions.VerticalAlign = PdfStringVerticalAlign.Middle;
            stringAppearance1.Brush = blackBrush;
            stringOptions.Height = 65;
            stringOptions.Width = 450;
            _page.Graphics.DrawString(planName, stringAppearance1, stringOptions);

            _page.Graphics.DrawString("Introduction", headerFont, blackBrush, 50, 470);

            string text = "Life is unpredictable. To help you take control of " +
                "your life, you need insurance. Which brings us to the most common" +
                " dilemma you face what to choose.\n That’s why there is Life " +
                "Insurance Corporation. The biggest life insurance company in India," +
                " with a network of over 13 lakh agents and 2048 branches all over " +
                "India. With the highest claim settlement record in the world and a " +
                "customer base of over 30 crore policy holders, LIC brings with it a" +
                " world of experience. LIC Offers you customized insurance products" +
                " that suit your specific needs, and helps you plan for a secure " +
                "future. ";
            PdfFormattedParagraph paragraphContent = new PdfFormattedParagraph();
            paragraphContent.HorizontalAlign = PdfStringHorizontalAlign.Justified;
            paragraphContent.LineSpacingMode = PdfFormattedParagraphLineSpacing.Proportional;
            paragraphContent.LineSpacing = 1.3;
            paragraphContent.Blocks.Add(new PdfFormattedTextBlock(text,
                textFont));

            PdfFormattedContent content = new PdfFormattedContent();
            content.Paragraphs.Add(paragraphContent);

            // The introduction is justified into a box 280 wide and 200 high at (50, 500), with a
            // line spacing of 1.3.
            _page.Graphics.DrawFormattedContent(content, 50, 500, 280, 200);

            // Footer band 90 high along the bottom edge. The name, address and contact text are
            // placed 70 and 60 above the bottom, inside the band.
            DrawRectangle(_page, blueLightBrush, blackPen, 0, _page.Height - 90, _page.Width, 90, 0, viewModel.Setting.PrinterFriendlyPdf);
            // In Demo status the cover shows fixed sample values instead of the registered name,
            // address, mobile and email from Setting.
            if (Setting.Status == ApplicationStatus.Demo)
            {
                _page.Graphics.DrawString("Sample Insurance Advisors",
                    boldTextFont, blackBrush, 50,
                    _page.Height - 70);
            }
            else
            {
                _page.Graphics.DrawString(Setting.RegName,
                    boldTextFont, blackBrush, 50,
                    _page.Height - 70);
            }

            StringBuilder strbuild = new StringBuilder();
            if (Setting.Status == ApplicationStatus.Demo)
            {
                strbuild.AppendLine("Office No. 1, Sample Street, Sample City - 000000");
            }
            else
            {
                strbuild.AppendLine(Setting.Address);
            }
            PdfFormattedParagraph paragraphContent1 = new PdfFormattedParagraph();
            paragraphContent1.HorizontalAlign = PdfStringHorizontalAlign.Left;
            paragraphContent1.Blocks.Add(new PdfFormattedTextBlock(strbuild.ToString(),
                textFont));
            PdfFormattedContent content1 = new PdfFormattedContent();
            content1.Paragraphs.Add(paragraphContent1);
            _page.Graphics.DrawFormattedContent(content1, 50, _page.Height - 60,
                150, 80);
            strbuild.Clear();
            // Labels go at x = 250 and their values at x = 300, side by side. "No"/"Date" and
            // their values use x = 500 and 550 in the same way.
            strbuild.AppendLine("Phone");
            strbuild.AppendLine("Email");
            PdfFormattedParagraph paragraphContent2 = new PdfFormattedParagraph();
            paragraphContent2.HorizontalAlign = PdfStringHorizontalAlign.Left;
            paragraphContent2.Blocks.Add(new PdfFormattedTextBlock(strbuild.ToString(),
                textFont));
            content1.Paragraphs.Add(paragraphContent2);
            PdfFormattedContent content2 = new PdfFormattedContent();
            content2.Paragraphs.Add(paragraphContent2);
            _page.Graphics.DrawFormattedContent(content2, 250, _page.Height - 60,
                0);

            strbuild.Clear();
            if (Setting.Status == ApplicationStatus.Demo)
            {
                strbuild.AppendLine("+91 00 0000 0000");
                strbuild.AppendLine("support@company.example");
            }
            else
            {
                strbuild.AppendLine(Setting.Mobile);
                strbuild.AppendLine(Setting.EmailId);
            }
            PdfFormattedParagraph paragraphContent3 = new PdfFormattedParagraph();
            paragraphContent3.HorizontalAlign = PdfStringHorizontalAlign.Left;
            paragraphContent3.Blocks.Add(new PdfFormattedTextBlock(strbuild.ToString(),
                textFont));
            content1.Paragraphs.Add(paragraphContent3);
            PdfFormattedContent content3 = new PdfFormattedContent();
            content3.Paragraphs.Add(paragraphContent3);
            _page.Graphics.DrawFormattedContent(content3, 300, _page.Height - 60, 0);

            strbuild.Clear();
            strbuild.AppendLine("No");
            strbuild.AppendLine("Date");
            PdfFormattedParagraph paragraphContent4 = new PdfFormattedParagraph();
            paragraphContent4.HorizontalAlign = PdfStringHorizontalAlign.Left;
            paragraphContent4.Blocks.Add(new PdfFormattedTextBlock(strbuild.ToString(),
                textFont));
            content1.Paragraphs.Add(paragraphContent4);
            PdfFormattedContent content4 = new PdfFormattedContent();
            content4.Paragraphs.Add(paragraphContent4);
            _page.Graphics.DrawFormattedContent(content4, 500, _page.Height - 60, 0);

            strbuild.Clear();
            strbuild.AppendLine(viewModel.No.ToString());
            // The quotation date is formatted with Constants.DATEFORMAT.
            strbuild.AppendLine(viewModel.Date.ToString(Constants.DATEFORMAT));
            PdfFormattedParagraph paragraphContent5 = new PdfFormattedParagraph();
            paragraphContent5.HorizontalAlign = PdfStringHorizontalAlign.Left;
            paragraphContent5.Blocks.Add(new PdfFormattedTextBlock(strbuild.ToString(),
                textFont));
            content1.Paragraphs.Add(paragraphContent5);
            PdfFormattedContent content5 = new PdfFormattedContent();
            content5.Paragraphs.Add(paragraphContent5);
            _page.Graphics.DrawFormattedContent(content5, 550, _page.Height - 60, 0);

            return _page.Height;
        }

        /// <summary>
        /// Draws one highlight block for each distinct plan in viewModel.PolicyDetails, starting at
        /// PAGE_PRINT_START and adding pages as blocks overflow. The incoming y is replaced by
        /// PAGE_PRINT_START before anything is drawn. It returns the y below the last block.
        /// </summary>
        private double PrintHighlightsPage(double y, QuotationReportViewModel viewModel)
        {
            double newY = y;
            var assembly = Assembly.GetExecutingAssembly();
            PdfJpegImage image = new PdfJpegImage(assembly.GetManifestResourceStream("TalsaRo.Droid.Images.multiplannextpage.jpg"));
            // The banner image goes at y = 100, height 165, and is redrawn on every overflow page.
            _page.Graphics.DrawImage(image, 0, 100, _page.Width, 165);
            PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
            WarningFooter(viewModel);
            newY = PAGE_PRINT_START;

            PdfBrush highlightBrush = new PdfBrush(new PdfRgbColor(247, 228, 196));
            // Plan ids already highlighted. Only the first policy of each plan gets a block, so a
            // plan that appears in two policies is shown once.
            IList<int> plans = new List<int>();
            foreach (var item in viewModel.PolicyDetails)
            {
                if (plans.IndexOf(item.Plan.Id) == -1)
                {
                    plans.Add(item.Plan.Id);
                    // The colour follows the count of distinct plans so far, with the even test
                    // checked first. Counts 1 and 5 get beige, 2, 4 and 6 get blue, and only odd
                    // multiples of 3, such as 3 and 9, get grey.
                    if (plans.Count % 2 == 0)
                    {
                        highlightBrush = new PdfBrush(new PdfRgbColor(132, 192, 229));
                    }
                    else if (plans.Count % 3 == 0)
                    {
                        highlightBrush = new PdfBrush(new PdfRgbColor(221, 225, 220));
                    }
                    else
                    {
                        highlightBrush = new PdfBrush(new PdfRgbColor(247, 228, 196));
                    }
                    // A block that would pass the page bottom (newY + 150 > height) moves to a new
                    // page. The result of PrintLetterHead is overwritten by PAGE_PRINT_START.
                    if ((newY + HIGHLIGHT_HEIGHT) > _page.Height)
                    {
                        _page.Graphics.CompressAndClose();
                        AddPage(_page.Document);
                        newY = PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                        _page.Graphics.DrawImage(image, 0, 100, _page.Width, 165);
                        newY = PAGE_PRINT_START;
                    }
                    newY = PrintHighlight(newY, highlightBrush, item.Plan);
                    // Each block is followed by a gap of 30 before the next one.
                    newY += 30;
                }
                // This check runs after every policy, including repeated plans. When less than
                // HIGHLIGHT_HEIGHT + 70 (220) remains, the current page gets its footer and is
                // closed, and a new page is prepared. For example, with a page height of 800, any
                // newY of 580 or more starts a new page.
                if ((newY + (HIGHLIGHT_HEIGHT + 70)) >= _page.Height)
                {
                    WarningFooter(viewModel);
                    _page.Graphics.CompressAndClose();
                    AddPage(_page.Document);
                    _page.Graphics.DrawImage(image, 0, 100, _page.Width, 165);
                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    WarningFooter(viewModel);
                    newY = PAGE_PRINT_START;
                }
            }
            return newY;
        }
    }
}
