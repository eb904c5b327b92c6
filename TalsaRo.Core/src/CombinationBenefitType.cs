namespace TalsaRo.Core
{
    /// <summary>
    /// Purpose of a combination payout.
    /// </summary>
    public enum CombinationBenefitType
    {
        Investment,
        Retirement,
        Graduation,
        PostGraduation,
        Marriage
    }
}
