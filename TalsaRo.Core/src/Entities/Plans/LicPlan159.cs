/*
 * Defines plan 159, a children's money-back plan, by overriding the LicPlan hooks with fixed
 * limits: entry age 0 to 10, maturity at age 26, and a sum assured of 100000 to 2500000 in steps
 * of 25000. RiskStartDate computes a deferred cover start from the entry age. Status, loan
 * eligibility, paid-up value and loyalty duration and rate are all measured against that date.
 * Survival instalments fall on the anniversaries when the child reaches 18, 20, 22 and 24.
 * SurvivalBenefitPaid, ReturnSchedule and the surrender-value deduction each recompute those same
 * four dates and price them through SurvivalAmount. Validation is delegated to a new
 * LicPlan159Validator.
 */
using TalsaRo.Core.Entities.Riders;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan159 : LicPlan, IChild, IMoneyback
    {
        /// <summary>
        /// The loyalty service is kept here as well as being passed to the base class, because
        /// LaRate calls it directly.
        /// </summary>
        private readonly ILoyaltyService _laService;

        public LicPlan159(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _laService = loyaltyService;
        }

        public override int Id { get { return 159; } }
        public override string No { get { return "159"; } }
        public override string Name { get { return "Komal Jeevan"; } }
        public override DateTime StartDate { get { return new DateTime(2002, 11, 14); } }
        public override bool NearBirthday { get { return false; } }
        public override int MinEntryAge { get { return 0; } }
        public override int MaxEntryAge { get { return 10; } }

        /// <summary>
        /// The term bounds follow from maturity at 26: entry age 10 gives 16 and entry age 0 gives
        /// 26.
        /// </summary>
        public override int MinTerm() { return 16; }
        public override int MaxTerm(PolicyDetail policyDetail) { return 26; }
        public override int MinSa(PolicyDetail policyDetail) { return 100000; }
        public override int MaxSa(PolicyDetail policyDetail) { return 2500000; }
        public override int MaturityAge() { return 26; }

        protected override string BonusType { get { return null; } }
        protected override string FabType { get { return null; } }

        /// <summary>
        /// Premium rates are looked up under the plan's own Id.
        /// </summary>
        public override int PremiumRateType { get { return Id; } }

        public override IList<int> Term(PolicyDetail policyDetail)
        {
            // Exactly one term is offered, the one that makes the policy mature at 26; for
            // example, entry age 4 gives the list [22].
            return new List<int> { (MaturityAge() - policyDetail.Age) };
        }

        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            // There are two PPT choices: single premium (1), or term minus 8, which ends payments
            // when the child is 18. For example, age 4 and term 22 give PPT 14, and 4 + 14 = 18.
            return new List<int> { 1, term - 8 };
        }


        public override IList<Mode> Mode(int ppt)
        {
            // The same five modes are returned whatever PPT is passed in.
            return new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.SSS, TalsaRo.Core.Mode.Single };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            // The tax rate is zero for every policy and date.
            return 0M;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) { return Helpers.ModeRebate.TwoOne(policyDetail, calculationOn); }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SaRebate.KomalJeevan(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail) { return 25000; }

        public override bool IsGaApplicable { get { return true; } }

        /// <summary>
        /// The guaranteed-addition rate is a flat 75 regardless of policy or date.
        /// </summary>
        public override decimal GaRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 75;
        }

        protected override string SurrenderTable { get { return "1"; } }

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan needs both 3 completed policy years and cover to have begun. For a child aged
            // 2 at Doc, cover starts at the 5th anniversary, so loans open then rather than at
            // year 3.
            return policyDetail.YearsCompleted(calculationOn) >= 3 && calculationOn >= RiskStartDate(policyDetail);
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            // Both riders are optional and not built in. They are looked up by id on every call.
            return new List<RiderApplicable>{ new RiderApplicable{ Rider  = RiderService.FindRiderById(Constants.PwbRiderId), AutoAdd = false, Inbuilt = false},
                                            new RiderApplicable{ Rider = RiderService.FindRiderById(Constants.FamilyBenefitRiderId), AutoAdd = false, Inbuilt = false}
                                            };
        }

        /// <summary>
        /// Every read of this property builds a fresh validator instance.
        /// </summary>
        public override Rules.EntityValidatorBase<PolicyDetail> Validator { get { return new LicPlan159Validator(); } }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) { return Helpers.MaturityBreakup.GaPlan(this, policyDetail); }
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            // Loyalty is a required field, alongside the usual policy inputs.
            return new List<RequiredFieldRecord>{ new RequiredFieldRecord{ Field = Field.Holder, Required = true},
                                                new RequiredFieldRecord{Field = Field.Proposer, Required = true},
                                                new RequiredFieldRecord{Field = Field.Term, Required = true},
                                                new RequiredFieldRecord{Field = Field.Ppt, Required = true},
                                                new RequiredFieldRecord{Field = Field.Mode, Required = true},
                                                new RequiredFieldRecord{Field = Field.Sa, Required = true},
                                                new RequiredFieldRecord{Field = Field.Loyalty, Required = true}};
        }
        /// <summary>
        /// Cover starts when the child would be 7 years from Doc, but never earlier than 2 years
        /// after Doc. Age 0 gives Doc + 7 years, age 4 gives Doc + 3, and ages 5 to 10 give Doc +
        /// 2.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            if (policyDetail.Age >= 0 && policyDetail.Age <= 4)
                return policyDetail.Doc.AddYears(7 - policyDetail.Age);
            else
                return policyDetail.Doc.AddYears(2);
        }

        public override DateTime VestingDate(PolicyDetail policyDetail) { return Common.VestingDate.Common(policyDetail); }
        public override int VestingAge { get { return 18; } }
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Before cover starts, a regular-premium policy is only lapsed or in force, decided by
            // whether the grace period after Fup has run out. Single-premium policies, and any
            // date after risk start, fall through to the base rules.
            if (calculationOn < RiskStartDate(policyDetail) && policyDetail.Ppt > 1)
            {
                if (calculationOn >= FupAfterGracePeriod(policyDetail.Mode, policyDetail.Fup))
                {
                    return PolicyStatus.Lapsed;
                }
                else
                {
                    return PolicyStatus.Inforce;
                }
            }
            else
                return base.Status(policyDetail, calculationOn);
        }
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear) { return SurrenderCalculation.Child(policyDetail, calculationOn, includeFractionYear); }
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The four instalment dates sit at Doc plus (18, 20, 22, 24 minus entry age) years;
            // for entry age 4 they are the 14th, 16th, 18th and 20th anniversaries. Each date on
            // or before calculationOn adds whatever SurvivalAmount returns for that date, which is
            // zero if the policy was lapsed, paid-up or in extended claim concession then.
            long paidSurvivalAmount = 0;
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 18 - policyDetail.Age))
                paidSurvivalAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 18 - policyDetail.Age));
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20 - policyDetail.Age))
                paidSurvivalAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20 - policyDetail.Age));
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 22 - policyDetail.Age))
                paidSurvivalAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 22 - policyDetail.Age));
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 24 - policyDetail.Age))
                paidSurvivalAmount += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 24 - policyDetail.Age));

            return paidSurvivalAmount;
        }

        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            if (calculationOn >= RiskStartDate(policyDetail))
            {
                // For single premium the 3-year test uses calculationOn, so only elapsed time
                // matters. Otherwise Fup must reach the 3rd anniversary before any paid-up value
                // is given.
                var fupToUse = (policyDetail.Ppt == 1) ? calculationOn : policyDetail.Fup;

                if (fupToUse >= Helper.AddYears(policyDetail.Doc, 3))
                    return base.PaidupValue(policyDetail, calculationOn, includeFractionYear);
                else
                    return 0;
            }
            else
                return 0;
        }

        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // The special surrender value is reduced by the survival instalments already due, each
            // grown with interest. The int cast applies to an amount already rounded.
            return base.SsvCalculation(policyDetail, calculationOn, includeFractionYear) - (int)SurvivalBenefitWithInterest(policyDetail, calculationOn);
        }

        /// <summary>
        /// Each instalment is compounded at 5% per 180 days since that instalment's date and then
        /// added to the total.
        /// </summary>
        private decimal SurvivalBenefitWithInterest(PolicyDetail policyDetail, DateTime calculationOn)
        {
            double ssv = 0;
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 18 - policyDetail.Age))
            {
                // Days(...) / 180 is integer division, so growth happens in whole 180-day steps:
                // 400 days gives 2 steps, a factor of 1.05² = 1.1025.
                ssv += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 18 - policyDetail.Age)) * Math.Pow(1.05, Days(calculationOn, Helper.AddYears(policyDetail.Doc, 18 - policyDetail.Age)) / 180);
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 20 - policyDetail.Age))
            {
                ssv += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 20 - policyDetail.Age)) * Math.Pow(1.05, Days(calculationOn, Helper.AddYears(policyDetail.Doc, 20 - policyDetail.Age)) / 180);
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 22 - policyDetail.Age))
            {
                ssv += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 22 - policyDetail.Age)) * Math.Pow(1.05, Days(calculationOn, Helper.AddYears(policyDetail.Doc, 22 - policyDetail.Age)) / 180);
            }
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 24 - policyDetail.Age))
            {
                ssv += SurvivalAmount(policyDetail, Helper.AddYears(policyDetail.Doc, 24 - policyDetail.Age)) * Math.Pow(1.05, Days(calculationOn, Helper.AddYears(policyDetail.Doc, 24 - policyDetail.Age)) / 180);
            }
            // Math.Round on a double rounds halves to the nearest even whole number.
            return (decimal)(Math.Round(ssv));
        }

        private int Days(DateTime date1, DateTime date2)
        {
            var timeSpan = DateTimeSpan.CompareDates(date1, date2);
            // Counts days on a 30/360 basis: 1 year, 2 months and 5 days give 360 + 60 + 5 = 425.
            return timeSpan.Years * 360 + timeSpan.Months * 30 + timeSpan.Days;
        }

        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Status is taken at the instalment date itself, so a policy lapsed or paid-up on that
            // date pays nothing.
            var status = policyDetail.Status(calculationOn);
            long survivalAmount = 0;

            switch (status)
            {
                case PolicyStatus.Lapsed:
                case PolicyStatus.Paidup:
                case PolicyStatus.ExtendedClaimConcession:
                    survivalAmount = 0;
                    break;
                default:
                    // The date must match exactly, so any other date yields 0. This exact match is
                    // why callers pass the computed instalment dates.
                    if (calculationOn == Helper.AddYears(policyDetail.Doc, 18 - policyDetail.Age) || calculationOn == Helper.AddYears(policyDetail.Doc, 20 - policyDetail.Age))
                    {
                        // The first two instalments are 20% of Sa; for example, Sa 100000 gives
                        // 20000.
                        survivalAmount = (int)Math.Round(policyDetail.Sa * .2);
                    }
                    else if (calculationOn == Helper.AddYears(policyDetail.Doc, 22 - policyDetail.Age) || calculationOn == Helper.AddYears(policyDetail.Doc, 24 - policyDetail.Age))
                    {
                        // The third and fourth instalments are 30% of Sa; for example, Sa 100000
                        // gives 30000.
                        survivalAmount = (int)Math.Round(policyDetail.Sa * .3);
                    }
                    else if (calculationOn == policyDetail.MaturityDate)
                    {
                        // At maturity only the guaranteed and loyalty additions are returned, not
                        // Sa itself.
                        survivalAmount = GaAmount(policyDetail, calculationOn, false) + LaAmount(policyDetail, calculationOn, false);
                    }
                    break;
            }

            return survivalAmount;
        }

        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var returns = new List<PaymentRecord>();
            // SurvivalAmount reads the status, which depends on Fup. Fup is therefore set to
            // MaxFupPossible to project a fully paid policy, then restored in finally even if a
            // calculation throws.
            var fup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                var date = Helper.AddYears(policyDetail.Doc, 18 - policyDetail.Age);
                returns.Add(new PaymentRecord { Date = date, Amount = SurvivalAmount(policyDetail, date) });
                date = Helper.AddYears(policyDetail.Doc, 20 - policyDetail.Age);
                returns.Add(new PaymentRecord { Date = date, Amount = SurvivalAmount(policyDetail, date) });
                date = Helper.AddYears(policyDetail.Doc, 22 - policyDetail.Age);
                returns.Add(new PaymentRecord { Date = date, Amount = SurvivalAmount(policyDetail, date) });
                date = Helper.AddYears(policyDetail.Doc, 24 - policyDetail.Age);
                returns.Add(new PaymentRecord { Date = date, Amount = SurvivalAmount(policyDetail, date) });
                // The last row is the maturity payout, using the additions computed at
                // MaturityDate.
                returns.Add(new PaymentRecord { Date = policyDetail.MaturityDate, Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate) });
            }
            finally
            {
                policyDetail.Fup = fup;
            }

            return returns;
        }

        public override int LaDuration(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Loyalty duration runs from risk start, not from Doc, up to the bonus cut-off date.
            // Once the cut-off reaches maturity, the full term is used instead.
            DateTime bonusUpto = BonusUpto(policyDetail, calculationOn);

            if (bonusUpto < policyDetail.MaturityDate)
            {
                return Helper.Age(false, RiskStartDate(policyDetail), bonusUpto);
            }
            else
            {
                return policyDetail.Term;
            }
        }

        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
        {
            // Loyalty can be based on either sum assured or a percentage.
            get { return new List<LoyaltyBasedOnRecord> { new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.Sa, Name = "Sum Assured" }, new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.Percentage, Name = "Percentage" } }; }
        }

        public override DateTime EndDate { get { return new DateTime(2013, 12, 31); } }

        public override string HighlightsImage { get { return "childstate.png"; } }
        protected override IList<string> GetHighlights()
        {
            return new List<string>{"This is a money back plan for children with Guranteed Addition @ Rs. 75 per thousand and Loyalty Addition (if any).",
                                            "Risk cover starts from the policy anniversary after completion of 7th year  of the child or 2 years from the commencement of the policy, whichever is later.",
                                            "Premium Waiver Benefit is available on payment of extra premium. ",
                                            "Term Rider Benefit to the extent of 20% of the Basic Sum Assured is available on payment of extra premium. The benefit is payable in case the proposer dies before the policy anniversary on which the child is 18 years.",
                                            "20% of Sum Assured is paid as Survival Benefit at the end of age 18 and 20 years. 30% is paid at the end of age 22 and 24.",
                                            "Guranteed and Loyalty Addition, if any, is paid after completion of 26 years.",
                                            "If the child dies after commencement of the Risk, but before maturity, full Sum Assured together with Guranteed Addition and Loyalty Addition, if any, is paid. Survival Benefit paid earlier is not deducted from the Death Benefit.",
                                            "If the child dies before the commencement of Risk, the policy gets cancelled and premiums paid (excluding Premium Waiver Benefits & Term Rider Premiums) till then is refunded."};
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail) { return Helpers.BackDating.SuggestedDateLeanMonth(policyDetail); }
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) { return Helpers.BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc); }
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) { return Commission.Rate2575(policyDetail, calculationOn); }
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) { return Commission.Bonus40(policyDetail, calculationOn); }

        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            // The age is worked out from this plan's own Status override, whereas SurvivalAmount
            // asks policyDetail.Status.
            var status = Status(policyDetail, calculationOn);

            int age;
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.Matured:
                    // The age is the year count from risk start to calculationOn. For death claims
                    // it rises by one once calculationOn is on or after the risk-start anniversary
                    // for that count.
                    var ageAtEndOfPolicyYear = Helper.Age(false, RiskStartDate(policyDetail), calculationOn);
                    if (death)
                    {
                        if (calculationOn >= RiskStartDate(policyDetail).AddYears(ageAtEndOfPolicyYear))
                            ageAtEndOfPolicyYear++;
                    }

                    age = ageAtEndOfPolicyYear;
                    break;

                default:
                    // For any other status, such as lapsed or paid-up, the year count runs from
                    // risk start to Fup instead of calculationOn.
                    age = Helper.Age(false, RiskStartDate(policyDetail), policyDetail.Fup);
                    break;
            }

            // The rate is fetched from the loyalty service for the age worked out above.
            return LaRateHelper.RateCommon(_laService, policyDetail, age);
        }
    }
}
