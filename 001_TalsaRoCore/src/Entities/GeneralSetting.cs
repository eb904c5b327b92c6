namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// General preferences, kept as JSON in the Setting table.
    /// </summary>
    public class GeneralSetting
    {
        public string PdfDirectory { get; set; }
        public string SmsSignature { get; set; }
        public bool UseKeralaCess { get; set; }
        public bool UseIllustrationBonusForJeevanUmang { get; set; }
    }
}
