/*
 * Defines plan 832, a child plan for entry ages 0 to 12 whose term always runs to age 25, as a set
 * of overrides on LicPlanNew. Term() derives the single allowed term from Age, and Ppt() makes Ppt
 * equal to that term. SurvivalAmount holds the payout logic: 20% of Sa when the holder reaches
 * ages 18, 20 and 22, and 40% of Sa plus bonus and FAB at maturity. ReturnSchedule,
 * SurvivalBenefitPaid, PaidupValue and GsvCalculation all build on SurvivalAmount. Validation is
 * handed to LicPlan832Validator, which is created anew on every read of Validator.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Most members return fixed plan parameters. The members that compute something are Ppt, Term,
    /// RiskStartDate, SurvivalAmount, the members built on SurvivalAmount, and
    /// RiskCoverBeforeRiskDate.
    /// </summary>
    public class LicPlan832 : LicPlanNew, IMoneyback, IChild
    {
        public LicPlan832(IBasicPremiumService basicPremiumService, 
            IBonusService bonusService, 
            IFabService fabService, 
            ISurrenderService surrenderService, 
            IRiderService riderService, 
            ILoyaltyService loyaltyService, 
            ISurrenderGsvService surrenderGsvService, 
            ISurrenderGsvBonusService surrenderGsvBonusService) 
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, 
                  surrenderGsvService, surrenderGsvBonusService)
        {
        }
        public override int Id
        {
            get { return 832; }
        }
        public override string No
        {
            get { return "832"; }
        }
        public override string Name
        {
            get { return "New Children Money Back"; }
        }
        public override DateTime StartDate
        {
            get { return new DateTime(2015, 3, 4); }
        }

        public override int MinEntryAge
        {
            get { return 0; }
        }
        public override int MaxEntryAge
        {
            get { return 12; }
        }
        /// <summary>
        /// MinTerm and MaxTerm follow from the entry ages and MaturityAge 25: entry age 12 gives 25
        /// - 12 = 13, and entry age 0 gives 25.
        /// </summary>
        public override int MinTerm()
        {
            return 13;
        }
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }
        public override int MinSa(PolicyDetail policyDetail)
        {
            return 100000;
        }
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }
        public override int MaturityAge()
        {
            return 25;
        }

        /// <summary>
        /// These strings and numbers are lookup keys, not amounts. FabType, SurrenderTable and both
        /// GSV types use the same keys as plan 833, so changing one here switches the table that is
        /// read.
        /// </summary>
        protected override string BonusType
        {
            get { return "832"; }
        }
        protected override string FabType
        {
            get { return "ENP"; }
        }
        public override int PremiumRateType
        {
            get { return Id; }
        }
        protected override int RiskCoverTimesOfAnnualPremium
        {
            get { return 10; }
        }
        /// <summary>
        /// Returns at most one Ppt, and it equals the term. It is returned only when term &gt;=
        /// MinTerm and age + term &lt;= MaturityAge. For example, age 5 with term 20 gives [20],
        /// while age 5 with term 21 gives an empty list. accumulationTerm and survivalBenefitOption
        /// are not used.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, 
            SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if(MinTerm() <= term && (age + term) <= MaturityAge())
            {
                ppts.Add(term);
            }
            return ppts;
        }
        /// <summary>
        /// Returns the same list whatever ppt is passed. The validator's mode rule accepts only a
        /// Mode found in this list, or Mode.All.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>()
            {
                TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly,
                TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS
            };
        }
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.SaRebate.NewEndowment(policyDetail, calculationOn);
        }
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10000;
        }
        protected override string SurrenderTable
        {
            get { return "1"; }
        }
        protected override int GsvType
        {
            get { return 814; }
        }
        protected override int GsvBonusType
        {
            get { return 814; }
        }
        /// <summary>
        /// A loan needs PremiumPaidInYears of at least 3.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3;
        }
        /// <summary>
        /// The factor depends only on status: 0.9 for Inforce or FullyPaidup, and 0.8 for
        /// MaturedPaidup, Paidup or ExtendedClaimConcession. Any other status, such as Lapsed,
        /// falls through to 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var loanFactor = 0.0M;
            var status = policyDetail.Status(calculationOn);
            if (status == TalsaRo.Core.PolicyStatus.Inforce || status == TalsaRo.Core.PolicyStatus.FullyPaidup)
            {
                loanFactor = 0.9M;
            }
            else if (status == TalsaRo.Core.PolicyStatus.MaturedPaidup || status == TalsaRo.Core.PolicyStatus.Paidup ||
                status == TalsaRo.Core.PolicyStatus.ExtendedClaimConcession)
            {
                loanFactor = 0.8M;
            }
            return loanFactor;
        }
        /// <summary>
        /// Offers one rider, looked up by Constants.PwbRiderId. It is neither added automatically
        /// nor inbuilt, so the user must choose it.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable() { Rider = RiderService.FindRiderById(Constants.PwbRiderId), AutoAdd = false, Inbuilt = false }
            };
        }
        /// <summary>
        /// Returns a new LicPlan832Validator on each read. Plan 833 caches its validator instead.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                return new LicPlan832Validator();
            }
        }
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }
        /// <summary>
        /// Term is not among the required fields, because Term() derives the only allowed term from
        /// Age. Proposer is required.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord() { Field = Field.Holder, Required = true },
                new RequiredFieldRecord() { Field = Field.Proposer, Required = true },
                new RequiredFieldRecord() { Field = Field.Mode, Required = true },
                new RequiredFieldRecord() { Field = Field.Sa, Required = true }
            };
        }
        /// <summary>
        /// Pays only on exact dates. The instalment dates are Doc plus (18, 20 or 22 minus
        /// HolderAge) years, and the other date is MaturityDate. Any other calculationOn gives 0.
        /// For example, with HolderAge 5 the instalments fall at Doc + 13, 15 and 17 years.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);
            var amount = 0L;
            // The test is an exact DateTime equality, so the caller must pass the same date that
            // Helper.AddYears produces. ReturnSchedule and SurvivalBenefitPaid do this.
            if (calculationOn == Helper.AddYears(policyDetail.Doc, 18 - policyDetail.HolderAge) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge) ||
                calculationOn == Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge))
            {
                // An instalment is withheld when the status on that date is Lapsed, Paidup or
                // ExtendedClaimConcession.
                if (status == PolicyStatus.Lapsed || status == PolicyStatus.Paidup ||
                    status == PolicyStatus.ExtendedClaimConcession)
                {
                    amount = 0;
                }
                else
                {
                    // Each instalment is 20% of Sa, rounded to a whole amount. For example, Sa
                    // 150000 gives 30000.
                    amount = (long)Math.Round(policyDetail.Sa * 0.2);
                }
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                // The maturity payment is 40% of Sa plus VestedBonus and FabAmount as at
                // calculationOn, rounded once after summing. For example, Sa 200000 gives 80000
                // plus both bonuses. No status check is made in this branch.
                amount = (long)Math.Round((policyDetail.Sa * 0.4) + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn));
            }
            return amount;
        }
        /// <summary>
        /// Always returns four records, three instalments and then maturity, each priced through
        /// SurvivalAmount on its own date.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var schedule = new List<PaymentRecord>();
            var maxFup = policyDetail.Fup;
            try
            {
                // Fup is set to MaxFupPossible for the duration of the calculations, so each
                // amount is computed with Fup at its maximum. maxFup holds the caller's value.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                var date = Helper.AddYears(policyDetail.Doc, 18 - policyDetail.HolderAge);
                schedule.Add(new PaymentRecord() { Date = date, Amount = SurvivalAmount(policyDetail, date) });
                date = Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge);
                schedule.Add(new PaymentRecord() { Date = date, Amount = SurvivalAmount(policyDetail, date) });
                date = Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge);
                schedule.Add(new PaymentRecord() { Date = date, Amount = SurvivalAmount(policyDetail, date) });
                schedule.Add(new PaymentRecord() { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });
            }
            finally
            {
                // Restores the caller's Fup even if a SurvivalAmount call throws. Without this,
                // the PolicyDetail passed in would be left changed.
                policyDetail.Fup = maxFup;
            }
            return schedule;
        }

        public override int VestingAge { get { return 18; } }

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Entities.Plans.Common.VestingDate.Vesting832(policyDetail);
        }

        /// <summary>
        /// The paid-up value from the base class is reduced by the instalments already paid by
        /// calculationOn.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.PaidupValue(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }
        /// <summary>
        /// Adds each instalment whose date is on or before calculationOn. Each instalment is valued
        /// through SurvivalAmount, so one withheld on its date for status adds 0. For example, with
        /// Sa 200000 and calculationOn after the second date but before the third, the result is
        /// 40000 + 40000 = 80000.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long amount = 0;
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 18 - policyDetail.HolderAge))
            {
                amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 18 - policyDetail.HolderAge));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge))
            {
                amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20 - policyDetail.HolderAge));
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge))
            {
                amount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 22 - policyDetail.HolderAge));
            }
            return amount;
        }
        /// <summary>
        /// The GSV from the base class is reduced by the instalments already paid, in the same way
        /// as in PaidupValue.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return base.GsvCalculation(policyDetail, calculationOn, includeFractionYear) - SurvivalBenefitPaid(policyDetail, calculationOn);
        }
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate2575(policyDetail, calculationOn);
        }
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Regular Premium, Non Unit Linked, Children Plan",
                "20% of Sum Assured is paid as Survival Benefit at the end of Age 18, 20 and 22 years. 40% is paid at the end of Age 25.",
                "If the child dies after commencement of the Risk, but before maturity, 'Sum Assured on Death'  along with Bonuses and Final Additional Bonus, if any, shall be payable.",
                "'Sum Assured on Death' is defined as higher of 10 times of annualized premium or Basic Sum assured. This death benefit shall not be less than 105% of the total premiums paid as on date of death.",
                "Premium Waiver Benefit is available on payment of extra premium.",
                "Survival Benefit already paid, if any, is not deducted in case of death claim.",
                "Loan Available After payment of 3 years premium."
            };
        }
        public override string HighlightsImage
        {
            get { return "childstate.png"; }
        }

        public override bool NearBirthday
        {
            get { return false; }
        }
        /// <summary>
        /// Yields one term, MaturityAge minus Age, and only when Age is within the entry ages. For
        /// example, Age 5 gives [20], Age 0 gives [25], and Age 13 gives an empty list. The MaxTerm
        /// check only matters if MinEntryAge were lowered.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                int term = MaturityAge() - policyDetail.Age;
                if (term <= MaxTerm(policyDetail))
                {
                    terms.Add(term);
                }
            }
            return terms;
        }
        /// <summary>
        /// Risk starts later for young entrants. Age 6 or below gives Doc + 2 years - 1 day, age 7
        /// gives Doc + 1 year - 1 day, and age 8 or above gives Doc itself.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var age = policyDetail.Age;
            if (age <= 6)
            {
                return policyDetail.Doc.AddYears(2).AddDays(-1);
            }
            if (age < 8)
            {
                return policyDetail.Doc.AddYears(8-age).AddDays(-1);
            }
            return policyDetail.Doc;
        }
        /// <summary>
        /// Sums the amounts in the plan's PaymentSchedule whose dates are on or before the earlier
        /// of Fup and calculationOn. Returns 0 when Plan is null.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var sa = 0;
            // Taking the minimum of the Ticks values stops at Fup, so scheduled amounts falling
            // after Fup are not counted.
            var calculationUpto = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
            if (policyDetail.Plan != null)
            {
                foreach (var item in policyDetail.Plan.PaymentSchedule(policyDetail, true, true))
                {
                    if (item.Date <= calculationUpto)
                    {
                        sa += (int)item.Amount;
                    }
                }
            }
            return sa;
        }
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }
        public override DateTime EndDate
        {
            get { return new DateTime(2020, 1, 31); }
        }
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return PermanentDisability.General(policyDetail, calculationOn);
        }
    }
}
