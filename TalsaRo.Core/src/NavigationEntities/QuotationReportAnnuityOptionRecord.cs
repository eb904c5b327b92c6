/*
 * One row of annuity figures for a plan and AnnuityOption: a serial number, a description, decimal
 * amounts labelled Yly, Hly, Qly and Mly, commutation amounts and interest. Every value is only
 * stored; nothing here computes any of them.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class QuotationReportAnnuityOptionRecord
    {
        public int Sno { get; set; }

        public string PlanNo { get; set; }

        public AnnuityOption AnnuityOption { get; set; }

        public string AnnuityOptionDescription { get; set; }
        
        public decimal Yly { get; set; }
        
        public decimal Hly { get; set; }
        
        public decimal Qly { get; set; }
        
        public decimal Mly { get; set; }
        
        public decimal CommutationAmount { get; set; }
        
        public decimal CommutationPension { get; set; }
        
        public decimal Interest { get; set; }
    }
}
