namespace TalsaRo.Core
{
    /// <summary>
    /// Setting row keys and data entry kinds; the number is the Id of the Setting table in both databases (Version = 1).
    /// </summary>
    public enum DataEntryType
    {
        Version = 1,
        GeneralSetting = 2,
        Quotation = 3,
        Combination = 4,
        PolicyStatus = 5,
        PremiumDueSetting = 6,
        SaveToFolder = 7,
        PortalDataImport = 8,
        PremiumMaturityCalculator = 9,
        SurrenderLoanCalculator = 10,
        MedicalCalculator = 11
    }
}
