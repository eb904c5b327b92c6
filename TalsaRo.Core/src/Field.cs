namespace TalsaRo.Core
{
    /// <summary>
    /// Input fields a plan can require.
    /// </summary>
    public enum Field
    {
        Holder,
        HolderGender,
        JointHolder,
        Proposer,
        ChildAge,
        Term,
        Ppt,
        PayPremiumForYears,
        Mode,
        Sa,
        Msa,
        Premium,
        Loyalty,
        SurvivalBenefitOption,
        CancerCoverOption,
        UnitLink
    }
}
