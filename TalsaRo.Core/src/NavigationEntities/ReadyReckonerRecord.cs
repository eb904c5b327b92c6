/*
 * One rate table row keyed by PlanId, Term and Ppt, holding a basic rate and premiums labelled
 * Yly, Hly, Qly and MlyEcs.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class ReadyReckonerRecord
    {
        public int PlanId { get; set; }

        public int Term { get; set; }
        
        public int Ppt { get; set; }
        
        public decimal BasicRate { get; set; }
        
        public decimal YlyPremium { get; set; }
        
        /// <summary>
        /// Each WithServiceTax value is a separate stored number; nothing here derives it from its
        /// plain counterpart or keeps the two consistent.
        /// </summary>
        public decimal YlyPremiumWithServiceTax { get; set; }
        
        public decimal HlyPremium { get; set; }
        
        public decimal HlyPremiumWithServiceTax { get; set; }
        
        public decimal QlyPremium { get; set; }
        
        public decimal QlyPremiumWithServiceTax { get; set; }
        
        public decimal MlyEcsPremium { get; set; }
        
        public decimal MlyEcsPremiumWithServiceTax { get; set; }
    }
}
