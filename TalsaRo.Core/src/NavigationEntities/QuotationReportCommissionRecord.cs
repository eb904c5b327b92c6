/*
 * Holds one commission report row for a plan: the Doc date, Term, Ppt, PlanMode and premium, then
 * first-year, second-year and subsequent-year amounts and a bonus. TotalCommissionWithBonus is
 * stored as given, not summed here.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class QuotationReportCommissionRecord
    {
        public string PlanNo { get; set; }

        public DateTime Doc { get; set; }

        public int Term { get; set; }
        
        public int Ppt { get; set; }
        
        public Mode PlanMode { get; set; }
        
        public decimal Premium { get; set; }
        
        public decimal FirstYear { get; set; }
        
        public decimal SecondYear { get; set; }
        
        public decimal SubsequentYear { get; set; }
        
        public decimal Bonus { get; set; }
        
        public decimal TotalCommissionWithBonus { get; set; }
    }
}
