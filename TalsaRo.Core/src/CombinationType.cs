namespace TalsaRo.Core
{
    /// <summary>
    /// Kind of combination; the number is the combination plan's Id stored as CombinationPlanId.
    /// </summary>
    public enum CombinationType
    {
        Retirement814 = 1,
        Retirement815 = 2,
        ChildCare833 = 3,
        FourTimesReturn817 = 4,
        SixTimesReturn817 = 5,
        FreeInsurance823 = 6,
        RegularIncomeAfter13Year = 7,
        RegularIncomeAfter16Year = 8,
        JeevanUmang832 = 9
    }
}
