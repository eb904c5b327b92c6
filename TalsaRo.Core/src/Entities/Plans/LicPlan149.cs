/*
 * Models a plan that pairs an endowment payout at the end of the premium paying term with cover
 * that continues to MaturityDate. SurvivalAmount pays the sum assured plus vested bonus and FAB on
 * the PPT anniversary, then the sum assured again at MaturityDate, and ReturnSchedule lists those
 * two payouts. Surrender values depend on the PPT: GuaranteedSurrenderValue is zero outside Doc up
 * to the PPT anniversary. Before that anniversary, SsvCalculation adds a discounted whole-life
 * component to the base SSV, and after it the whole-life factor is used alone. PPT is the chosen
 * input here, and LicPlan149Validator holds the matching rules.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan149 : LicPlan, IWholelife, IPlan, IEndowment
    {
        /// <summary>
        /// Kept as its own field because WholelifeSurrenderFactor reads the "2A" surrender table
        /// through it.
        /// </summary>
        private readonly ISurrenderService _surrenderService;
        public LicPlan149(
            IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            this._surrenderService = surrenderService;
        }

        public override int Id => 149;
        public override string No => "149";
        public override string Name => "Jeevan Anand";
        public override DateTime StartDate => new DateTime(2002, 2, 1);
        public override int MinEntryAge => 18;
        public override int MaxEntryAge => 65;

        public override int MinTerm() => 35;
        public override int MaxTerm(PolicyDetail policyDetail) => 82;
        public override int MinSa(PolicyDetail policyDetail) => 100000;
        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;

        public override int MaturityAge() => 100;

        protected override string BonusType => "ANA";
        protected override string FabType => "ANA";
        public override int PremiumRateType => Id;

        public override IList<Mode> Mode(int ppt) => new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.Mly, TalsaRo.Core.Mode.MlyECS, TalsaRo.Core.Mode.SSS };

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => decimal.Zero;

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.ModeRebate.Common(policyDetail, calculationOn);

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.SaRebate.Anand(policyDetail, calculationOn);
        }

        protected override decimal HighPremiumRebate(decimal premium, PolicyDetail policyDetail, DateTime calculationOn) => decimal.Zero;

        /// <summary>
        /// The rebate depends on the PPT band and is scaled per thousand of sum assured, net of any
        /// Dab rider cover.
        /// </summary>
        protected override decimal SpecialRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal premRebate = 0;
            long sa = policyDetail.Sa;
            // When a Dab rider with a positive Sa is attached, its cover is taken out of the
            // rebate base, floored at zero.
            RiderDetail dabRider = policyDetail.Rider(Constants.DabRiderId);
            if (dabRider != null && dabRider.Sa > 0)
            {
                sa = Math.Max(0, policyDetail.Sa - dabRider.Sa);
            }
            if (sa > 0) 
            {
                // A PPT under 5 matches no band, so the rate stays 0 and the rebate is 0.
                if (policyDetail.Ppt >= 5 && policyDetail.Ppt <= 9)
                {
                    premRebate = new decimal(2.25);
                }
                else if (policyDetail.Ppt >= 10 && policyDetail.Ppt <= 14)
                {
                    premRebate = new decimal(1.5);
                }
                else if (policyDetail.Ppt >= 15 && policyDetail.Ppt <= 19)
                {
                    premRebate = new decimal(1.25);
                }
                else if (policyDetail.Ppt >= 20 && policyDetail.Ppt <= 24)
                {
                    premRebate = new decimal(1.15);
                }
                else if (policyDetail.Ppt >= 25)
                {
                    premRebate = new decimal(1.0);
                }
            }
            // sa/1000 is whole-number division, so part thousands are dropped. For example, Sa
            // 200000 with a Dab rider Sa of 100000 and PPT 12 gives 1.5 * 100 = 150, and a base of
            // 102500 counts as 102 thousands.
            return (premRebate * (sa/1000));
        }
        
        public override int SaMultipleOf(PolicyDetail policyDetail) => 5000;

        protected override string SurrenderTable => "1";
        /// <summary>
        /// Loans open only once three full policy years are complete.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn) => policyDetail.YearsCompleted(calculationOn) >= 3;

        /// <summary>
        /// The Dab rider is added automatically; Ci and CiPwb are optional, and no term rider is
        /// offered for this plan.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders() => new List<RiderApplicable>
        {
            new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.DabRiderId), AutoAdd = true, Inbuilt=false},
            new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.CiRiderId), AutoAdd = false, Inbuilt=false},
            new RiderApplicable(){Rider = RiderService.FindRiderById(Constants.CiPwbRiderId), AutoAdd = false, Inbuilt=false},
        };

        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan149Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => Helpers.MaturityBreakup.Anand(this, policyDetail);

        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            PolicyStatus status = policyDetail.Status(calculationOn);

            long amount = 0;
            // This matches exact dates: only a calculationOn equal to the PPT anniversary or to
            // MaturityDate yields a payout, and any other date returns 0. If both dates were the
            // same, the PPT branch would be taken.
            if (calculationOn == Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
            {
                // No payout is made at PPT end for a Lapsed, Paidup or ExtendedClaimConcession
                // status. Any other status gets Sa plus vested bonus and FAB, both evaluated at
                // calculationOn.
                amount = status != PolicyStatus.Lapsed
                    && status != PolicyStatus.Paidup
                    && status != PolicyStatus.ExtendedClaimConcession
                    ? policyDetail.Sa + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn)
                    : 0;
            }
            else if (calculationOn == policyDetail.MaturityDate)
            {
                // At maturity only the basic sum assured is paid, and no status check is made.
                amount = policyDetail.Sa;
            }
            return amount;
        }

        /// <summary>
        /// PPTs from 5 to 57 are offered while age + PPT stays within 75, and only when the term is
        /// at least MinTerm and age + term stays within MaturityAge. Otherwise the list is empty,
        /// so the PPT rule fails.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> list = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                // Age 30 with term 70 (30 + 70 = 100) yields PPTs 5 through 45, and age 18 reaches
                // the full 5 through 57; a term of 34 yields none.
                for (int ppt = 5; ppt <= 57 && age + ppt <= 75; ppt++)
                {
                    list.Add(ppt);
                }
            }
            return list;
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields() => new List<RequiredFieldRecord>
        {
            new RequiredFieldRecord(){Field = Field.Holder, Required=true},
            new RequiredFieldRecord(){Field = Field.Ppt, Required=true},
            new RequiredFieldRecord(){Field = Field.Mode, Required=true},
            new RequiredFieldRecord(){Field = Field.Sa, Required=true},
        };

        protected override bool BonusUptoTerm => false;

        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // The window is inclusive at both ends, from Doc up to and including the PPT
            // anniversary; any date outside it returns 0 without consulting AllowGsv.
            if (calculationOn >= policyDetail.Doc && calculationOn <= Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
            {
                return AllowGsv(policyDetail, calculationOn) ? GsvCalculation(policyDetail, calculationOn, includeFractionYear) : 0;
            }
            return 0;
        }
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // The paid-up value is computed once and used by both branches.
            long paidupValue = PaidupValue(policyDetail, calculationOn, includeFractionYear);
            int ssv = 0;
            // Before the PPT anniversary, the result is the base SSV plus a discounted whole-life
            // part; from the anniversary on, it is the whole-life part alone, undiscounted.
            if (calculationOn < Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
            {
                // Age is taken at the PPT anniversary, not at calculationOn, while the duration in
                // the factor still comes from calculationOn.
                int age = policyDetail.Plan.Age(policyDetail, Helper.AddYears(policyDetail.Doc, policyDetail.Ppt));
                decimal wholelifeSurrenderFactor = WholelifeSurrenderFactor(policyDetail.Doc, calculationOn, age);
                decimal tdIn = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
                // This discounts at 8% a year over the PPT still to run: PPT 20 with tdIn 15 gives
                // 1.08^-5, about 0.681.
                double guarSurValue = Math.Pow(1.08, (double)-(policyDetail.Ppt - tdIn));
                // The factor is a percentage, hence the /100: a factor of 40 with paid-up value
                // 100000 and discount 0.681 adds about 27223.
                guarSurValue = (double)(wholelifeSurrenderFactor / 100) * paidupValue * guarSurValue;
                // The double sum is rounded with Math.Round, which rounds halves to even by
                // default, then cast to int.
                ssv = (int)Math.Round(base.SsvCalculation(policyDetail, calculationOn, includeFractionYear) + guarSurValue);
            }
            else
            {
                int age = policyDetail.Plan.Age(policyDetail, calculationOn);
                decimal wholelifeSurrenderFactor = WholelifeSurrenderFactor(policyDetail.Doc, calculationOn, age);
                // This branch uses decimal arithmetic: paid-up value 100000 with factor 40 gives
                // 40000.
                ssv = (int)Math.Round(paidupValue * wholelifeSurrenderFactor / 100);
            }
            return ssv;
        }
        /// <summary>
        /// Duration is clamped to 6..10 before the lookup in table "2A" by age: tdIn 3 is read as
        /// 6, 12.5 as 10, and 8 stays 8.
        /// </summary>
        private decimal WholelifeSurrenderFactor(DateTime doc, DateTime calculationOn, int age)
        {
            decimal tdIn = Helper.AgeHalfYear(doc, calculationOn);
            if (tdIn > 10)
            {
                tdIn = 10;
            }
            else if(tdIn < 6)
            {
                tdIn = 6;
            }
            return _surrenderService.SurrenderFactor("2A", age, tdIn);
        }

        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            List<PaymentRecord> returnList = new List<PaymentRecord>();
            // Fup is saved here, raised for the two SurvivalAmount calls and restored in finally,
            // so the caller's policy gets its Fup back even if a call throws.
            var fup = policyDetail.Fup;
            try
            {
                // This is set before the SurvivalAmount calls so they run against the furthest
                // possible FUP instead of the one currently recorded.
                policyDetail.Fup = policyDetail.MaxFupPossible;
                var toCalcDate = Helper.AddYears(policyDetail.Doc, policyDetail.Ppt);
                // The dates are built with the same expressions that SurvivalAmount matches, so
                // the first entry hits its PPT-anniversary branch and the second hits its
                // MaturityDate branch.
                returnList.Add(new PaymentRecord
                {
                    Date = toCalcDate,
                    Amount = SurvivalAmount(policyDetail, toCalcDate)
                });
                returnList.Add(new PaymentRecord
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }
            finally
            {
                policyDetail.Fup = fup;
            }
            return returnList;
        }
        public override DateTime EndDate => new DateTime(2013, 12, 31);

        protected override IList<string> GetHighlights() => new List<string>
        {
            "Plan is a unique combination of whole life & Endowment Assurance Plan.",
            "At the end of the premium paying term, Sum Assured plus Bonus is payable with Final Additional Bonus if any.",
            "Higher of 125% of the Basic Sum Assured or 10 times of Annualised Premium along with accumulated bonus and final additional bonus (if any), is paid if death occurs during the policy term.",
            "If death occurs after policy term, Basic Sum Assured is paid.",
            "Even after Premium Paying Term is ove, risk cover continues till death of the policy holder.",
            "Accident Death & Disability benefit rider is available"
        };

        public override string HighlightsImage => "familystate.png";

        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateLeanMonth(policyDetail);

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc); 

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Rate2575(policyDetail, calculationOn); 

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Bonus40(policyDetail, calculationOn);

        public override decimal PremiumWithoutRider(PolicyDetail policyDetail, DateTime calculationOn, decimal rate, bool round = true)
        {
            // The work is done on the object returned by Copy(false) with its Riders emptied, so
            // the base premium sees no riders and policyDetail is not the object being cleared.
            PolicyDetail tempPolicyDetail = policyDetail.Copy(false);
            tempPolicyDetail.Riders.Clear();
            return base.PremiumWithoutRider(tempPolicyDetail, calculationOn, rate, round);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn) =>
            Helpers.PermanentDisability.General(policyDetail, calculationOn);
    }

    /// <summary>
    /// Holds the rules checked on a PolicyDetail for this plan; the age ceiling applies to PPT
    /// rather than to term, matching the loop bound in Ppt.
    /// </summary>
    public class LicPlan149Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan149Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("AgeMoreThan17LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18), $"Age must be 18 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), $"Age must be between {18} last birthday and {65} near birthday", "HolederDob"));

            // This is the same 75 bound used by the loop in Ppt: age 40 allows a PPT of up to 35.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Ppt + x.Age <= 75), $"Max Premium Ceasing Age must be 75 years (near birthday)", "Ppt"));

            // The term passes only if it is in the plan's Term list; the message states the
            // maturity age of 100 rather than a range.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Maturity Age must be 100", "Term"));

            // The PPT must appear in the list Ppt builds, so a term or age that empties that list
            // fails this rule for every PPT.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), $"PPT must be between 5 and 57", "Ppt"));

            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
               new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), $"Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {100000}", "Sa"));

            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
               new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {5000}", "Sa"));
        }
    }
}
