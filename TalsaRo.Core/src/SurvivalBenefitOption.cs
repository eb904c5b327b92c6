namespace TalsaRo.Core
{
    /// <summary>
    /// Plan option; 0 means none chosen, and the number is the PlanOption of the premium rate table.
    /// </summary>
    public enum SurvivalBenefitOption
    {
        Option1 = 1,
        Option2 = 2,
        Option3 = 3,
        Option4 = 4
    }
}
