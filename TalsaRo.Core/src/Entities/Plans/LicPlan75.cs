/*
 * Defines plan 75 as a LicPlan that is also an IMoneyback, with fixed limits: 20-year term and
 * premium term, entry ages 13 to 50, maturity age 70, and sum assured from 50000 in steps of 5000.
 * Rebates, commission, back-dating, vesting, maturity breakup and disability cash flow are passed
 * to shared helpers. The plan's own rules cover survival payouts, the payout schedule, the paid-up
 * value table and the guaranteed surrender value. ReturnSchedule briefly overwrites the policy's
 * Fup and gets each amount from SurvivalAmount. LicPlan75Validator checks the same limits as named
 * rules on a PolicyDetail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using Math = System.Math;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Moneyback plan that pays 20% of Sa at years 5, 10 and 15, and the remaining 40% plus bonus
    /// at maturity.
    /// </summary>
    public class LicPlan75:LicPlan,IMoneyback
    {
        public LicPlan75(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 75;
        public override string No => "75";
        public override string Name => "Moneyback With Profit (20 Years)";

        public override DateTime StartDate => new DateTime(1976,9,1);
        public override int MinEntryAge => 13;
        public override int MaxEntryAge => 50;

        /// <summary>
        /// MinTerm and MaxTerm both return 20, so Term() can offer only that one value.
        /// </summary>
        public override int MinTerm()
        {
            return 20;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return Int32.MaxValue;
        }

        public override int MaturityAge()
        {
            return 70;
        }

        protected override string BonusType => "MBP";
        protected override string FabType => "MBP";
        public override int PremiumRateType => Id;

        /// <summary>
        /// The list is the same for every ppt. The validator accepts a policy whose mode is in this
        /// list, or one set to Mode.All.
        /// </summary>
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
        /// Service tax rate is zero for every policy and due date under this plan.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return 0;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.Common(policyDetail, calculationOn);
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
        /// A loan is offered only once at least 3 full policy years have been completed at
        /// calculationOn.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 3;
        }

        /// <summary>
        /// The accident benefit rider is added automatically. The term, CI and CI premium-waiver
        /// riders are optional, and none is inbuilt. Each call fetches the riders again through
        /// RiderService.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
                new RiderApplicable{Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt = false},
                new RiderApplicable{Rider = RiderService.FindRiderById(Constants.TermRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable{Rider = RiderService.FindRiderById(Constants.CiRiderId), AutoAdd = false, Inbuilt = false},
                new RiderApplicable{Rider = RiderService.FindRiderById(Constants.CiPwbRiderId), AutoAdd = false, Inbuilt = false}
            };
        }

        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan75Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// Returns the amount due on exactly calculationOn and 0 on any other date. On the 5th,
        /// 10th and 15th anniversaries of Doc it pays 20% of Sa, unless the status on that date is
        /// Lapsed, Paidup or ExtendedClaimConcession. On the maturity date it pays 40% of Sa plus
        /// vested bonus and FAB, and status is not checked. Example: Sa 100000 gives 20000 at years
        /// 5, 10 and 15, then 40000 plus bonus at maturity.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = policyDetail.Status(calculationOn);
            int sa=0;
            // The equality test compares the whole DateTime, so a calculationOn with a time of day
            // other than that of the computed anniversary pays nothing.
            if (calculationOn == Helpers.Helper.AddYears(policyDetail.Doc, 5) || calculationOn == Helpers.Helper.AddYears(policyDetail.Doc, 10) || calculationOn == Helpers.Helper.AddYears(policyDetail.Doc, 15))
            {
                if(status==PolicyStatus.Lapsed || status==PolicyStatus.Paidup || status==PolicyStatus.ExtendedClaimConcession)
                {
                    sa = 0;
                }
                else
                {
                    // Math.Round without a mode rounds midpoints to even before the cast to int.
                    sa = (int)Math.Round(policyDetail.Sa*0.2);
                }
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                sa = (int) Math.Round(policyDetail.Sa*0.4 + VestedBonus(policyDetail, calculationOn) +
                                      FabAmount(policyDetail, calculationOn));
            }
            return sa;
        }

        /// <summary>
        /// Builds the four payout records: years 5, 10, 15 and maturity. Fup is set to
        /// MaxFupPossible so each amount is worked out as if premiums were paid as far as the
        /// policy allows. The finally block puts the caller's Fup back even if a calculation
        /// throws, so the shared PolicyDetail is only changed while this method runs.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var scheduleList=new List<PaymentRecord>();
            var fup = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                // i = 1..3 gives offsets of 5, 10 and 15 years. These are the anniversaries
                // SurvivalAmount pays on.
                for (int i = 1; i < 4; i++)
                {
                    var date = Helpers.Helper.AddYears(policyDetail.Doc, i * 5);
                    scheduleList.Add(new PaymentRecord
                    {
                        Date = date,
                        Amount = SurvivalAmount(policyDetail, date)
                    });
                }
                scheduleList.Add(new PaymentRecord
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });

            }
            finally
            {
                policyDetail.Fup = fup;
            }
            return scheduleList;
        }

        public override int VestingAge => 18;
        public override DateTime VestingDate(PolicyDetail policyDetail)
        {
            return Common.VestingDate.Common(policyDetail);
        }

        /// <summary>
        /// Paid-up value is picked from a table keyed by the years Helper.Age counts from Doc to
        /// Fup. Inside each five-year block it rises by 7% of Sa per year. In years 5, 10 and 20
        /// the earlier value applies only while calculationOn is before Fup; otherwise it falls to
        /// 0, because the survival payment has already been made. Year 15 falls to 5% of Sa
        /// instead. Years 16 to 19 climb from 12% to 33%. Fewer than 3 years, or more than 20, give
        /// 0. Example: Sa 100000 with 7 years gives 14000.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var age = Helpers.Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            var paidupvalue=0.0m;
            switch (age)
            {
                case 3:
                    paidupvalue = policyDetail.Sa * 0.21m;
                    break;
                case 4:
                    paidupvalue = policyDetail.Sa*0.28m;
                    break;
                case 5:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupvalue = policyDetail.Sa * 0.28m;
                    }
                    else
                    {
                        paidupvalue = 0;
                    }
                    break;
                case 6:
                    paidupvalue = policyDetail.Sa * 0.07m;
                    break;
                case 7:
                    paidupvalue = policyDetail.Sa * 0.14m;
                    break;
                case 8:
                    paidupvalue = policyDetail.Sa * 0.21m;
                    break;
                case 9:
                    paidupvalue = policyDetail.Sa * 0.28m;
                    break;
                case 10:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupvalue = policyDetail.Sa * 0.28m;
                    }
                    else
                    {
                        paidupvalue = 0;
                    }
                    break;
                case 11:
                    paidupvalue = policyDetail.Sa * 0.07m;
                    break;
                case 12:
                    paidupvalue = policyDetail.Sa * 0.14m;
                    break;
                case 13:
                    paidupvalue = policyDetail.Sa * 0.21m;
                    break;
                case 14:
                    paidupvalue = policyDetail.Sa * 0.28m;
                    break;
                case 15:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupvalue = policyDetail.Sa * 0.28m;
                    }
                    else
                    {
                        paidupvalue = policyDetail.Sa * 0.05m;
                    }
                    break;
                case 16:
                    paidupvalue = policyDetail.Sa * 0.12m;
                    break;
                case 17:
                    paidupvalue = policyDetail.Sa * 0.19m;
                    break;
                case 18:
                    paidupvalue = policyDetail.Sa * 0.26m;
                    break;
                case 19:
                    paidupvalue = policyDetail.Sa * 0.33m;
                    break;
                case 20:
                    if (calculationOn < policyDetail.Fup)
                    {
                        paidupvalue = policyDetail.Sa * 0.33m;
                    }
                    else
                    {
                        paidupvalue = 0;
                    }
                    break;
                default:
                    paidupvalue = 0;
                    break;

            }
            // Adds 70 per thousand Sa per year, pro rata for the months between the last
            // whole-year point and Fup. Example: Sa 100000 with 6 extra months adds 70/12 × 6 ×
            // 100 = 3500.
            if (includeFractionYear)
            {
                var date = policyDetail.Doc.AddYears(age);
                var months = Helpers.Helper.AgeInMonths(false,date,policyDetail.Fup);
                paidupvalue += Math.Round(70m / 12m * months * policyDetail.Sa / 1000);
            }
            // The decimal is truncated to int, then passed to MinPaidupValue together with the
            // years completed at calculationOn.
            return MinPaidupValue((int) (paidupvalue), policyDetail.Sa, policyDetail.Doc,
                policyDetail.YearsCompleted(calculationOn));
        }

        /// <summary>
        /// Guaranteed surrender value is 30% of the basic premiums paid, plus the vested bonus cash
        /// value. Before year 5, one annual premium is taken off the premiums paid. From year 5, 10
        /// or 15 (years counted to Fup), the instalments for that many years are removed instead,
        /// and the annual premium is not deducted. Example: yearly mode, 5000 premium, one
        /// instalment a year. With 4 years paid, 5000 × 4 − 5000 = 15000, giving 4500. With 7 years
        /// paid, 5000 × (7 − 5) = 10000, giving 3000, plus bonus in both cases.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn,
            bool includeFractionYear)
        {
            var includeRider = true;
            // The premium rate is taken at Doc, not at calculationOn.
            var premWithoutRider = PremiumWithoutRider(policyDetail, policyDetail.Doc);
            var annualPrem = (decimal)Helpers.Helper.AnnualPremium(premWithoutRider, policyDetail.Mode);
            var yearsCompleted = policyDetail.YearsCompleted(policyDetail.Fup);
            var premPaid = policyDetail.NoOfPremiumPaid;
            decimal gsv = 0;
            if (yearsCompleted >= 15)
            {
                premPaid = premPaid - (Helpers.Helper.InstallmentInMode(policyDetail.Mode) * 15);
                includeRider = false;
            }
            else if (yearsCompleted >= 10)
            {
                premPaid = premPaid - (Helpers.Helper.InstallmentInMode(policyDetail.Mode) * 10);
                includeRider = false;
            }
            else if (yearsCompleted >= 5)
            {
                premPaid = premPaid - (Helpers.Helper.InstallmentInMode(policyDetail.Mode) * 5);
                includeRider = false;
            }
            if (includeRider)
            {
                gsv = (premWithoutRider * premPaid - annualPrem);
            }
            else
            {
                gsv = (premWithoutRider * premPaid);
            }
            // Rounded, then cast to int before being widened to the long return type.
            return (int)Math.Round((gsv * 0.3m + VestedBonusCashValue(policyDetail, calculationOn, includeFractionYear)));
        }

        /// <summary>
        /// Term and ppt are fixed, so only holder, mode and sum assured must be entered.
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

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Rate15106(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Bonus40(policyDetail, calculationOn);
        }

        public override DateTime EndDate => new DateTime(2013, 12, 31);

        /// <summary>
        /// Terms run from MinTerm while age plus term stays within MaturityAge and within MaxTerm.
        /// This yields [20] for entry ages 13 to 50; any other age gives an empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = new List<int>();
            if (policyDetail.Age >= MinEntryAge && policyDetail.Age <= MaxEntryAge)
            {
                for (var i = MinTerm(); policyDetail.Age + i <= MaturityAge(); i++)
                {
                    if (i <= MaxTerm(policyDetail))
                    {
                        terms.Add(i);
                    }
                }
            }
            return terms;
        }

        /// <summary>
        /// Only a term equal to MinTerm (20) gets a premium term, and that premium term is also 20.
        /// Other terms get an empty list whatever the age or options.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            IList<int> ppts = new List<int>();
            if (MinTerm() == term)
            {
                ppts.Add(20);
            }
            return ppts;
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateLeanMonth(policyDetail);

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);

        /// <summary>
        /// No highlight texts are shown for this plan, only HighlightsImage.
        /// </summary>
        protected override IList<string> GetHighlights() => new List<string>();

        public override string HighlightsImage => "moneybackstate.png";
    }

    /// <summary>
    /// Each rule is registered under a key, with a predicate, an error message and the field it
    /// belongs to.
    /// </summary>
    public class LicPlan75Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan75Validator()
        {
            // DateTime is a value type, so the comparison with DateTime.MinValue is what rejects
            // an unset date.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Doc != null) && (x.Doc > DateTime.MinValue)),
                "Empty Doc", "Doc"));
            // The lower bound is whatever Helper.FinancialYearStartDate returns for the plan start
            // date, not StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= Helpers.Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date", "Doc"));
            // The lower bound uses AgeLastBirthday and the upper bound uses Age. The message text
            // hard-codes 13 and 50 rather than reading the plan's values.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                    $"Age must be between {13} and {50}", "HolederDob"));
            AddValidation("TermWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term == 20), "Term must be 20",
                    "Term"));
            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == 20), "PPT must be 20",
                    "Ppt"));
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    "Selected Mode not allowed under this plan", "Mode"));
            // The message mentions only the lower bound, but the rule also checks MaxSa.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                $"Sum Assured should be more than {50000}", "Sa"));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                $"Sa must be multiple of {5000}", "Sa"));
        }

    }
}
