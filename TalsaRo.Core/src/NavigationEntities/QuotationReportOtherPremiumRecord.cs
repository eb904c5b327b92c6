/*
 * Holds one report row for a plan, with the Doc date, Term, Ppt and Sa, followed by decimal
 * premiums labelled Yly, Hly, Qly, MlyEcs, Mly, Single and Daily.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class QuotationReportOtherPremiumRecord
    {
        public string PlanNo { get; set; }
        
        public DateTime Doc { get; set; }
        
        public int Term { get; set; }
        
        public int Ppt { get; set; }
        
        /// <summary>
        /// Typed long, so only whole values fit, unlike the decimal premiums beside it.
        /// </summary>
        public long Sa { get; set; }
        
        public decimal Yly { get; set; }
        
        public decimal Hly { get; set; }
        
        public decimal Qly { get; set; }
        
        public decimal MlyEcs { get; set; }
        
        public decimal Mly { get; set; }
        
        public decimal Single { get; set; }
        
        public decimal Daily { get; set; }
    }
}
