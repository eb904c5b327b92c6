namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Sections and PDF pages of the combination report, kept as JSON in the Setting table.
    /// </summary>
    public class CombinationSetting
    {
        public bool PdfCoverPage { get; set; }
        public bool PdfHighlights { get; set; }
        public bool PdfPlanDetails { get; set; }
        public bool PdfSummary { get; set; }
        public bool Surrender { get; set; }
        public bool OtherPremium { get; set; }
        public bool MaturityBreakup { get; set; }
        public bool Yield { get; set; }
    }
}
