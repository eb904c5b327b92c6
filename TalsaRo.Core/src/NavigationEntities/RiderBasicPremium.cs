/*
 * One rate row keyed by a byte RiderId (0 to 255), PlanId, Age, Term and Ppt, with separate Rate
 * and FemaleRate decimals.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class RiderBasicPremium
    {
        public byte RiderId { get; set; }

        public int PlanId { get; set; }

        public int Age { get; set; }

        public int Term { get; set; }

        public int Ppt { get; set; }
        
        public decimal Rate { get; set; }
        
        public decimal FemaleRate { get; set; }
    }
}
