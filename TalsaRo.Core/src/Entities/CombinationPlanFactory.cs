namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Types with no plan class of their own (free insurance, regular income after 16 years,
    /// Jeevan Umang) give null.
    /// </summary>
    public class CombinationPlanFactory : ICombinationPlanFactory
    {
        public ICombinationPlan CreateInstance(CombinationType id)
        {
            switch (id)
            {
                case CombinationType.Retirement814: return new Retirement814();
                case CombinationType.Retirement815: return new Retirement815();
                case CombinationType.FourTimesReturn817: return new FourTimesReturn817();
                case CombinationType.SixTimesReturn817: return new SixTimesReturn817();
                case CombinationType.ChildCare833: return new ChildCare833();
                case CombinationType.RegularIncomeAfter13Year: return new RegularIncomeAfter13Year();
                default: return null;
            }
        }
    }
}
