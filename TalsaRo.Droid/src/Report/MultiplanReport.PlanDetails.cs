/*
 * Draws the plan-details section of a multiplan quotation PDF with the Xfinium.Pdf library: a
 * letterhead band, a per-plan highlight block and a table with one line per policy row.
 * PrintPlanDetails drives the page flow. It draws the letterhead and sub-heading, then walks
 * viewModel.PolicyDetails, writing the column header whenever a page starts and then the row
 * cells, moving a Y cursor down the page. When fewer than 70 points remain, it closes the page,
 * adds a new one, redraws the letterhead and resumes. All drawing goes through the shared _page
 * and the fonts, brushes and pens held elsewhere in the partial class.
 */
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.FormattedContent;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Helpers;
using TalsaRo.Core;
using System.Reflection;
using Android.Content;
using Android.Widget;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        /// <summary>
        /// Left x of the letterhead name and contact block.
        /// </summary>
        const double MARGIN_LEFT = 50;
        /// <summary>
        /// Gap added after every column width when stepping x to the next column, in both the
        /// header row and the data rows.
        /// </summary>
        const double CELL_MARGIN = 2;

        /// <summary>
        /// Column widths in points, used in the order S.No, Doc, Plan, Plan Name, Term, PPT, Mode,
        /// Sum Assured, Dab, Premium, G.S.T., Bonus, Maturity. The header widths sum to 551, and
        /// the 12 gaps of CELL_MARGIN add 24, so the table's right edge sits 575 past marginLeft.
        /// </summary>
        const double DOC_COLUMN_WIDTH = 60;
        const double SR_NO_COLUMN_WIDTH = 22;       
        const double PPT_COLUMN_WIDTH = 25;
        const double TERM_COLUMN_WIDTH = 25;
        const double PLANNO_COLUMN_WIDTH = 24;
        const double MODE_COLUMN_WIDTH = 25;
        const double SA_COLUMN_WIDTH = 50;
        const double PREMIUM_COLUMN_WIDTH = 50;
        const double DAB_COLUMN_WIDTH = 50;
        const double SERVICE_TAX_COLUMN_WIDTH = 40;
        const double BONUS_COLUMN_WIDTH = 30;
        const double MATURITY_COLUMN_WIDTH = 60;
        const double PLAN_NAME_COLUMN_WIDTH = 90;

		/// <summary>
		/// Fills a 100-point band at the top of the page. It writes the registered name, then
		/// stacks address, mobile and email lines under it, then puts the report heading on the
		/// right and a rule along the band's bottom edge. Returns 100, the band height.
		/// </summary>
		double PrintLetterHead(PdfPage page, bool logoRequired, bool printerFriendlyPdf)
		{
            DrawRectangle(page, blueDarkBrush, blackPen, 0, 0, page.Width, 100, 0, printerFriendlyPdf);

            // A null or empty RegName prints the unregistered letterhead name instead.
            string str = !string.IsNullOrEmpty(Setting.RegName) ? Setting.RegName :
                                                                   Constants.LETTER_HEAD_NAME_WHEN_UNREGISTERED;
            page.Graphics.DrawString(str, boldTextFont, textBrush, MARGIN_LEFT, GAP_BETWEEN_TWO_TABLES);

            // Each piece of contact text gets its own paragraph so it renders on its own line. The
            // address paragraph is always added, even when Setting.Address is empty.
            var addressParagraph = new PdfFormattedParagraph();
            var mobileParagraph = new PdfFormattedParagraph();
            var emailIdParagraph = new PdfFormattedParagraph();
            addressParagraph.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;

            var address = new PdfFormattedTextBlock(Setting.Address, textFont);
            address.TextColor = textBrush;
            addressParagraph.Blocks.Add(address);

            var formattedContent = new PdfFormattedContent();
            formattedContent.Paragraphs.Add(addressParagraph);

            // An empty mobile number falls back to the unregistered phone constant. The Mobile line
            // is skipped only when the resulting text is blank.
            str = !string.IsNullOrEmpty(Setting.Mobile) ? Setting.Mobile : Constants.LETTER_HEAD_PHONE_WHEN_UNREGISTERED;
            if (!string.IsNullOrWhiteSpace(str))
            {
                var mobileTextBlock = new PdfFormattedTextBlock($"Mobile : {str}", textFont);
                mobileTextBlock.TextColor = textBrush;
                mobileParagraph.Blocks.Add(mobileTextBlock);
                formattedContent.Paragraphs.Add(mobileParagraph);
            }

            // Email has no fallback text; a blank EmailId leaves the line out.
            if (!string.IsNullOrWhiteSpace(Setting.EmailId))
            {
                var emailTextBlock = new PdfFormattedTextBlock($"Email : {Setting.EmailId}", textFont);
                emailTextBlock.TextColor = textBrush;
                emailIdParagraph.Blocks.Add(emailTextBlock);
                formattedContent.Paragraphs.Add(emailIdParagraph);
            }

            // The paragraphs stack downward from y 25, inside the 100-point band and under the
            // name.
            page.Graphics.DrawFormattedContent(formattedContent, MARGIN_LEFT, 25, HIGHLIGHT_HEIGHT, 80);

            var stringStyleOptions = new PdfStringAppearanceOptions();
            stringStyleOptions.Brush = textBrush;
            stringStyleOptions.Font = bigHeaderFont;

			// The heading box starts at x 400 and runs to the right page edge, with a height of
			// 65.
			var stringLayoutOptions = new PdfStringLayoutOptions();
            stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
            stringLayoutOptions.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Bottom;
            stringLayoutOptions.X = 400;
            stringLayoutOptions.Y = GAP_BETWEEN_TWO_TABLES;
            stringLayoutOptions.Height = 65;
            stringLayoutOptions.Width = page.Width - 400;
			
			// These settings replace the alignment just assigned, so the heading ends up
			// vertically centred in its box.
			stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
            stringLayoutOptions.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Center;

			// Writes the _heading field with bigHeaderFont in the right-hand box.
			_page.Graphics.DrawString(_heading, stringStyleOptions, stringLayoutOptions);

            // The rule at y 100 closes the band; the return value matches it.
            page.Graphics.DrawLine(blackPen, 0, 100, page.Width, 100);
            return 100;
		}

        /// <summary>
        /// Draws one HIGHLIGHT_HEIGHT-tall block at startingPoint. The block holds a coloured
        /// strip, the plan's image at x 50, the plan name and number at x 180, and a bulleted list
        /// of the plan's highlights beneath. Returns startingPoint plus HIGHLIGHT_HEIGHT so the
        /// caller can stack the next block directly below.
        /// </summary>
        double PrintHighlight(double startingPoint, PdfBrush brush, IPlan plan)
        {
            var point = startingPoint;
            _page.Graphics.DrawRectangle(brush, 85, point, _page.Width - HIGHLIGHT_HEIGHT, HIGHLIGHT_HEIGHT, 0);
            var assemblyObj = Assembly.GetExecutingAssembly();
            // The image is read from an embedded resource named "TalsaRo.Droid.Images." plus
            // plan.HighlightsImage. It is decoded with PdfPngImage, so that resource has to hold
            // PNG data.
            var stream = assemblyObj.GetManifestResourceStream("TalsaRo.Droid.Images." + plan.HighlightsImage);
            var jpgImage = new PdfPngImage(stream);
            _page.Graphics.DrawImage(jpgImage, 50, point + 10, 100, 100);

            _page.Graphics.DrawString($"{plan.Name} - Table No {plan.No}", smallHeaderFont, headingBrush, 180, point + 15);
            // The bullet text is drawn with the ZapfDingbats standard font, so it shows a dingbat
            // glyph rather than a letter. The same block object serves as the bullet for every
            // paragraph.
            const string bullet = "v ";
            var bulletFont = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 6);
            var bulletBlock = new PdfFormattedTextBlock(bullet, bulletFont);
            PdfFormattedParagraph highLightParagraph = null;
            var formattedContent = new PdfFormattedContent();

            // Each highlight becomes its own paragraph with 3 points of spacing above and a
            // 10-point indent. An empty Highlights list leaves only the strip, image and title.
            foreach (var highlight in plan.Highlights)
            {
                highLightParagraph = new PdfFormattedParagraph();
                highLightParagraph.SpacingBefore = 3;
                highLightParagraph.Bullet = bulletBlock;
                highLightParagraph.LeftIndentation = 10;

                highLightParagraph.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                highLightParagraph.Blocks.Add(new PdfFormattedTextBlock(highlight, textFont));
                formattedContent.Paragraphs.Add(highLightParagraph);
            }
            // The list box starts 35 below the block top and is 100 high.
            _page.Graphics.DrawFormattedContent(formattedContent, 180, point + 35, _page.Width - 300, 100);
            return point + HIGHLIGHT_HEIGHT;
        }

        /// <summary>
        /// Lays out the plan table for every policy row and returns the Y position below the
        /// footer, plus 12. Header cells are filled 30-point rectangles; data rows are text only,
        /// with a light rule under each row and a 12-point row pitch.
        /// </summary>
        double PrintPlanDetails(QuotationReportViewModel viewModel)
        {
            PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
            PrintSubHeading(viewModel);

            // The warning footer goes on the first page here. Each later page gets its own footer
            // just before the page break.
            WarningFooter(viewModel);
            // PAGE_PRINT_START is the first Y below the letterhead and sub-heading. Both the first
            // page and every new page restart the cursor there.
            var currentYPoint = PAGE_PRINT_START;
            var xPoint = marginLeft;
            double lastPoint = 0;

            // A single style object and a single layout object are reused for every cell. X, Width
            // and HorizontalAlign are reassigned before each string because the values left by the
            // previous cell would otherwise carry over.
            var stringStyle = new PdfStringAppearanceOptions();

            var stringLayoutOptions = new PdfStringLayoutOptions();
            stringLayoutOptions.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Center;

            // A true value makes the next row draw the section title and column header first. It
            // is set back to true after a page break so each page repeats the header. An empty
            // PolicyDetails draws no table and goes straight to the footer.
            var isFirstRecord = true;
            var srNo = 0;
            // Holds the formatted text of whichever currency cell is being written, not only the
            // premium.
            var premium = string.Empty;
            foreach (var row in viewModel.PolicyDetails)
            {
                srNo++;
                stringStyle.Font = boldTextFont;

                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Center;

                if (isFirstRecord)
                {
                    isFirstRecord = false;
                    // A 1-point dark bar with a 20-point light strip under it, both spanning the
                    // page width less 20, frames the "Plan Details" title.
                    _page.Graphics.DrawRectangle(blueDarkBrush, xPoint, currentYPoint, _page.Width - (2 * 10), 1, 0);
                    currentYPoint = currentYPoint + 1;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint + 0, currentYPoint, _page.Width - (2 * 10), 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);

                    currentYPoint = currentYPoint + 3;

                    _page.Graphics.DrawString("Plan Details", headerFont, blackBrush, 10, currentYPoint);

                    // The header row begins 24 points below where this section started: 1 for the
                    // bar, 3 of padding and 20 for the title strip.
                    currentYPoint = currentYPoint + 20;

                    stringStyle.Font = boldTextFont;

                    stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Center;
                    stringLayoutOptions.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Top;
                    // Each header cell is a 30-point rectangle. Its label is centred horizontally
                    // and top-aligned 3 points below the cell top, inside the column width less
                    // twice cellMargin.
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, SR_NO_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Y = currentYPoint + 3;
                    stringLayoutOptions.Width = SR_NO_COLUMN_WIDTH - cellMargin * 2;
                    stringLayoutOptions.Height = 30;
                    _page.Graphics.DrawString("S.No", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + SR_NO_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, DOC_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = DOC_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Doc", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + DOC_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, PLANNO_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = PLANNO_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Plan", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + PLANNO_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, PLAN_NAME_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = PLAN_NAME_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Plan Name", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + PLAN_NAME_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, TERM_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = TERM_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Term", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + TERM_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, PPT_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = PPT_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("PPT", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + PPT_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, MODE_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = MODE_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Mode", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + MODE_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, SA_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = SA_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Sum Assured", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + SA_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, DAB_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = DAB_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Dab Rider", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + DAB_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, PREMIUM_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = PREMIUM_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Premium", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + PREMIUM_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, SERVICE_TAX_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = SERVICE_TAX_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("G.S.T.", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + SERVICE_TAX_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, BONUS_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = BONUS_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Bonus", stringStyle, stringLayoutOptions);

                    xPoint = xPoint + BONUS_COLUMN_WIDTH + CELL_MARGIN;
                    DrawRectangle(_page, blueLightBrush, blackPen, xPoint, currentYPoint, MATURITY_COLUMN_WIDTH, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    stringLayoutOptions.X = xPoint;
                    stringLayoutOptions.Width = MATURITY_COLUMN_WIDTH - cellMargin * 2;
                    _page.Graphics.DrawString("Maturity", stringStyle, stringLayoutOptions);

                    // The data rows start directly under the 30-point header row.
                    currentYPoint = currentYPoint + 30;

                    // Right edge of the Maturity column, the end point of each row's separator
                    // line. With the widths above it is marginLeft plus 575.
                    lastPoint = xPoint + MATURITY_COLUMN_WIDTH;
                }

                // Data cells use textFont in a 10-point-high box, 3 points below the row top.
                // Numbers are right-aligned and text is left-aligned.
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                stringLayoutOptions.VerticalAlign = Xfinium.Pdf.Graphics.PdfStringVerticalAlign.Top;
                stringStyle.Font = textFont;
                xPoint = marginLeft;
                // The serial number is right-aligned. srNo is not reset on a page break, so
                // numbering continues across pages.
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Y = currentYPoint + 3;
                stringLayoutOptions.Width = SR_NO_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.Height = 10;
                _page.Graphics.DrawString(srNo.ToString(), stringStyle, stringLayoutOptions);

                xPoint = xPoint + SR_NO_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = DOC_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                // The commencement date prints as day/month/year, for example 05/03/2021.
                _page.Graphics.DrawString($"{row.Doc:dd/MM/yyyy}", stringStyle, stringLayoutOptions);

                xPoint = xPoint + DOC_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = 25 - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(row.PlanNo, stringStyle, stringLayoutOptions);

                xPoint = xPoint + 25 + CELL_MARGIN;
				stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = PLAN_NAME_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;

                // The plan name gets a suffix chosen by which interface the plan implements. The
                // first matching test wins, so a plan matching several tests gets only that one
                // suffix. CancerCoverOption is printed as its integer value, for example
                // "(Option-2)".
                if (row.Plan is ICancerCover)
                {
                    _page.Graphics.DrawString($"{row.Plan.Name} (Option-{(int)row.CancerCoverOption})", stringStyle, stringLayoutOptions);
                }
                else if (row.Plan is IDhanSanchay)
                {
                    _page.Graphics.DrawString($"{row.Plan.Name} ({row.SurvivalBenefitOption.ToString()}) Payout-{row.AnnuityMode}", stringStyle, stringLayoutOptions);
                }
                else if (row.Plan is ISurvivalBenefitOption)
                {
                    _page.Graphics.DrawString($"{row.Plan.Name} ({row.SurvivalBenefitOption.ToString()})", stringStyle, stringLayoutOptions);
                }
                else
                {
                    _page.Graphics.DrawString(row.Plan.Name, stringStyle, stringLayoutOptions);
                }

                xPoint = xPoint + PLAN_NAME_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = TERM_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(row.Term.ToString(), stringStyle, stringLayoutOptions);

                xPoint = xPoint + TERM_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = PPT_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(row.Ppt.ToString(), stringStyle, stringLayoutOptions);

                xPoint = xPoint + PPT_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = MODE_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Left;
                _page.Graphics.DrawString(row.Mode.ToString(), stringStyle, stringLayoutOptions);

                xPoint = xPoint + MODE_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = SA_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                // Helper.CurrencyFormat turns each amount into the text drawn in its column.
                premium = Helper.CurrencyFormat(row.Sa);
                _page.Graphics.DrawString(premium, stringStyle, stringLayoutOptions);

                xPoint = xPoint + SA_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = DAB_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                // The Dab column shows the sum assured of the row's rider with
                // Constants.DabRiderId. A row without that rider prints a formatted 0 rather than
                // a blank cell.
                var dab = row.Rider(Constants.DabRiderId);
                long dabSa = 0;
                if (dab != null)
                {
                    dabSa = dab.Sa;
                }
                premium = Helper.CurrencyFormat(dabSa);
                _page.Graphics.DrawString(premium, stringStyle, stringLayoutOptions);

                xPoint = xPoint + DAB_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = PREMIUM_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                premium = Helper.CurrencyFormat(row.Premium);
                _page.Graphics.DrawString(premium, stringStyle, stringLayoutOptions);

                xPoint = xPoint + PREMIUM_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = SERVICE_TAX_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                premium = Helper.CurrencyFormat(row.ServiceTax);
                _page.Graphics.DrawString(premium, stringStyle, stringLayoutOptions);

                xPoint = xPoint + SERVICE_TAX_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = BONUS_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                // A positive BonusRate is shown as is. Otherwise plans with IsGaApplicable show
                // GaRate for the row and its Doc, and any other plan leaves the cell empty.
                if (row.BonusRate > 0)
                    _page.Graphics.DrawString($"{row.BonusRate}", stringStyle, stringLayoutOptions);
                else if (row.Plan.IsGaApplicable)
                {
                    _page.Graphics.DrawString($"{row.Plan.GaRate(row, row.Doc)}", stringStyle, stringLayoutOptions);
                }

                xPoint = xPoint + BONUS_COLUMN_WIDTH + CELL_MARGIN;
                stringLayoutOptions.X = xPoint;
                stringLayoutOptions.Width = MATURITY_COLUMN_WIDTH - cellMargin * 2;
                stringLayoutOptions.HorizontalAlign = Xfinium.Pdf.Graphics.PdfStringHorizontalAlign.Right;
                // Annuity plans replace the maturity amount with the annuity computed from
                // AnnuityStartDate. Every other plan prints MaturityAmount.
                var maturity = (decimal)row.MaturityAmount;
                if (row.Plan is IAnnuity)
                {
                    maturity = row.Plan.Annuity(row, row.AnnuityStartDate, false);
                }
                premium = Helper.CurrencyFormat(maturity);
                _page.Graphics.DrawString(premium, stringStyle, stringLayoutOptions);

                // The separator runs 10 points below the row top, from marginLeft to lastPoint.
                // The cursor then moves 12 down, leaving 2 points before the next row.
                _page.Graphics.DrawLine(lightGrayPen, marginLeft, currentYPoint + 10, lastPoint, currentYPoint + 10);
                currentYPoint = currentYPoint + 12;

                // Breaks the page once fewer than 70 points remain below the cursor. On an
                // 842-point page that happens as soon as currentYPoint reaches 772.
                if (currentYPoint + 70 >= _page.Height)
                {
                    WarningFooter(viewModel);
                    ToBeContinued();

                    isFirstRecord = true;
                    // The current page's graphics are compressed and closed before AddPage, and
                    // the new page's letterhead and sub-heading are drawn fresh.
                    _page.Graphics.CompressAndClose();
                    AddPage(_page.Document);

                    PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
                    PrintSubHeading(viewModel);
                    currentYPoint = PAGE_PRINT_START;
                    xPoint = marginLeft;
                }
            }

            // The footer follows the last row on whichever page is current at that point.
            currentYPoint = PlanDetailFooter(viewModel, currentYPoint);
            currentYPoint = currentYPoint + 12;
            return currentYPoint;
		}
    }
}
