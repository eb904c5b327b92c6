/*
 * Defines one plan that pays an endowment at the end of the premium term and then keeps whole-life
 * cover, by overriding LicPlanNew. It sets fixed product limits, modes, riders and required
 * fields, and plan-specific rules for survival amounts, loans, surrender values and grace periods.
 * Much of the work is handed to shared helpers such as ServiceTax, ModeRebate, Commission,
 * BackDating and Status. LicPlan915Validator reads the limits set here. Special surrender value
 * builds on the base-class figure and adds a whole-life part priced from table "2A" through this
 * class's own SurrenderService. Cover runs to age 100, which SurvivalAmount and PolicyExpiryDate
 * both use.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan915 : LicPlanNew, IWholelife, IPlan, IEndowment
    {
        /// <summary>
        /// Read only by WholeLifeSurrenderFactor. It is built in the constructor, separate from the
        /// injected ISurrenderService that goes to the base class.
        /// </summary>
        private ISurrenderService _surrenderService;

        public LicPlan915(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            // The MvvmCross IoC container must already have ISurrenderRepository registered when
            // this plan is constructed.
            var surrenderRepository = Mvx.IoCProvider.Resolve<Repositories.ISurrenderRepository>();
            _surrenderService = new SurrenderService(surrenderRepository);
        }

        public override int Id => 915;
        public override string No => "915";
        public override string Name => "New Jeevan Anand";
        public override DateTime StartDate => new DateTime(2020, 2, 1);
        /// <summary>
        /// These values feed the validator: entry ages 18 to 50, terms 15 to 35 for any detail, and
        /// a minimum sum assured of Constants.OneLakh.
        /// </summary>
        public override int MinEntryAge => 18;
        public override int MaxEntryAge => 50;
        public override int MinTerm() => 15;

        public override int MaxTerm(PolicyDetail policyDetail) => 35;

        public override int MinSa(PolicyDetail policyDetail) => 1 * Constants.OneLakh;

        /// <summary>
        /// int.MaxValue leaves no practical upper bound on sum assured.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;

        public override int MaturityAge() => 75;
        protected override string BonusType => "915";

        protected override string FabType => "ENP";

        protected override int RiskCoverTimesOfAnnualPremium => 7;
        public override int PremiumRateType => 815;
        /// <summary>
        /// The same five modes are returned for every ppt.
        /// </summary>
        public override IList<Mode> Mode(int ppt) => new List<Mode> { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS };
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) => SaRebate.NewJeevanAnand(policyDetail, calculationOn);
        public override int SaMultipleOf(PolicyDetail policyDetail) => 5000; // Sum assured of multiples of Rs.5,000/-
        protected override string SurrenderTable => "1";
        protected override int GsvType => 814;
        protected override int GsvBonusType => 814;
        /// <summary>
        /// A loan needs at least two full years of premiums paid and a calculation date before
        /// MaxFupPossible.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 2 && calculationOn < policyDetail.MaxFupPossible;
        }
        /// <summary>
        /// The loan share depends on the status on the calculation date. In-force or fully paid-up
        /// gives 0.9. Matured paid-up, paid-up or extended claim concession gives 0.8. Any other
        /// status, such as lapsed, gives 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            var status = policyDetail.Status(calculationOn);
            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup)
            {
                factor =  0.9M;
            }
            else if (status == PolicyStatus.MaturedPaidup || status == PolicyStatus.Paidup || status == PolicyStatus.ExtendedClaimConcession)
            {
                factor =  0.8M;
            }
            return factor;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            // Only the DAB rider is added automatically. The term, CIN and accident riders are
            // offered without being pre-selected, and none of the four is inbuilt.
            return new List<RiderApplicable>()
            {
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false,
                },
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.TermRiderNewId),
                    AutoAdd = false,
                    Inbuilt = false,
                },new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.CinRiderId),
                    AutoAdd = false,
                    Inbuilt = false,
                },
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.AccidentRiderId),
                    AutoAdd = false,
                    Inbuilt = false,
                },
            };
        }

        /// <summary>
        /// Each read builds a new LicPlan915Validator, so its rules are registered again every
        /// time.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan915Validator();
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => Helpers.MaturityBreakup.Anand(this, policyDetail);
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord { Field = Field.Holder, Required = true },
                new RequiredFieldRecord { Field = Field.Term, Required = true },
                new RequiredFieldRecord { Field = Field.Mode, Required = true },
                new RequiredFieldRecord { Field = Field.Sa, Required = true },
            };
        }
        /// <summary>
        /// Pays only on two exact dates: Doc plus Ppt years, and Doc plus (100 minus Age) years.
        /// For example, Doc 1 Mar 2020 with Ppt 20 and Age 30 pays on 1 Mar 2040 and 1 Mar 2090,
        /// and every other date returns 0.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {

            var policyStatus = policyDetail.Status(calculationOn);
            long amount = 0;
            if (calculationOn == Helper.AddYears(policyDetail.Doc, policyDetail.Ppt))
            {
                // At the end of the paying term a lapsed, paid-up or extended-claim-concession
                // policy gets 0; every other status gets Sa plus vested bonus plus FAB.
                if (policyStatus == PolicyStatus.Lapsed || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession) amount = 0;
                else amount = policyDetail.Sa + VestedBonus(policyDetail, calculationOn) + FabAmount(policyDetail, calculationOn);
            }
            else if (calculationOn == Helper.AddYears(policyDetail.Doc, (100 - policyDetail.Age)))
            {
                // At age 100 only the basic Sa is paid, whatever the status.
                amount = policyDetail.Sa;
            }
            return amount;
        }
        /// <summary>
        /// Premium paying term always equals the term, so the list holds either the term or
        /// nothing. Age 40 with term 35 gives 75 and returns [35]. Age 45 with term 35 gives 80,
        /// which is over MaturityAge, so the list is empty, as it is for any term under 15.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var list = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
                list.Add(term);
            return list;
        }
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Rate2575(policyDetail, calculationOn);
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn) => Commission.Bonus40(policyDetail, calculationOn);
        public override DateTime SuggestBackDate(PolicyDetail policyDetail) => BackDating.SuggestedDateLeanMonth(policyDetail);
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthLeanPeriod(newDoc, oldDoc);
        public override long RiskCoverAfterMaturity(PolicyDetail policyDetail, DateTime calculationOn) => policyDetail.Sa;
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn) => 1.25M;
        /// <summary>
        /// Expiry is the date the holder reaches 100, counted from Doc: HolderAge 35 gives Doc plus
        /// 65 years.
        /// </summary>
        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            int policyholderCurrentAge = policyDetail.HolderAge;
            int yearsToAttainAge100 = 100 - policyholderCurrentAge;
            return Helper.AddYears(policyDetail.Doc, yearsToAttainAge100);
        }

        /// <summary>
        /// Before Doc plus Ppt years, the value is the base-class SSV plus a discounted whole-life
        /// part. On or after that date, it is only the whole-life part of the paid-up value. A
        /// paid-up value of 0 adds no whole-life part in either branch.
        /// </summary>
        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long specialSurrenderValue = 0;
            long paidupValue = PaidupValue(policyDetail, calculationOn, includeFractionYear);
            if (calculationOn < policyDetail.Doc.AddYears(policyDetail.Ppt))
            {
                var ssvWithoutMatValue = base.SpecialSurrenderValue(policyDetail, calculationOn, includeFractionYear);
                double ssvFromMatValue = 0;
                // If either amount is 0, the whole-life part stays 0 and only the rounded base SSV
                // is returned.
                if (paidupValue > 0 && ssvWithoutMatValue > 0)
                {
                    var fifThreeMonths = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
                    int age = Age(policyDetail, Helper.AddYears(policyDetail.Doc, policyDetail.Ppt));
                    var factor = WholeLifeSurrenderFactor(policyDetail.Doc, policyDetail.Fup, calculationOn, policyDetail.Term, age);
                    // The paid-up value is discounted at 8% a year over Ppt minus AgeHalfYear,
                    // using the factor for the age at the end of the paying term. For example,
                    // paid-up 100,000, Ppt 20, AgeHalfYear 10 and factor 50 give 100,000 ×
                    // 1.08^-10 ≈ 46,319, and × 50 / 100 ≈ 23,160.
                    ssvFromMatValue = paidupValue * Math.Pow(1.08, (double)(-1 * (policyDetail.Ppt - fifThreeMonths))) * factor / 100;
                }
                specialSurrenderValue = (long)Math.Round(ssvWithoutMatValue + ssvFromMatValue, 0);
            }
            else if (paidupValue > 0)
            {
                // After the paying term, age is taken at the calculation date and no discount
                // applies.
                int age = Age(policyDetail, calculationOn);
                var factor = WholeLifeSurrenderFactor(policyDetail.Doc, policyDetail.Fup, calculationOn, policyDetail.Term, age);
                specialSurrenderValue = (long)Math.Round(paidupValue * factor / 100, 0);
            }
            return specialSurrenderValue;
        }

        /// <summary>
        /// Reads table "2A" by age and by AgeHalfYear from Doc to calculationOn, clamped to 6..10
        /// first, so 3 is read as 6 and 14 as 10. The result is a percentage that callers divide by
        /// 100.
        /// </summary>
        public double WholeLifeSurrenderFactor(DateTime doc, DateTime fup, DateTime calculationOn, int term, int age)
        {
            var halfYear = Helper.AgeHalfYear(doc, calculationOn);
            if (halfYear > 10) halfYear = 10;
            else if (halfYear < 6) halfYear = 6;
            return (double)_surrenderService.SurrenderFactor("2A", age, halfYear);
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Plan is a unique combination of whole life & Endowment Assurance Plan.",
                "At the end of the premium paying term, Sum Assured plus Bonus is payable with Final Additional Bonus if any.",
                "Higher of 125% of the Basic Sum Assured or 10 times of Annualised Premium along with accumulated bonus and final additional bonus (if any), is paid if death occurs during the policy term.",
                "If death occurs after policy term, Basic Sum Assured is paid.",
                "Even after Premium Paying Term is ove, risk cover continues till death of the policy holder.",
                "Accident Death & Disability benefit rider is available",
            };
        }

        public override string HighlightsImage => "familystate.png";
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.EarlyDeath.General(policyDetail, calculationOn);
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn) => PermanentDisability.General(policyDetail, calculationOn);
        public override DateTime DueDateAfterGrace(DateTime dueDate, Mode mode)
        {
            // Yearly, half-yearly and quarterly modes get a grace period of 30 days;
            // every other mode gets 15 days.
            if (mode == Core.Mode.Yly || mode == Core.Mode.Hly || mode == Core.Mode.Qly)
            {
                return dueDate.AddDays(30);
            }
            else
            {
                return dueDate.AddDays(15);
            }
        }
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn) => Helpers.Status.Common914(policyDetail, calculationOn);
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail) => 2;
        /// <summary>
        /// The value called age is Helper.Age from Doc plus one. A value of 2 gives 0.30 and 3
        /// gives 0.35. With Term 15, values 14 and 15 give 0.9. Any other value comes from the
        /// GsvType table, divided by 100.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var age = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (age == 2)
            {
                return 0.3M;
            }
            else if (age == 3)
            {
                return 0.35M;
            }
            else if (age == policyDetail.Term || age == policyDetail.Term - 1)
            {
                return 0.9M;
            }
            else
            {
                return SurrenderGsvService.Factor(GsvType, policyDetail.Term, age) / 100;
            }
        }

        /// <summary>
        /// GSV needs SsvApplicableFromYear (2) completed years. When Ppt is over 1, at least 2
        /// years of premiums must also be paid; a single-premium policy needs only the elapsed
        /// years.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var status = false;
            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail) && policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                {
                    status = true;
                }
            }
            else
            {
                if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                {
                    status = true;
                }
            }
            return status;
        }

        /// <summary>
        /// Returns 0 while AgeHalfYear from Doc is under 3, and uses the base factor from then on.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (Helper.AgeHalfYear(policyDetail.Doc, calculationOn) < 3)
                return 0;

            return base.SurrenderValueFactor(policyDetail, calculationOn);
        }

        /// <summary>
        /// Allows maturity to be taken in installments; LicPlan915Validator checks these against
        /// per-mode minimums.
        /// </summary>
        public override bool IsMaturityInstallmentsAvailable { get { return true; } }

        /// <summary>
        /// Explicit IPlan member that forwards to the inherited GaAmountCashValue.
        /// </summary>
        decimal IPlan.GaAmountCashValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear) => GaAmountCashValue(policyDetail, calculationOn, includeFractionYear);
    }
}
