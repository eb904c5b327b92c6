/*
 * Describes a money-back plan with a fixed 25-year term and 18 years of premiums, plus the
 * validator for its entry rules. The class answers the base LicPlan's questions with fixed limits
 * and its own math: survival payouts of a fifth of Sa at years 4, 8, 12, 15 and 18, a paid-up
 * value from a year-indexed table, and a surrender value that counts only premiums since the last
 * payout year. Risk cover also grows in five-year bands. ReturnSchedule runs SurvivalAmount over
 * each payout date while it temporarily changes the policy's Fup. The validator's rules call back
 * into this plan's Ppt, Mode, MinSa, MaxSa and SaMultipleOf.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Plans.Common;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

#endregion

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan108 : LicPlan, IMoneyback
    {
        public LicPlan108(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService,
            ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 108;
        public override string No => "108";
        public override string Name => "Jeevan Surabhi (25 Yrs)";
        /// <summary>
        /// The validator compares Doc with the financial-year start of this date, not with the date
        /// itself.
        /// </summary>
        public override DateTime StartDate => new(1992, 11, 7);
        public override int MinEntryAge => 14;
        public override int MaxEntryAge => 45;

        /// <summary>
        /// MinTerm and MaxTerm both give 25, so only a 25-year term fits; the validator checks the
        /// same rule as Term == 25.
        /// </summary>
        public override int MinTerm()
        {
            return 25;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }

        /// <summary>
        /// With MaxSa at int.MaxValue, 50,000 is the only real bound, and SaMultipleOf adds a step
        /// of 5,000: 55,000 passes, 52,500 does not.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50_000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        /// <summary>
        /// With the term fixed at 25, a maturity age of 70 caps entry at age 45 (45 + 25 = 70),
        /// both in Ppt and in the validator's MaturityUptoAge rule.
        /// </summary>
        public override int MaturityAge()
        {
            return 70;
        }

        protected override string BonusType => "JSP";
        protected override string FabType => "JSP";
        public override int PremiumRateType => Id;

        /// <summary>
        /// Offers a single premium-paying term of 18 years, and only when the term is at least
        /// MinTerm and age plus term stays within MaturityAge. Age 46 with term 25 gives 71, so the
        /// list is empty and the validator's PptWithinValidRange rule then rejects any Ppt.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm,
            SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
                ppts.Add(18);
            return ppts;
        }

        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
                {Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.Mly, Core.Mode.MlyECS, Core.Mode.SSS};
        }

        /// <summary>
        /// A zero rate is reported for every policy, due date and calculation date.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate,
            DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.ModeRebate.Common(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SaRebate.Common(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable => "1";

        /// <summary>
        /// A loan is allowed only after three full policy years have passed by calculationOn.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new()
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false,
                }
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan108Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// Returns the payout due on exactly calculationOn, rounded to whole units. For example, Sa
        /// 100,000 in force on the 8th anniversary of Doc gives 20,000. On the maturity date the
        /// base percentage is 0, so the result is the vested bonus plus FabAmount.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var policyStatus = policyDetail.Status(calculationOn);
            decimal amount;
            var percentage = 0.0m;
            // Only these exact anniversaries match; a date one day off gets percentage 0, so
            // callers must pass the anniversary date itself.
            if (calculationOn == Helpers.Helper.AddYears(policyDetail.Doc, 4) ||
                calculationOn == Helpers.Helper.AddYears(policyDetail.Doc, 8) ||
                calculationOn == Helpers.Helper.AddYears(policyDetail.Doc, 12) ||
                calculationOn == Helpers.Helper.AddYears(policyDetail.Doc, 15) ||
                calculationOn == Helpers.Helper.AddYears(policyDetail.Doc, 18)
               )
            {
                percentage = 0.20m;
            }


            // Lapsed, Paidup and ExtendedClaimConcession policies get nothing, even on a payout
            // date. Every other status gets the percentage of Sa.
            switch (policyStatus)
            {
                case PolicyStatus.Lapsed:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    amount = 0m;
                    break;
                default:
                    amount = policyDetail.Sa * percentage;

                    // Bonus is added only when calculationOn equals MaturityDate, not on the
                    // survival dates.
                    if (calculationOn == policyDetail.MaturityDate)
                    {
                        amount += VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn);
                    }

                    break;
            }
            return (int) Math.Round(amount);
        }

        /// <summary>
        /// Builds six records in date order: years 4, 8, 12, 15 and 18 after Doc, then maturity.
        /// Each amount comes from SurvivalAmount for that date.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var returns = new List<PaymentRecord>();
            var oldFup = policyDetail.Fup;
            try
            {
                // Fup is set to MaxFupPossible so each SurvivalAmount call sees the policy paid as
                // far as it can be. The caller's value is saved in oldFup first.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                // i runs 1 to 3 for years 4, 8 and 12. Years 15 and 18 are not multiples of 4, so
                // they are added one by one below.
                for (var i = 1; i < 4; i++)
                {
                    var date = Helpers.Helper.AddYears(policyDetail.Doc, i * 4);
                    returns.Add(new PaymentRecord
                    {
                        Date = date,
                        Amount = SurvivalAmount(policyDetail, date)
                    });
                }

                returns.Add(new PaymentRecord
                {
                    Date= Helpers.Helper.AddYears(policyDetail.Doc, 15),
                    Amount = SurvivalAmount(policyDetail, Helpers.Helper.AddYears(policyDetail.Doc, 15))
                });
                returns.Add(new PaymentRecord
                {
                    Date = Helpers.Helper.AddYears(policyDetail.Doc, 18),
                    Amount = SurvivalAmount(policyDetail, Helpers.Helper.AddYears(policyDetail.Doc, 18))
                });
                returns.Add(new PaymentRecord
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                // The finally block puts the caller's Fup back even if a SurvivalAmount call
                // throws, because the same PolicyDetail object was changed in place.
                policyDetail.Fup = oldFup;
            }

            return returns;
        }

        public override int VestingAge => 18;

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Core.Entities.Plans.Common.VestingDate.Common(policyDetail);
        }

        /// <summary>
        /// Picks a fraction of Sa from the full years between Doc and Fup, optionally adds a
        /// monthly share for the part year, then passes the total to MinPaidupValue.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // Years are counted up to Fup, the paid-to date, not up to calculationOn, so the table
            // depends on how far premiums were paid.
            var yearsCompleted = Helpers.Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            decimal psvi;
            switch (yearsCompleted)
            {
                case 2:
                    psvi = policyDetail.Sa * 0.200M;
                    break;
                case 3:
                    psvi = policyDetail.Sa * 0.300M;
                    break;
                case 4:
                    // In years 4, 8, 12, 15 and in the default case, the amount applies only while
                    // calculationOn is still before Fup; on or after Fup it falls to 0.
                    psvi = (calculationOn < policyDetail.Fup) ? policyDetail.Sa * 0.300M : 0M;
                    break;
                case 5:
                    psvi = policyDetail.Sa * 0.100M;
                    break;
                case 6:
                    psvi = policyDetail.Sa * 0.200M;
                    break;
                case 7:
                    psvi = policyDetail.Sa * 0.300M;
                    break;
                case 8:
                    psvi = (calculationOn < policyDetail.Fup) ? policyDetail.Sa * 0.300M : 0M;
                    break;
                case 9:
                    psvi = policyDetail.Sa * 0.100M;
                    break;
                case 10:
                    psvi = policyDetail.Sa * 0.200M;
                    break;
                case 11:
                    psvi = policyDetail.Sa * 0.300M;
                    break;
                case 12:
                    psvi = (calculationOn < policyDetail.Fup) ? policyDetail.Sa * 0.300M : 0M;
                    break;
                case 13:
                    psvi = policyDetail.Sa * 0.110M;
                    break;
                case 14:
                    psvi = policyDetail.Sa * 0.220M;
                    break;
                case 15:
                    psvi = (calculationOn < policyDetail.Fup) ? policyDetail.Sa * 0.220M : 0M;
                    break;

                case 16:
                    psvi = policyDetail.Sa * 0.110M;
                    break;
                case 17:
                    psvi = policyDetail.Sa * 0.220M;
                    break;
                // default covers every count not listed above. That includes 0 and 1 as well as 18
                // and over.
                default:
                    psvi = (calculationOn < policyDetail.Fup) ? policyDetail.Sa * 0.220M : 0M;
                    break;
            }

            // For example, Sa 100,000 and Fup 6 years 5 months after Doc: the table gives 20,000,
            // the 5 months add round(100/12 × 5 × 100,000 / 1000) = 4,167, and the total is
            // 24,167.
            if (includeFractionYear)
            {
                // The months are counted from the last full-year anniversary of Doc up to Fup, so
                // they stay between 0 and 11.
                var doc = policyDetail.Doc.AddYears(yearsCompleted);
                var monthsCompleted = Helpers.Helper.AgeInMonths(false, doc, policyDetail.Fup);
                // Up to 12 completed years the rate is 100 per thousand Sa per year; after that it
                // is 110, prorated by month.
                if (yearsCompleted <= 12)
                {
                    psvi += Math.Round(100M / 12M * monthsCompleted * policyDetail.Sa / 1000M);
                }
                else
                {
                    psvi += Math.Round(110M / 12M * monthsCompleted * policyDetail.Sa / 1000M);
                }
            }

            return MinPaidupValue((long) psvi, policyDetail.Sa, policyDetail.Doc, policyDetail.YearsCompleted(calculationOn));
        }

        /// <summary>
        /// Takes 30% of premiums paid since the latest payout year reached (4, 8, 12, 15 or 18),
        /// then adds the vested bonus cash value. Before year 4 it takes 30% of all premiums paid
        /// less one annual premium.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn,
            bool includeFractionYear)
        {
            var firstYear = true;
                        // The premium is taken without riders as of Doc, so one modal premium is
                        // used for the whole count.
                        var premium = PremiumWithoutRider(policyDetail, policyDetail.Doc);

                        var annualPremium = (decimal)Helper.AnnualPremium(premium, policyDetail.Mode);
                        var yearsCompleted = policyDetail.YearsCompleted(policyDetail.Fup);
            var premiumsPaid = policyDetail.NoOfPremiumPaid;
            decimal gsv;
                        // The chain is checked from the highest payout year down, so only the
                        // latest year reached is removed. For example, with one installment per
                        // year, 10 paid and 10 years completed, 8 are removed and 2 remain.
                        if (yearsCompleted >= 18)
                        {
                            premiumsPaid -= Helper.InstallmentInMode(policyDetail.Mode)*18;
                            firstYear = false;
                        }
                        else if (yearsCompleted >= 15)
                        {
                            premiumsPaid -= Helper.InstallmentInMode(policyDetail.Mode) *15;
                            firstYear = false;
                        }
                        else if (yearsCompleted >= 12)
                        {
                            premiumsPaid -= Helper.InstallmentInMode(policyDetail.Mode) * 12;
                            firstYear =false;
                        }
                        else if (yearsCompleted >= 8)
                        {
                            premiumsPaid -= Helper.InstallmentInMode(policyDetail.Mode) * 8;
                            firstYear = false;
                        }
                        else if (yearsCompleted >= 4)
                        {
                            premiumsPaid -= Helper.InstallmentInMode(policyDetail.Mode) * 4;
                            firstYear = false;
                        }

                        // For example, premium 5,000 with one installment per year and 3 paid:
                        // 15,000 − 5,000 = 10,000, and 30% of that is 3,000 before bonus.
                        if (firstYear)
                        {
                            gsv = (premium * premiumsPaid) - annualPremium;
                        }
                        else
                        {
                            gsv = premium * premiumsPaid;
                        }

                        return (int) Math.Round((gsv*30/100)+VestedBonusCashValue(policyDetail,calculationOn,includeFractionYear));
        }

        /// <summary>
        /// Term is not listed because the plan fixes it at 25.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new() {Field = Field.Holder, Required = true},
                new() {Field = Field.Mode, Required = true},
                new() {Field = Field.Sa, Required = true},
            };
        }

        public override DateTime EndDate => new (2013, 12, 14);

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "This plan is an improved version of Money-back Plan.",
                "Term is 25 years but Premium is to be paid upto 18 years only.",
                "In case of death of the policyholder before maturity, accrued Bonus is also paid to the nominee.",
                "The Survival Benefit already padi will not be deducted from the death claim amount.",
                "The risk cover increases by 50% of the sum assured once in every 5 years.",
                "Regular increase in life risk cover is available without payment of extra premium and without undergoing other formalities like medical exam or special medical report etc.",
                "The survival Benefit is a source of revenue for investment in high interest yielding investments.",
            };
        }

        public override string HighlightsImage => "moneybackstate.png";

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateLeanMonth(policyDetail);
        }

        public override int BackDateMonth(System.DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate15106(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// Adds an extra amount to the base cover, stepping up every five completed years, for
        /// in-force, fully paid-up and extended-claim-concession policies only. Other statuses keep
        /// the base cover.
        /// </summary>
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var riskCover = base.RiskCoverCalculation(policyDetail, calculationOn);
            var yearsCompleted = policyDetail.YearsCompleted(calculationOn);
            var status = policyDetail.Status(calculationOn);
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                    // Years 0–5 and anything above 25 add nothing. For example, Sa 100,000 in year
                    // 12 adds 100,000, and year 17 adds 150,000.
                    if (yearsCompleted >= 6 && yearsCompleted <= 10)
                    {
                        riskCover += (long) (policyDetail.Sa * 0.5);
                    }
                    else if (yearsCompleted >= 11 && yearsCompleted <= 15)
                    {
                        riskCover += policyDetail.Sa;
                    }
                    else if (yearsCompleted >= 16 && yearsCompleted <= 20)
                    {
                        riskCover += (long) (policyDetail.Sa * 1.5m);
                    }
                    else if (yearsCompleted >= 21 && yearsCompleted <= 25)
                    {
                        riskCover += policyDetail.Sa * 2;
                    }

                    break;
            }

            return riskCover;
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
    }

    /// <summary>
    /// Each rule is registered under a key with a message and the field it reports against. Plan
    /// limits are read through x.Plan, so the checks use whatever plan the policy carries.
    /// </summary>
    public class LicPlan108Validator: EntityValidatorBase<PolicyDetail>
    {
        public LicPlan108Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x =>
                    x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", nameof(PolicyDetail.Doc)));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date", nameof(PolicyDetail.Plan)));
            AddValidation("AgeMoreThan17LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 14),
                "Age must be 14 years last birthday", nameof(PolicyDetail.HolderDob)));
            // The lower bound uses age last birthday and the upper bound uses Age, which the
            // message calls age nearer birthday.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x =>
                    x.AgeLastBirthday >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                $"Age must be between {14} last birthday and {45} near birthday",
                nameof(PolicyDetail.HolderDob)));
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 70),
                $"Max Maturity Age must be 70 years (near birthday)", nameof(PolicyDetail.HolderDob)));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term == 25),
                "Term must be 25", nameof(PolicyDetail.Term)));
            // Passes only when the chosen Ppt is in the list the plan's Ppt gives for this policy.
            // That list is empty when the age or term limits fail.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
                "PPT must be 18", nameof(PolicyDetail.Ppt)));
            // Mode.All is accepted in addition to the modes the plan lists.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x =>
                    x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan", nameof(PolicyDetail.Mode)));
            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                    $"Sum Assured should be more than {50000}", nameof(PolicyDetail.Sa)));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                $"Sa must be multiple of {5000}", nameof(PolicyDetail.Sa)));
        }
    }
}
