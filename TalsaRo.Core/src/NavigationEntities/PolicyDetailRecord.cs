/*
 * Holds an editable snapshot of one policy with its members, riders and top-ups or withdrawals,
 * plus plan-specific settings such as loyalty, annuity, bonus rates, survival and cancer options,
 * fund and NAV. Identity rests on Id alone, so two records with the same Id compare equal whatever
 * their other values.
 */
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class PolicyDetailRecord
    {
        /// <summary>
        /// Creates all three lists empty so members, riders and top-ups can be added straight away.
        /// </summary>
        public PolicyDetailRecord()
        {
            Members = new  List<PolicyMemberRecord>();
            Riders = new List<RiderDetailRecord>();
            TopupWithdrawals = new List<TopupWithdrawalRecord>();
        }
        public object Id { get; set; }
        public string PlanNo { get; set; }
        public IList<PolicyMemberRecord> Members { get; set; }
        public DateTime Doc { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        public int PayPremiumForYears { get; set; }
        public int AccumulationTerm { get; set; }
        public Mode Mode { get; set; }
        /// <summary>
        /// Read-only alias that always returns Mode.
        /// </summary>
        public Mode PlanMode { get { return Mode; } }
        public long Sa { get; set; }
        public decimal Premium { get; set; }
        public decimal PremiumWithTax { get; set; }
        public DateTime Fup { get; set; }
        public LoyaltyBasedOn LoyaltyBasedOn { get; set; }
        public decimal LaRate { get; set; }
        public AnnuityOption AnnuityOption { get; set; }
        public Mode AnnuityMode { get; set; }
        public decimal BonusRate { get; set; }
        public decimal BonusStepRate { get; set; }
        public decimal BonusRateAfterPpt { get; set; }
        public IList<RiderDetailRecord> Riders { get; set; }
        public int ChildAge { get; set; }
        public DateTime CalculationOn { get; set; }
        public bool Selected { get; set; }
        public long MaturityAmount { get; set; }
        public int Installment { get; set; }
        public Mode InstallmentMode { get; set; }
        public SurvivalBenefitOption SurvivalBenefitOption { get; set; }
        public CancerCoverOption CancerCoverOption { get; set; }
        public FundType FundType { get; set; }
        public decimal Nav { get; set; }
        public decimal AnnualReturn { get; set; }
        public bool KeralaCess { get; set; }
        public IList<TopupWithdrawalRecord> TopupWithdrawals { get; set; }
        /// <summary>
        /// Needs a non-null Id on this record; Ids are compared with Equals, so boxed values of the
        /// same type and value match.
        /// </summary>
        public override bool Equals(object entity)
        {
            return entity != null && entity is PolicyDetailRecord && Id.Equals((entity as PolicyDetailRecord).Id);
        }
    }
}
