namespace TalsaRo.Core
{
    /// <summary>
    /// The input a combination is designed from.
    /// </summary>
    public enum CombinationBasedOn
    {
        Income,
        Sa,
        Amt,
        InvestmentSingle,
        InvestmentYly,
        InvestmentMly
    }
}
