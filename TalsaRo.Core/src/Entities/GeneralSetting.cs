namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// General preferences, kept as JSON in the Setting table.
    /// </summary>
    public class GeneralSetting
    {
        public string PdfDirectory { get; set; } = string.Empty;
        public string SmsSignature { get; set; } = string.Empty;
        public bool UseKeralaCess { get; set; }
        public bool UseIllustrationBonusForJeevanUmang { get; set; }
    }
}
