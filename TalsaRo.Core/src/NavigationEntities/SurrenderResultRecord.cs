/*
 * Stores the policy and plan numbers with a decimal SurrenderValue, as given.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class SurrenderResultRecord
    {
        public string PolicyNo { get; set; }

        public string PlanNo { get; set; }

        public decimal SurrenderValue { get; set; }
    }
}
