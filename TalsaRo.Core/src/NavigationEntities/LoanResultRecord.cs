/*
 * Holds the loan value computed for one policy and plan number.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class LoanResultRecord
    {
        public string PolicyNo { get; set; }
        public string PlanNo { get; set; }
        public decimal LoanValue { get; set; }
    }
}
