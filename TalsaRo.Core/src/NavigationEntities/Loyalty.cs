/*
 * Gives a loyalty rate for one plan over a range of terms and a range of years.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class Loyalty
    {
        public int PlanId { get; set; }
        public int FromTerm { get; set; }
        public int ToTerm { get; set; }
        public int FromYear { get; set; }
        public int ToYear { get; set; }
        public decimal Rate { get; set; }
    }
}
