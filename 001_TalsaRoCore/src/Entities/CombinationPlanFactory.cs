namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Types with no plan class of their own (child care, regular income, free insurance) give
    /// null.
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
                default: return null;
            }
        }
    }
}
