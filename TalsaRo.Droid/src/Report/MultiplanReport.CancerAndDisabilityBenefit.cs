/*
 * Draws report tables onto the current PDF page: a totals row for the early death table, a cancer
 * detection table with its own totals row, and a permanent disability table. Each table method
 * takes the current vertical position and may start a new page first. It then writes a title band,
 * a two-level column header and one 12-unit row per item, and returns the y where the next content
 * can start. Every page break runs the same steps: WarningFooter, CompressAndClose on the page
 * graphics, AddPage, letterhead and subheading, then printing resumes at PAGE_PRINT_START. Column
 * positions are fixed x offsets, so header, row and footer cells line up only while their widths
 * and steps are kept in step.
 */
using System;
using System.Linq;
using Android.Content.Res;
using Android.Graphics;
using TalsaRo.Core;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.ViewModels;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;

namespace TalsaRo.Droid.Report
{
	public partial class MultiplanReport
	{
		/// <summary>
		/// Draws one 10-unit-high totals row at y: a "Total" label cell, an empty Age cell and six
		/// right-aligned currency cells taken from the view model's precomputed TotalScenario1..3
		/// Premium/Return values. It returns y + 10 so the caller can continue below the row.
		/// </summary>
		private double EarlyDeathBenefitFooter(QuotationReportViewModel viewModel, double y)
		{
			// One appearance object and one layout object are reused for every cell, so each cell
			// must set its own X and Width before drawing.
			PdfStringAppearanceOptions stringFormatRight = new PdfStringAppearanceOptions();
			stringFormatRight.Brush = blackBrush;
			PdfStringLayoutOptions stringLayoutOption = new PdfStringLayoutOptions();
			stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Middle;

			// Top alignment replaces the Middle set just above, so text sits 3 units below the
			// cell top rather than centred.
			stringFormatRight.Font = boldTextFont;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Center;
			stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Top;

			// The row starts at a fixed x of 10, not at marginLeft, so it lines up with the table
			// above only while marginLeft is 10.
			double x = 10;

			// Every cell in this row is 10 high, and the returned y is lastY plus this value.
			var height = 10;
			var lastY = y;
			var cellPadding = 1f;
			string text = string.Empty;

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 60, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Y = lastY + 3;
			stringLayoutOption.Width = 60 - cellPadding * 2;
			// Y and Height are set once here and kept for every later cell in the row; only X,
			// Width and alignment change from cell to cell.
			stringLayoutOption.Height = 30 - cellPadding * 2;
			_page.Graphics.DrawString("Total", stringFormatRight, stringLayoutOption);
			// Each step is the cell width plus a 2-unit gap: 60 + 2 here, 20 + 2 for Age, then 58
			// + 2 for each value cell.
			x += 62;

			//Age
			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 20, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			x += 22;
			// The Age cell above is drawn empty, and from here on the text switches to right
			// alignment so amounts line up on their right edge.
			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			// Amounts go through Helper.CurrencyFormat, matching how the table rows above format
			// the same values.
			text = Helper.CurrencyFormat(viewModel.TotalScenario1Premium);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
			x += 60;

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			text = Helper.CurrencyFormat(viewModel.TotalScenario1Return);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
			x += 60;

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			text = Helper.CurrencyFormat(viewModel.TotalScenario2Premium);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
			x += 60;

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			text = Helper.CurrencyFormat(viewModel.TotalScenario2Return);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
			x += 60;

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			text = Helper.CurrencyFormat(viewModel.TotalScenario3Premium);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
			x += 60;

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			text = Helper.CurrencyFormat(viewModel.TotalScenario3Return);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);

			// Only the row height is added, so a caller that wants a gap before the next content
			// must add it itself.
			return lastY + height;
		}
		
		/// <summary>
		/// Draws the cancer detection table from CancerCoverBenefitItems starting at y, then its
		/// totals row, and returns the y below the totals. The header is drawn before the first row
		/// and again after each page break, because isFirstRow is reset on every break.
		/// </summary>
		private double CancerCoverBenefit(QuotationReportViewModel viewModel, double y)
		{
			var last_y = y;
			var x = this.marginLeft;
			double lastGapX = 0.0f;

			// The check uses integer arithmetic: 7 items give 7 * 10 / 2 = 35, so the table moves
			// to a new page only if y + 35 exceeds the page height. This is a rough estimate of
			// half the table's height; rows that still overflow are handled by the check inside
			// the loop.
			if ((last_y + viewModel.CancerCoverBenefitItems.Count() * 10 / 2) > this._page.Height)
			{
				// The warning footer goes on the old page before its graphics are closed. Once
				// CompressAndClose has run, nothing more can be drawn on that page.
				WarningFooter(viewModel);
				// Dispose the PdfGraphics object to save all changes to the page.
				this._page.Graphics.CompressAndClose();
				// Add new page to pdf document.
				this.AddPage(this._page.Document);
				// A new page repeats the letterhead and subheading before any table content, so
				// each page of the report carries them.
				PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
				PrintSubHeading(viewModel);
				// Printing resumes at the fixed start position below the letterhead. x is reset so
				// the header starts at the left margin.
				last_y = PAGE_PRINT_START;
				x = this.marginLeft;
			}

			// The table-gap constant is added even on a fresh page, separating the table from the
			// subheading or from earlier content.
			last_y += GAP_BETWEEN_TWO_TABLES;

			PdfStringAppearanceOptions stringFormatRight = new PdfStringAppearanceOptions();
			stringFormatRight.Brush = blackBrush;
			PdfStringLayoutOptions stringLayoutOption = new PdfStringLayoutOptions();
			stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Middle;

			// True whenever the next row is the first on its page, which makes the loop draw the
			// title band and column header before that row.
			var isFirstRow = true;
			string text = string.Empty;
			// With no items, the loop body never runs and no title or header is drawn, but the
			// totals row below is still drawn with zero sums.
			foreach (var item in viewModel.CancerCoverBenefitItems)
			{
				// Bold centred text is set at the start of every pass because each data row
				// switches to the regular font and left or right alignment.
				stringFormatRight.Font = boldTextFont;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Center;
				stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Top;

				if (isFirstRow)
				{

					isFirstRow = false;

					// A 1-unit dark rule spans the page width minus 20 (10 units of margin on each
					// side when marginLeft is 10). last_y then moves past it.
					this._page.Graphics.DrawRectangle(blueDarkBrush, x, last_y, (this._page.Width - 20), 1, 0.0f);
					last_y = last_y + 1;
					// Title band 20 high. The title is drawn 3 units below its top, and last_y
					// then moves 20 down to the column header.
					DrawRectangle(_page, blueLightBrush, blackPen, x, last_y, (this._page.Width - 20), 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					last_y += 3;
					_page.Graphics.DrawString("Cancer Detection Benefit Analysis", headerFont, blackBrush, this.marginLeft, last_y);
					last_y += 20;

					// The column header block is 30 high. Date and Age cells fill its full height,
					// while each scenario group is split into a group title and Premium/Returns
					// subcells starting 17 units down.
					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y, 60, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Y = last_y + 3;
					stringLayoutOption.Width = 60 - cellMargin * 2;
					stringLayoutOption.Height = 30 - cellMargin * 2;
					_page.Graphics.DrawString("Date", stringFormatRight, stringLayoutOption);
					x += 62;

					//Age
					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y, 20, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Width = 20 - cellMargin * 2;
					_page.Graphics.DrawString("Age", stringFormatRight, stringLayoutOption);
					x += 22;

					// The group cell is 118 wide, which covers two 58-wide subcells plus the
					// 2-unit gap between them. Its height is the table-gap constant.
					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y, 118, GAP_BETWEEN_TWO_TABLES, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Width = 120 - cellMargin * 2;
					_page.Graphics.DrawString("Stage I - " + viewModel.EarlyDeathScenario1Heading, stringFormatRight, stringLayoutOption);
					// The subcells at last_y + 17, 13 high, end at last_y + 30, the bottom of the
					// header block.
					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					// The shared layout Y is moved down 17 to the subheader row. It is moved back
					// up before the second group title and down again for its subheaders.
					stringLayoutOption.Y += 17;
					stringLayoutOption.Width = 58 - cellMargin * 2;
					_page.Graphics.DrawString("Premium", stringFormatRight, stringLayoutOption);
					x += 60;

					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Width = 58 - cellMargin * 2;
					_page.Graphics.DrawString("Returns", stringFormatRight, stringLayoutOption);
					x += 60;

					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y, 118, GAP_BETWEEN_TWO_TABLES, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					// Returns text to the group title row for the second scenario group.
					stringLayoutOption.Y -= 17;
					stringLayoutOption.Width = 120 - cellMargin * 2;
					_page.Graphics.DrawString("Stage II - " + viewModel.EarlyDeathScenario1Heading, stringFormatRight, stringLayoutOption);
					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Y += 17;
					stringLayoutOption.Width = 58 - cellMargin * 2;
					_page.Graphics.DrawString("Premium", stringFormatRight, stringLayoutOption);
					x += 60;

					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y + 17, 58, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Width = 58 - cellMargin * 2;
					_page.Graphics.DrawString("Returns", stringFormatRight, stringLayoutOption);
					// Moves past the 30-unit header block so the first data row starts beneath it.
					last_y += 30;

					// Right edge of the last header cell: marginLeft + 62 + 22 + 60 + 60 + 60 + 58
					// = marginLeft + 322. The row separator lines stop here.
					lastGapX = x + 58;
				}

				// Data rows use the regular font. x restarts at the left margin because the header
				// left it at the last column.
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Left;
				stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Top;
				stringFormatRight.Font = textFont;
				x = this.marginLeft;

				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Left;
				stringLayoutOption.X = x;
				// Row text starts 3 units below the row top, in a 10-unit box; the row advance
				// below is 12.
				stringLayoutOption.Y = last_y + 3;
				stringLayoutOption.Width = 60 - cellMargin * 2;
				stringLayoutOption.Height = 10;
				// In a custom .NET date format, "/" is replaced by the current culture's date
				// separator, so the printed separator may differ from a slash.
				_page.Graphics.DrawString(item.Date.ToString("dd/MM/yyyy"), stringFormatRight, stringLayoutOption);
				x += 62;

				stringLayoutOption.X = x;
				stringLayoutOption.Width = 20 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Left;
				_page.Graphics.DrawString(item.Age.ToString(), stringFormatRight, stringLayoutOption);
				x += 22;

				// The four value cells are laid out 60 wide with a 60 step. The header subcells
				// they sit under are 58 wide with the same step, so right-aligned amounts reach 2
				// units past each header cell's right edge.
				stringLayoutOption.X = x;
				stringLayoutOption.Width = 60 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
				text = Helper.CurrencyFormat(item.Scenario1Premium);
				_page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
				x += 60;

				stringLayoutOption.X = x;
				stringLayoutOption.Width = 60 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
				text = Helper.CurrencyFormat(item.Scenario1Return);
				_page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
				x += 60;

				stringLayoutOption.X = x;
				stringLayoutOption.Width = 60 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
				text = Helper.CurrencyFormat(item.Scenario2Premium);
				_page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
				x += 60;

				stringLayoutOption.X = x;
				stringLayoutOption.Width = 60 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
				text = Helper.CurrencyFormat(item.Scenario2Return);
				_page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
				x += 58;

				// A light grey separator is drawn 10 units below the row top, running from the
				// left margin to the header's right edge.
				this._page.Graphics.DrawLine(lightGrayPen, this.marginLeft, last_y + 10, lastGapX, last_y + 10);

				// Each row takes 12 units: 10 for the text box and 2 of spacing.
				last_y += 12;
				// A new page starts once fewer than 70 units remain below the next row's top. This
				// leaves room for the totals row and the warning footer.
				if ((last_y + 70) >= this._page.Height)
				{
					WarningFooter(viewModel);
					// Dispose the PdfGraphics object to save all changes to the page.
					this._page.Graphics.CompressAndClose();

					// Setting this flag makes the next item redraw the title band and column
					// header on the new page.
					isFirstRow = true;
					// Add new page to pdf document.
					this.AddPage(this._page.Document);
					PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
					PrintSubHeading(viewModel);
					last_y = PAGE_PRINT_START;
					x = this.marginLeft;
				}
			}

			// The totals row goes directly under the last data row, or at PAGE_PRINT_START if the
			// last row triggered a page break. Its return value is not used; the caller adds the
			// row's 10-unit height itself.
			CancerDetectionBenefitFooter(viewModel, last_y);
			last_y += 10;

			return last_y;
		}

		/// <summary>
		/// Draws the totals row for the cancer detection table at y and returns y + 10. It computes
		/// its four sums from all CancerCoverBenefitItems, including rows printed on earlier pages.
		/// </summary>
		private double CancerDetectionBenefitFooter(QuotationReportViewModel viewModel, double y)
		{
			PdfStringAppearanceOptions stringFormatRight = new PdfStringAppearanceOptions();
			stringFormatRight.Brush = blackBrush;
			PdfStringLayoutOptions stringLayoutOption = new PdfStringLayoutOptions();
			stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Middle;

			stringFormatRight.Font = boldTextFont;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Center;
			stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Top;

			double x = 10;

			var height = 10;
			var lastY = y;
			var cellPadding = 1f;
			string text = string.Empty;

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 60, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Y = lastY + 3;
			stringLayoutOption.Width = 60 - cellPadding * 2;
			stringLayoutOption.Height = 30 - cellPadding * 2;
			_page.Graphics.DrawString("Total", stringFormatRight, stringLayoutOption);
			x += 62;

			// LINQ Sum returns 0 for an empty sequence, so an empty table shows zero totals
			// instead of failing.
			var totalScenario1Premium = viewModel.CancerCoverBenefitItems.Sum(item => item.Scenario1Premium);

			//Age
			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 20, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			x += 22;
			// The Age cell above is drawn empty. The four value cells below use the same 58 width
			// and 60 step as the table header, starting at x = 10 + 62 + 22 = 94.
			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			text = Helper.CurrencyFormat(totalScenario1Premium);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);

			var totalScenario1Return = viewModel.CancerCoverBenefitItems.Sum(item => item.Scenario1Return);
			x += 60;

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			text = Helper.CurrencyFormat(totalScenario1Return);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
			x += 60;

			var totalScenario2Premium = viewModel.CancerCoverBenefitItems.Sum(item => item.Scenario2Premium);

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			text = Helper.CurrencyFormat(totalScenario2Premium);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
			x += 60;

			var totalScenario2Return = viewModel.CancerCoverBenefitItems.Sum(item => item.Scenario2Return);

			DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, lastY, 58, height, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
			stringLayoutOption.X = x;
			stringLayoutOption.Width = 58 - cellPadding * 2;
			stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
			text = Helper.CurrencyFormat(totalScenario2Return);
			this._page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
			x += 60;

			// Only the row height is added; CancerCoverBenefit adds its own 10 and does not read
			// this value.
			return lastY + height;
		}

		/// <summary>
		/// Draws the permanent disability table from PermanentDisabilityItems, with the same
		/// page-break, header-repeat and row-advance rules as the cancer table, then calls
		/// PermanentDisabilityBenefitFooter and returns the y 10 units below the position passed to
		/// it.
		/// </summary>
		private double PermanentDisabilityBenefit(QuotationReportViewModel viewModel, double y)
		{
			var last_y = y;
			var x = this.marginLeft;
			double lastGapX = 0.0f;

			// Same integer estimate as the cancer table: for example 4 items give 4 * 10 / 2 = 20
			// units of required space before the table moves to a new page.
			if ((last_y + viewModel.PermanentDisabilityItems.Count() * 10 / 2) > this._page.Height)
			{
				WarningFooter(viewModel);
				// Dispose the PdfGraphics object to save all changes to the page.
				this._page.Graphics.CompressAndClose();
				// Add new page to pdf document.
				this.AddPage(this._page.Document);
				PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
				PrintSubHeading(viewModel);
				last_y = PAGE_PRINT_START;
				x = this.marginLeft;
			}

			last_y += GAP_BETWEEN_TWO_TABLES;

			PdfStringAppearanceOptions stringFormatRight = new PdfStringAppearanceOptions();
			stringFormatRight.Brush = blackBrush;
			PdfStringLayoutOptions stringLayoutOption = new PdfStringLayoutOptions();
			stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Middle;

			var isFirstRow = true;
			string text = string.Empty;
			foreach (var item in viewModel.PermanentDisabilityItems)
			{
				stringFormatRight.Font = boldTextFont;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Center;
				stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Top;

				if (isFirstRow)
				{

					isFirstRow = false;

					this._page.Graphics.DrawRectangle(blueDarkBrush, x, last_y, (this._page.Width - 20), 1, 0.0f);
					last_y = last_y + 1;
					DrawRectangle(_page, blueLightBrush, blackPen, x, last_y, (this._page.Width - 20), 20, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					last_y += 3;
					// The title band has the same layout as the cancer table: a 1-unit rule, a
					// 20-unit band with text 3 units down, then the 30-unit column header.
					_page.Graphics.DrawString("Permanent Disability Benefit", headerFont, blackBrush, this.marginLeft, last_y);
					last_y += 20;

					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y, 60, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Y = last_y + 3;
					stringLayoutOption.Width = 60 - cellMargin * 2;
					stringLayoutOption.Height = 30 - cellMargin * 2;
					_page.Graphics.DrawString("Date", stringFormatRight, stringLayoutOption);
					x += 62;

					//Age
					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y, 20, 30, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Width = 20 - cellMargin * 2;
					_page.Graphics.DrawString("Age", stringFormatRight, stringLayoutOption);
					x += 22;

					// The single group cell is 254 wide, covering four 62-wide subcells plus three
					// 2-unit gaps (4 * 62 + 3 * 2 = 254). It carries the view model's heading
					// text.
					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y, 254, GAP_BETWEEN_TWO_TABLES, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Width = 246 - cellMargin * 2;
					_page.Graphics.DrawString(viewModel.PermanentDisabilityHeading, stringFormatRight, stringLayoutOption);
					// Four subheaders, each 62 wide with a 64 step, sit in the lower 13 units of
					// the header block, at last_y + 17.
					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y + 17, 62, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Y += 17;
					stringLayoutOption.Width = 62 - cellMargin * 2;
					_page.Graphics.DrawString("Normal Cover", stringFormatRight, stringLayoutOption);
					x += 64;

					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y + 17, 62, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Width = 62 - cellMargin * 2;
					_page.Graphics.DrawString("Accident Cover", stringFormatRight, stringLayoutOption);
					x += 64;

					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y + 17, 62, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Width = 62 - cellMargin * 2;
					_page.Graphics.DrawString("Premium", stringFormatRight, stringLayoutOption);
					x += 64;

					DrawRectangle(_page, blueLightBrush, WHITE_PEN, x, last_y + 17, 62, 13, 0, viewModel.QuotationSetting.PrinterFriendlyPdf);
					stringLayoutOption.X = x;
					stringLayoutOption.Width = 62 - cellMargin * 2;
					_page.Graphics.DrawString("Returns", stringFormatRight, stringLayoutOption);
					last_y += 30;

					// Right edge of the last subheader: marginLeft + 62 + 22 + 64 * 3 + 62 =
					// marginLeft + 338. The row separators stop here.
					lastGapX = x + 62;
				}

				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Left;
				stringLayoutOption.VerticalAlign = PdfStringVerticalAlign.Top;
				stringFormatRight.Font = textFont;
				x = this.marginLeft;

				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Left;
				stringLayoutOption.X = x;
				stringLayoutOption.Y = last_y + 3;
				stringLayoutOption.Width = 60 - cellMargin * 2;
				stringLayoutOption.Height = 10;
				_page.Graphics.DrawString(item.Date.ToString("dd/MM/yyyy"), stringFormatRight, stringLayoutOption);
				x += 62;

				stringLayoutOption.X = x;
				stringLayoutOption.Width = 20 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Left;
				_page.Graphics.DrawString(item.Age.ToString(), stringFormatRight, stringLayoutOption);
				x += 22;

				// The value cells here match the header widths (62 wide, 64 step), so amounts
				// align exactly under each subheader.
				stringLayoutOption.X = x;
				stringLayoutOption.Width = 62 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
				text = Helper.CurrencyFormat(item.NormalRiskCover);
				_page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
				x += 64;

				stringLayoutOption.X = x;
				stringLayoutOption.Width = 62 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
				text = Helper.CurrencyFormat(item.AccidentRiskCover);
				_page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
				x += 64;

				stringLayoutOption.X = x;
				stringLayoutOption.Width = 62 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
				text = Helper.CurrencyFormat(item.Premium);
				_page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
				x += 64;

				stringLayoutOption.X = x;
				stringLayoutOption.Width = 62 - cellMargin * 2;
				stringLayoutOption.HorizontalAlign = PdfStringHorizontalAlign.Right;
				text = Helper.CurrencyFormat(item.Returns);
				_page.Graphics.DrawString(text, stringFormatRight, stringLayoutOption);
				x += 60;

				// Same separator rule as the cancer table: 10 units below the row top, across the
				// full table width.
				this._page.Graphics.DrawLine(lightGrayPen, this.marginLeft, last_y + 10, lastGapX, last_y + 10);

				last_y += 12;
				// Rows continue on the current page while at least 70 units remain below the next
				// row's top.
				if ((last_y + 70) >= this._page.Height)
				{
					WarningFooter(viewModel);
					// Dispose the PdfGraphics object to save all changes to the page.
					this._page.Graphics.CompressAndClose();

					// Forces the title band and column header to be redrawn before the next item
					// on the new page.
					isFirstRow = true;
					// Add new page to pdf document.
					this.AddPage(this._page.Document);
					PrintLetterHead(_page, viewModel.QuotationSetting.DisplayLogo, viewModel.QuotationSetting.PrinterFriendlyPdf);
					PrintSubHeading(viewModel);
					last_y = PAGE_PRINT_START;
					x = this.marginLeft;
				}
			}

			// The footer is drawn at the row position after the loop. As in the cancer table, its
			// return value is ignored and 10 is added here.
			PermanentDisabilityBenefitFooter(viewModel, last_y);
			last_y += 10;

			return last_y;
		}
	}
}
