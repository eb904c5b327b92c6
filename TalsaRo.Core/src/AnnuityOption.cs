namespace TalsaRo.Core
{
    /// <summary>
    /// Annuity options; the numbers are the AnnuityOptionId of the annuity rate tables (options A to J of plan 850).
    /// </summary>
    public enum AnnuityOption
    {
        ForLife = 1,
        For5 = 2,
        For10 = 3,
        For15 = 4,
        For20 = 5,
        ReturnOfPurchasePrice = 6,
        Increasing3Percent = 7,
        ToSpouse50 = 8,
        ToSpouse100 = 9,
        ToSpouseRPP = 10
    }
}
