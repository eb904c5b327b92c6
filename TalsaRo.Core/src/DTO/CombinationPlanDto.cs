/*
 * SQLite row for the CombinationPlan table: one plan within a combination, found through
 * CombinationId. PlanId, Mode and the other codes are stored as raw integers rather than enums, so
 * their meaning lives in the code that reads them. The nullable fields may be left null in a
 * stored row.
 */
using System;
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("CombinationPlan")]
    public class CombinationPlanDto : IDto
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string CombinationId { get; set; }
        public DateTime Doc { get; set; }
        public int PlanId { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        /// <summary>
        /// Sa is a whole-number long, while Premium and the other money fields are decimal.
        /// </summary>
        public long Sa { get; set; }
        public int Mode { get; set; }
        public decimal Premium { get; set; }
        public decimal BonusRate { get; set; }
        public decimal BonusIncreaseRate { get; set; }
        public int? ChildAge { get; set; }
        public decimal MaturityAmount { get; set; }
        public int? AnnuityOptionId { get; set; }
        public int? AnnuityMode { get; set; }
        public decimal? Annuity { get; set; }
        public decimal? Nco { get; set; }
        public int? LoyaltyBasedOn { get; set; }
        public decimal? LoyaltyRate { get; set; }
        public int? Installment { get; set; }
        public int? InstallmentMode { get; set; }
        public decimal? ExtraPremium { get; set; }
        public int? ClassType { get; set; }
    }
}
