/*
 * Defines a 25-year money-back plan by overriding the base plan's limits, rates and benefit rules,
 * and pairs it with a validator that checks a policy detail against the same limits.
 * SurvivalAmount pays a share of sum assured on the 5th, 10th, 15th and 20th anniversaries and a
 * larger share plus bonus amounts at maturity. ReturnSchedule gathers those payouts by calling
 * SurvivalAmount on each date while the policy's Fup is temporarily moved. PaidupValue and
 * GsvCalculation both reset to lower values after each fifth policy year, matching the payout
 * years. Premium, rebate, commission and back-dating rules are delegated to shared helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using Xamarin.Essentials;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Plan entry for number 93; the base class consumes these overrides, and the services passed
    /// to the constructor are handed to it unchanged.
    /// </summary>
    public class LicPlan93 : LicPlan, IMoneyback
    {
        public LicPlan93(IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(
                basicPremiumService,
                bonusService,
                fabService,
                surrenderService,
                riderService,
                loyaltyService,
                surrenderGsvService,
                surrenderGsvBonusService)
        {
        }

        /// <summary>
        /// PremiumRateType below returns this Id, so premium rate lookups for this plan are keyed
        /// by 93.
        /// </summary>
        public override int Id => 93;
        public override string No => "93";

        public override string Name => "Moneyback With Profit (25 Years)";

        public override DateTime StartDate
        {
            get { return new DateTime(1986, 9, 1); }
        }

        public override int MinEntryAge
        {
            get { return 13; }
        }

        public override int MaxEntryAge
        {
            get { return 45; }
        }

        public override int MinTerm()
        {
            return 25;
        }

        /// <summary>
        /// Equal to MinTerm, so Term() can offer at most the single value 25.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            // No upper cap, so the validator's upper sum-assured check cannot fail for any int
            // value.
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            return 70;
        }

        protected override string BonusType
        {
            get { return "MBP"; }
        }

        protected override string FabType
        {
            get { return "MBP"; }
        }

        public override int PremiumRateType => Id;

        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
            {
                TalsaRo.Core.Mode.Yly,
                TalsaRo.Core.Mode.Hly,
                TalsaRo.Core.Mode.Qly,
                TalsaRo.Core.Mode.Mly,
                TalsaRo.Core.Mode.MlyECS,
                TalsaRo.Core.Mode.SSS
            };
        }

        /// <summary>
        /// Service tax is zero for every policy and date on this plan.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate,
            DateTime calculationOn)
        {
            return 0;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.Common(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.SaRebate.Common(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }

        protected override string SurrenderTable => "1";

        /// <summary>
        /// A loan is allowed only once three policy years are complete on calculationOn.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        /// <summary>
        /// Only the rider found by DabRiderId is added automatically; the other three are optional.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.TermRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.CiRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable {Rider = RiderService.FindRiderById(Constants.CiPwbRiderId), AutoAdd = false, Inbuilt = false}
            };
        }

        /// <summary>
        /// A new validator instance is built on every access.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan93Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// Returns a payout only when calculationOn exactly equals one of the scheduled dates; any
        /// other date gives 0.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);
            int survivalAmount;

            var v1 = Helper.AddYears(policyDetail.Doc, 5);
            var v2 = Helper.AddYears(policyDetail.Doc, 10);
            var v3 = Helper.AddYears(policyDetail.Doc, 15);
            var v4 = Helper.AddYears(policyDetail.Doc, 20);
            // Anniversary check: for Sa 100000, each of the four dates pays round(100000 × 0.15) =
            // 15000, unless the status is Lapsed, Paidup or ExtendedClaimConcession, which pay 0.
            if (calculationOn == v1 || calculationOn == v2 || calculationOn == v3 || calculationOn == v4)
            {
                switch (status)
                {
                    case PolicyStatus.Lapsed:
                    case PolicyStatus.Paidup:
                    case PolicyStatus.ExtendedClaimConcession:
                        survivalAmount = 0;
                        break;
                    default:
                        survivalAmount = (int)Math.Round(policyDetail.Sa * 0.15);
                        break;
                }
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                // At maturity no status check is made: Sa 100000 gives 40000 plus VestedBonus and
                // FabAmount, rounded to the nearest whole amount.
                survivalAmount = (int)Math.Round(policyDetail.Sa * 0.4 + VestedBonus(policyDetail, calculationOn) +
                                                 FabAmount(policyDetail, calculationOn));
            }
            else
            {
                survivalAmount = 0;
            }

            return survivalAmount;
        }

        /// <summary>
        /// Builds five records, four anniversary payouts then maturity, each priced by
        /// SurvivalAmount.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            List<PaymentRecord> list = new List<PaymentRecord>();
            DateTime fup = policyDetail.Fup;
            try
            {
                // Moves Fup to MaxFupPossible so that Status, evaluated inside SurvivalAmount,
                // sees premiums paid as far as they can go; otherwise a lapsed or paid-up status
                // would zero the anniversary payouts.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                // Index 1 to 4 gives anniversaries at 5, 10, 15 and 20 years after Doc.
                for (int index = 1; index < 5; ++index)
                {
                    DateTime dateTime = Helper.AddYears(policyDetail.Doc, index * 5);
                    list.Add(new PaymentRecord
                    {
                        Date = dateTime,
                        Amount = SurvivalAmount(policyDetail, dateTime)
                    });
                }

                list.Add(new PaymentRecord
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                // Restores the caller's Fup even if SurvivalAmount throws, so the passed-in policy
                // detail is left as it was.
                policyDetail.Fup = fup;
            }
            return list;
        }

        public override int VestingAge => 18;

        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Common.VestingDate.Common(policyDetail);
        }

        /// <summary>
        /// The rate depends on the year count Helper.Age gives from Doc to Fup. Within each
        /// five-year block it climbs by 0.062 of Sa per year. Counts below 3 or above 25 give 0.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn,
            bool includeFractionYear)
        {
            var year = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            decimal paidupValue;
            switch (year)
            {
                // Example: Sa 100000 with a count of 3 gives 18600; a count of 4 gives 24800.
                case 3:
                    paidupValue = policyDetail.Sa * 0.186m;
                    break;
                case 4:
                    paidupValue = policyDetail.Sa * 0.248m;
                    break;
                // At a block boundary the value depends on calculationOn. Before Fup it keeps the
                // previous year's 0.248 share. On or after Fup it drops to 0, as the same step
                // repeats at 10 and 15.
                case 5:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupValue = policyDetail.Sa * 0.248m;
                    }
                    else
                    {
                        paidupValue = 0;
                    }

                    break;
                case 6:
                    paidupValue = policyDetail.Sa * 0.062m;
                    break;
                case 7:
                    paidupValue = policyDetail.Sa * 0.124m;
                    break;
                case 8:
                    paidupValue = policyDetail.Sa * 0.186m;
                    break;
                case 9:
                    paidupValue = policyDetail.Sa * 0.248m;
                    break;
                case 10:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupValue = policyDetail.Sa * 0.248m;
                    }
                    else
                    {
                        paidupValue = 0;
                    }

                    break;
                case 11:
                    paidupValue = policyDetail.Sa * 0.062m;
                    break;
                case 12:
                    paidupValue = policyDetail.Sa * 0.124m;
                    break;
                case 13:
                    paidupValue = policyDetail.Sa * 0.186m;
                    break;
                case 14:
                    paidupValue = policyDetail.Sa * 0.248m;
                    break;
                case 15:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupValue = policyDetail.Sa * 0.248m;
                    }
                    else
                    {
                        paidupValue = 0;
                    }

                    break;
                case 16:
                    paidupValue = policyDetail.Sa * 0.062m;
                    break;
                case 17:
                    paidupValue = policyDetail.Sa * 0.124m;
                    break;
                case 18:
                    paidupValue = policyDetail.Sa * 0.186m;
                    break;
                case 19:
                    paidupValue = policyDetail.Sa * 0.248m;
                    break;
                // Year 20 on or after Fup drops to 0.09 instead of 0; the climb then continues by
                // 0.062 per year, reaching 0.338 at year 24.
                case 20:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupValue = policyDetail.Sa * 0.248m;
                    }
                    else
                    {
                        paidupValue = policyDetail.Sa * 0.09m;
                    }

                    break;
                case 21:
                    paidupValue = policyDetail.Sa * 0.152m;
                    break;
                case 22:
                    paidupValue = policyDetail.Sa * 0.214m;
                    break;
                case 23:
                    paidupValue = policyDetail.Sa * 0.276m;
                    break;
                case 24:
                    paidupValue = policyDetail.Sa * 0.338m;
                    break;
                // At 25 the value is 0.338 of Sa before Fup and 0 on or after it.
                case 25:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupValue = policyDetail.Sa * 0.338m;
                    }
                    else
                    {
                        paidupValue = 0;
                    }

                    break;
                default:
                    paidupValue = 0;
                    break;
            }

            // Adds a part-year share at 5.1666… per 1000 Sa per count unit, which is 62 divided by
            // 12. Example: a count of 6 from AgeInMonths with Sa 100000 adds round(5.1667 × 6 ×
            // 100) = 3100.
            if (includeFractionYear)
            {
                // Anchors the part-year count at the anniversary for the whole year count, so only
                // the remainder up to Fup is counted.
                var actualDate = policyDetail.Doc.AddYears(year);
                int numOfDays = Helper.AgeInMonths(false, actualDate, policyDetail.Fup);
                paidupValue += Math.Round(5.1666666666666666666666666667m*numOfDays*policyDetail.Sa/1000);
            }

            // The decimal value is truncated to int and then passed through MinPaidupValue with
            // Sa, Doc and the years completed at calculationOn.
            return MinPaidupValue((int)paidupValue, policyDetail.Sa, policyDetail.Doc, policyDetail.YearsCompleted(calculationOn));
        }
        
        /// <summary>
        /// Guaranteed surrender value is 30% of a premium total plus VestedBonusCashValue. Only
        /// installments paid since the last fifth-year boundary reached by Fup are counted.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            bool first = true;
            // Uses the premium without riders as priced at Doc, so later rate changes do not alter
            // the value.
            var premium = PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
            var annualPremium = (decimal) premium.AnnualPremium(policyDetail.Mode);
            // Completed years are measured to Fup, not calculationOn, so the block chosen follows
            // premiums paid rather than the surrender date.
            var yc = policyDetail.YearsCompleted(policyDetail.Fup);
            var noOfPremiums = policyDetail.NoOfPremiumPaid;
            decimal gsv;
            // Checked from the largest boundary down, so only one deduction applies: yc 12 removes
            // 10 × InstallmentInMode installments, leaving those paid in years 11 and 12.
            if (yc >= 20)
            {
                noOfPremiums -= 20 * policyDetail.Mode.InstallmentInMode();
                first = false;
            }
            else if (yc >= 15)
            {
                noOfPremiums -= 15 * policyDetail.Mode.InstallmentInMode();
                first = false;
            }
            else if (yc >= 10)
            {
                noOfPremiums -= 10 * policyDetail.Mode.InstallmentInMode();
                first = false;
            }
            else if (yc >= 5)
            {
                noOfPremiums -= 5 * policyDetail.Mode.InstallmentInMode();
                first = false;
            }

            // Before year 5 the first year's annual premium is excluded. Example: premium 4000,
            // three paid and annual premium 4000 give 12000 − 4000 = 8000, then 2400 at 30% before
            // bonus cash value.
            if (first)
            {
                gsv = premium * noOfPremiums - annualPremium;
            }
            else
            {
                gsv = premium * noOfPremiums;
            }

            return (int) Math.Round(gsv * 0.3m +
                                    VestedBonusCashValue(policyDetail, calculationOn, includeFractionYear));
        }

        /// <summary>
        /// Holder, mode and sum assured are the only fields marked required.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord {Field = Field.Holder, Required = true},
                new RequiredFieldRecord {Field = Field.Mode, Required = true},
                new RequiredFieldRecord {Field = Field.Sa, Required = true}
            };
        }

        /// <summary>
        /// Used with StartDate to bound when this plan can be chosen.
        /// </summary>
        public override DateTime EndDate
        {
            get { return new DateTime(2013, 12, 28); }
        }

        /// <summary>
        /// Premium paying term equals the term; any term other than 25 gives an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            IList<int> ppt = new List<int>();
            if (term == 25)
                ppt.Add(25);
            return ppt;
        }

        /// <summary>
        /// Returns an empty list for entry ages outside 13 to 45.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var list = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                // The loop runs while Age + term stays within 70, but only terms up to 25 are
                // kept. Example: age 45 yields [25] since 45 + 25 = 70, while age 30 also yields
                // only [25].
                for (int term = MinTerm(); (policyDetail.Age + term) <= MaturityAge(); term++)
                {
                    if (term <= MaxTerm(policyDetail)) 
                        list.Add(term);
                }
            }

            return list;
        }

        /// <summary>
        /// Commission and bonus commission come from shared rate helpers chosen by name.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate15106(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail,
            DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Both back-dating members delegate to BackDating's lean-month rules.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateLeanMonth(policyDetail);

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);

        /// <summary>
        /// No highlight texts; only the image below is shown.
        /// </summary>
        protected override IList<string> GetHighlights() => new List<string>();

        public override string HighlightsImage => "moneybackstate.png";
    }

    /// <summary>
    /// Each rule is registered under a key with a message and the field it reports against; a rule
    /// fails when its predicate returns false.
    /// </summary>
    public class LicPlan93Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan93Validator()
        {
            // Requires Doc to be later than DateTime.MinValue.
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(policyDetail =>
                    policyDetail.Doc != null && policyDetail.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            // Doc may fall anywhere from the FinancialYearStartDate of the plan's StartDate
            // onward, so it may be earlier than StartDate itself.
            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x =>
                    x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date", "Plan"));
            
            // The lower bound is tested on AgeLastBirthday and the upper bound on Age, so the two
            // limits can use different age measures.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x =>
                    x.AgeLastBirthday >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 13 and 45",
                "HolederDob"));
            // The limit is written as 70 here rather than read from MaturityAge(), so the two must
            // be kept equal by hand.
            AddValidation("MaturityUptoAge",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 70),
                "Max Maturity Age must be 70 years (near birthday)", "HolderDob"));
            AddValidation("TermWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term == 25),
                "Term must be 25", "Term"));
            // Term and premium paying term must both be exactly 25, matching MinTerm, MaxTerm and
            // Ppt.
            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == 25),
                "PPT must be 25", "Ppt"));


            // Passes when the mode is in the plan's Mode list for this Ppt, or when it is
            // Mode.All.
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan", "Mode"));

            // Bounds come from the plan's MinSa and MaxSa, so with MaxSa at int.MaxValue only the
            // 50000 minimum can fail.
            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(
                    x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                "Sum Assured should be more than 50000", "Sa"));

            // Uses SaMultipleOf, 5000, so Sa 52500 fails and 55000 passes.
            AddValidation("SAMultipleOf",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                "Sa must be multiple of 5000", "Sa"));
        }

    }
}
