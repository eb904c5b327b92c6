namespace TalsaRo.Core
{
    /// <summary>
    /// Kind of amount in a maturity breakup.
    /// </summary>
    public enum MaturityType
    {
        SA,
        MaturitySA,
        Bonus,
        FAB,
        Loyalty,
        GA,
        Premium,
        Annuity,
        FundValue,
        MortalityCharges,
        GuaranteedIncomeBenefit,
        GuaranteedTerminalBenefit
    }
}
