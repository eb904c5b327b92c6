/*
 * Holds one result row: PolicyNo, PlanNo and a decimal Amount.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class VestedBonusResultRecord
    {
        public string PolicyNo { get; set; }
        public string PlanNo { get; set; }
        public decimal Amount { get; set; }
    }
}
