namespace TalsaRo.Core
{
    /// <summary>
    /// What the loyalty addition rate is applied to.
    /// </summary>
    public enum LoyaltyBasedOn
    {
        Sa,
        SaYly,
        Msa,
        MsaYly,
        Percentage
    }
}
