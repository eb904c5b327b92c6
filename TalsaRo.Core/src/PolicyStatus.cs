namespace TalsaRo.Core
{
    /// <summary>
    /// Status of a policy in the register (stored as its number).
    /// </summary>
    public enum PolicyStatus
    {
        Inforce,
        Lapsed,
        Paidup,
        FullyPaidup,
        Matured,
        MaturedPaidup,
        Surrendered,
        Claimed,
        ExtendedClaimConcession,
        Unknown
    }
}
