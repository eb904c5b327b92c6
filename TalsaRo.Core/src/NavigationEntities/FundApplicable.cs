/*
 * Ties a fund type to its default flag, NAV and growth rate.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class FundApplicable
    {
        public FundType FundType { get; set; }
        public bool Default { get; set; }
        public decimal Nav { get; set; }
        public decimal Growth { get; set; }
    }
}
