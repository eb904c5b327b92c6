namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Sections and PDF pages of the quotation report, kept as JSON in the Setting table.
    /// Scenario1-3 are the policy years used for the early death and disability sections.
    /// </summary>
    public class QuotationSetting
    {
        public bool MaturityBreakup { get; set; }
        public bool Surrender { get; set; }
        public bool Medical { get; set; }
        public bool Yield { get; set; }
        public bool Commission { get; set; }
        public bool BenefitIllustration { get; set; }
        public bool OtherPremium { get; set; }
        public bool EarlyDeathBenefit { get; set; }
        public bool PermanentDisabilityBenefit { get; set; }
        public bool CashInHand { get; set; }
        public bool JeevanUmangPaidupFeature { get; set; }
        public bool PdfCoverPage { get; set; }
        public bool PdfHighlights { get; set; }
        public bool PdfPlanDetails { get; set; }
        public bool PdfCashFlow { get; set; }
        public bool PdfPrintGraph { get; set; }
        public bool PdfSummary { get; set; }
        public bool DisplayLogo { get; set; }
        public bool PrinterFriendlyPdf { get; set; }
        public int Scenario1 { get; set; }
        public int Scenario2 { get; set; }
        public int Scenario3 { get; set; }
    }
}
