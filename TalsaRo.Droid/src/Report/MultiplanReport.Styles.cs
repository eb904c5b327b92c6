/*
 * Holds the colours, fonts, pens and layout sizes that the MultiplanReport partial class draws
 * with, as instance fields built once for each report object and shared by every part of the
 * class.
 */
using System;
using Android.Content;
using Android.OS;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using TalsaRo.Core;

namespace TalsaRo.Droid.Report
{
    public partial class MultiplanReport
    {
        /// <summary>
        /// Starts empty rather than null, so it can be read before any heading is set.
        /// </summary>
        private String _heading = String.Empty;
        //brushes
        PdfBrush blueDarkBrush = new PdfBrush(new PdfRgbColor(Convert.ToByte(0), Convert.ToByte(124), Convert.ToByte(195)));
        /// <summary>
        /// Colour components pass through Convert.ToByte, which throws OverflowException for any
        /// value outside 0 to 255.
        /// </summary>
        PdfBrush blueMedBrush = new PdfBrush(new PdfRgbColor(Convert.ToByte(117), Convert.ToByte(197), Convert.ToByte(240)));
        PdfBrush blueLightBrush = new PdfBrush(new PdfRgbColor(Convert.ToByte(139), Convert.ToByte(205), Convert.ToByte(243)));
        PdfBrush blackBrush = new PdfBrush(PdfRgbColor.Black);
        PdfBrush headingBrush = new PdfBrush(new PdfRgbColor(Convert.ToByte(140), Convert.ToByte(86), Convert.ToByte(2)));
        PdfBrush whiteBrush = new PdfBrush(PdfRgbColor.White);
        PdfBrush textBrush = new PdfBrush(PdfRgbColor.Black);
        PdfBrush headerBrush = new PdfBrush(PdfRgbColor.White);
        /// <summary>
        /// Despite its name, this brush fills in red.
        /// </summary>
        PdfBrush AlternateBrush = new PdfBrush(PdfRgbColor.Red);
        //Dimensions

        double marginLeft = 10;

        double marginTop = 18;

        double marginBottom = 18;

        /// <summary>
        /// A 12-unit row leaves room above and below the 8-point textFont.
        /// </summary>
        double rowHeight = 12;

        double cellMargin = 1;

        double TimeLineMargin = 40;

        int LEVEL_MULTIPLIER = 30 ;

        PdfStandardFont textFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);

        PdfStandardFont bigTextFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

        PdfStandardFont boldTextFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 8);

        /// <summary>
        /// At 6 points, this is the smallest font here.
        /// </summary>
        PdfStandardFont TIMELINE_TEXT_FONT = new PdfStandardFont(PdfStandardFontFace.Helvetica, 6);

        PdfStandardFont smallHeaderFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 10);

        PdfStandardFont headerFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 14);

        PdfStandardFont bigHeaderFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 24);

        PdfStandardFont largeHeaderFont = new PdfStandardFont(PdfStandardFontFace.HelveticaBold, 35);
        //Pens
        PdfPen blackPen = new PdfPen(PdfRgbColor.Black, 0.5);

        /// <summary>
        /// Every pen uses a 0.5 line width, so lines of different colours keep the same weight.
        /// </summary>
        PdfPen lightGrayPen = new PdfPen(PdfRgbColor.LightGray, 0.5);

        /// <summary>
        /// Uses the same RGB as blueLightBrush, so lines drawn with it match fills in that colour.
        /// </summary>
        PdfPen BLUE_PEN = new PdfPen(new PdfRgbColor(Convert.ToByte(139), Convert.ToByte(205), Convert.ToByte(243)), 0.5);

        PdfPen WHITE_PEN = new PdfPen(PdfRgbColor.White, 0.5);

    }
}
