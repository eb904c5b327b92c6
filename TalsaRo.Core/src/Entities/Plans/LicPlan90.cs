/*
 * Defines plan 90 as a fixed set of product rules on top of LicPlan. These cover identity,
 * entry-age, term and sum-assured limits, allowed payment modes, rebate and tax hooks, riders,
 * required input fields and commission rates. Most members return constants, and the rate-like
 * hooks forward to shared helpers such as ModeRebate.Common, SaRebate.Common and Commission. The
 * limits are checked by the separate LicPlan90Validator returned from Validator, which reads
 * several of them back through PolicyDetail.Plan. Ppt ties the premium-paying term to the policy
 * term and caps it with MaturityAge.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Marked IEndowment; its maturity breakup is produced by Helpers.MaturityBreakup.Endowment.
    /// </summary>
    public class LicPlan90 : LicPlan, IEndowment
    {
        /// <summary>
        /// All eight services are passed straight to LicPlan; this class keeps no state of its own.
        /// </summary>
        public LicPlan90(IBasicPremiumService basicPremiumService, IBonusService bonusService,
            IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        /// <summary>
        /// PremiumRateType returns this same value, so changing the Id also changes the premium
        /// rate key.
        /// </summary>
        public override int Id
        {
            get { return 90; }
        }

        public override string No
        {
            get { return "90"; }
        }

        public override string Name
        {
            get { return "Marriage End./Educational Annu."; }
        }

        /// <summary>
        /// LicPlan90Validator does not compare Doc with this date directly but with the
        /// financial-year start that Helper.FinancialYearStartDate derives from it.
        /// </summary>
        public override DateTime StartDate
        {
            get { return new DateTime(1985, 7, 1); }
        }

        /// <summary>
        /// Entry ages run from 18 to 60. LicPlan90Validator checks Age against this range and
        /// separately requires AgeLastBirthday of at least 18.
        /// </summary>
        public override int MinEntryAge
        {
            get { return 18; }
        }

        public override int MaxEntryAge
        {
            get { return 60; }
        }

        /// <summary>
        /// The 5-year minimum is also the lower bound that Ppt applies before offering a paying
        /// term.
        /// </summary>
        public override int MinTerm()
        {
            return 5;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        /// <summary>
        /// int.MaxValue leaves no practical upper limit, so the SAWithinRange rule in effect
        /// enforces only MinSa.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// Caps age plus term in Ppt and matches the fixed limit of 70 in LicPlan90Validator. For
        /// example, entry age 45 allows at most a 25-year term.
        /// </summary>
        public override int MaturityAge()
        {
            return 70;
        }

        /// <summary>
        /// BonusType and FabType return the same "ENP" key.
        /// </summary>
        protected override string BonusType
        {
            get { return "ENP"; }
        }

        protected override string FabType
        {
            get { return "ENP"; }
        }

        public override int PremiumRateType
        {
            get { return Id; }
        }

        /// <summary>
        /// The ppt argument is ignored, so every paying term allows the same six modes, including
        /// plain monthly (Mly) alongside MlyECS and SSS.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
            {
                Core.Mode.Yly,
                Core.Mode.Hly,
                Core.Mode.Qly,
                Core.Mode.Mly,
                Core.Mode.MlyECS,
                Core.Mode.SSS
            };
        }

        /// <summary>
        /// A zero tax rate here, together with the zero high-premium and special rebates below,
        /// means none of these adjustments applies to this plan.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.Common(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.SaRebate.Common(policyDetail, calculationOn);
        }

        protected override decimal HighPremiumRebate(decimal premium, PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal SpecialRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// The SAMultipleOf rule checks this with a modulo: 55000 leaves 0 and passes, while 52000
        /// leaves 2000 and fails.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable
        {
            get { return "1"; }
        }

        /// <summary>
        /// A loan is allowed only once YearsCompleted as of calculationOn reaches 3, regardless of
        /// how many premiums were paid.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        /// <summary>
        /// Each call resolves the riders again through RiderService. Only the DAB rider is AutoAdd;
        /// the term, CI and CI/PWB riders must be chosen explicitly.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd =  true,
                    Inbuilt = false
                },
                 new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.TermRiderId),
                    AutoAdd =  false,
                    Inbuilt = false
                },
                new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.CiRiderId),
                    AutoAdd =  false,
                    Inbuilt = false
                },
                 new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.CiPwbRiderId),
                    AutoAdd =  false,
                    Inbuilt = false
                }
            };
        }

        /// <summary>
        /// A new LicPlan90Validator is created on every access rather than being cached.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return new LicPlan90Validator(); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// Holder, term, mode and sum assured are mandatory inputs; no proposer field is listed.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord
                {
                    Field = Field.Holder,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Term,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Mode,
                    Required = true
                },
                new RequiredFieldRecord
                {
                    Field = Field.Sa,
                    Required = true
                }
            };
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        public override DateTime EndDate
        {
            get
            {
                return new DateTime(2013, 12, 31);
            }
        }

        /// <summary>
        /// Returns at most one paying term, equal to the policy term, and an empty list when the
        /// term is below MinTerm or age + term exceeds MaturityAge. For example, age 40 and term 25
        /// give 65, so [25]; age 50 and term 25 give 75, so an empty list. The accumulation term
        /// and survival benefit option play no part.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppts = new List<int>();

            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppts.Add(term);
            }

            return ppts;
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// The backdating suggestion and the back-date month count both use the lean-period rules
        /// in BackDating.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateLeanMonth(policyDetail);

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);

        /// <summary>
        /// Returns an empty highlight list on every call; only HighlightsImage carries a value.
        /// </summary>
        protected override IList<string> GetHighlights() => new List<string>();

        public override string HighlightsImage => "familystate.png";
    }
}
