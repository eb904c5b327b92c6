/*
 * Defines plan 844, an endowment plan on LicPlanNew that only female holders may take. It
 * otherwise uses the same limits, modes, loan, loyalty and surrender settings as plan 843,
 * including the SaRebate.Plan843 helper. Constants and choices of shared Helpers cover tax,
 * rebates, commission, back-dating and early-death and disability cash flows, while the base class
 * does the premium and benefit arithmetic. Its one money difference from plan 843 is
 * DeathMultiplier, which returns 1.1 to match the 110% death cover in its highlights. Validation
 * goes to a lazily created LicPlan844Validator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan844 : LicPlanNew, IEndowment
    {
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;

        public LicPlan844(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : 
            base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            
        }
        public override int Id => 844;
        public override string No => "844";
        public override string Name => "Aadhaar Shila";
        public override DateTime StartDate => new DateTime(2017, 04, 24);
        /// <summary>
        /// Male holders are barred, the reverse of plan 843's FemaleAllowed setting.
        /// </summary>
        public override bool MaleAllowed => false;
        public override int MinEntryAge => 8;
        public override int MaxEntryAge => 55;

        public override int MinTerm()
        {
            return 10;
        }

        /// <summary>
        /// This is a constant 20, and Ppt below never reads it.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 20;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 75000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return 300000;
        }

        public override int MaturityAge()
        {
            return 70;
        }

        protected override string BonusType => "";
        protected override string FabType => "";
        public override int PremiumRateType => Id;
        /// <summary>
        /// This multiple of annual premium goes to the base class. The highlights describe death
        /// cover as the higher of 110% of basic sum assured and 10 times annualized premium.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium => 10; 


        /// <summary>
        /// The ppt argument is ignored, so the same five modes apply to every term.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
            {
                Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.MlyECS, Core.Mode.SSS
            };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.TwoOne(policyDetail, calculationOn);
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Uses the same sum-assured rebate helper as plan 843.
            return Helpers.SaRebate.Plan843(policyDetail, calculationOn);
        }

        /// <summary>
        /// The step is 5000 for sums assured from 75000 to 150000 inclusive and 10000 otherwise.
        /// For example, 150000 is a multiple of 5000, while 155000 fails because its step is 10000.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Sa >= 75000 && policyDetail.Sa <= 150000)
            {
                return 5000;
            }

            return 10000;
        }

        protected override string SurrenderTable => "1";

        protected override int GsvType => 814;
        protected override int GsvBonusType => 0;
        /// <summary>
        /// A loan needs at least three full years of premiums paid, whatever the calculation date.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3;
        }

        /// <summary>
        /// With scale 1 the decimal constructor divides by 10. The factor is 0.9 for in-force or
        /// fully paid-up policies and 0.8 for every other status returned by policyDetail.Status.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var loan = new decimal(0, 0, 0, false, 1);
            var status = policyDetail.Status(calculationOn);
            if (status == Core.PolicyStatus.Inforce || status == Core.PolicyStatus.FullyPaidup)
            {
                loan = new decimal(9, 0, 0, false, 1);
            }
            else 
            {
                loan = new decimal(8, 0, 0, false, 1);
            }
            return loan;
        }

        /// <summary>
        /// The accident rider is added automatically but is not inbuilt. It is fetched from the
        /// base RiderService each time.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.AccidentRiderId), AutoAdd = true, Inbuilt = false
                },
            };
        }

        /// <summary>
        /// Created once on first read and then reused.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan844Validator());

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord() { Field = Field.Holder, Required = true },
                new RequiredFieldRecord() { Field = Field.Term, Required = true },
                new RequiredFieldRecord() { Field = Field.Sa, Required = true },
                new RequiredFieldRecord() {Field = Field.Loyalty, Required = true},
            };
        }
        /// <summary>
        /// Gives a single PPT equal to the term only when the term is at least 10 and age plus term
        /// stays within 70. For example, age 50 with term 20 gives [20], and age 51 gives an empty
        /// list. The other parameters are unused.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var result = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                result.Add(term);
            }
            return result;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Rate2575(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.Bonus40(policyDetail, calculationOn);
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
            return new List<string>
            {
                "Auto Risk Cover - Risk Cover Continues even if premium is not paid for 6 months or 2 years depending on No of Premium Installments paid.",
                "10% Extra Risk Cover",
                "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
                "The death benefits are sum of 'Sum Assured on Death', Loyalty Addition (if any). 'Sum Assured on Death' is higher of 110% of Basic Sum Assured or 10 times of annualized premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death. ",
                "Maturity Amount = Sum Assured + Loyalty Addition, if any.",
                "Loan Available.",
                "Accidental Death and Disability Benefit Rider Available."
            };
        }

        public override string HighlightsImage => "familystate.png";

        /// <summary>
        /// True from five completed policy years onward, whatever the death flag. This span matches
        /// LaStartDate and LaApplicableAfterYears.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            if (policyDetail.YearsCompleted(calculationOn) >= 5)
            {
                return true;
            }
            return false;
        }

        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>
        {
            new LoyaltyBasedOnRecord(){Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)"},
            new LoyaltyBasedOnRecord() {Id = LoyaltyBasedOn.Sa, Name = "SA (One Time)" }
        };

        protected override DateTime LaStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(5);
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// new decimal(double) turns 1.1 into the decimal 1.1. Plan 843 has no override, so this
        /// factor is what separates the two plans' death cover.
        /// </summary>
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return new decimal(1.1); 
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override MedicalType MedicalType => Core.MedicalType.Shila;

        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return decimal.Zero;
        }

        public override DateTime EndDate => new DateTime(2020, 01, 31);

        /// <summary>
        /// For in-force, fully paid-up, extended claim concession or matured policies, the duration
        /// is counted from Doc to calculationOn. On death, one year is added once calculationOn
        /// reaches Doc plus that count, so a count of 6 becomes 7. Any other status counts from Doc
        /// to Fup. The duration is capped at the term, so term 10 with duration 13 reads rate 10.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var policyStatus = Status(policyDetail, calculationOn);
            var age = 0;
            if (policyStatus == Core.PolicyStatus.Inforce || policyStatus == Core.PolicyStatus.FullyPaidup 
                || policyStatus == Core.PolicyStatus.ExtendedClaimConcession || policyStatus == Core.PolicyStatus.Matured)
            {
                var age1 = Helpers.Helper.Age(false, policyDetail.Doc, calculationOn);
                if (death)
                {
                    if (calculationOn >= policyDetail.Doc.AddYears(age1))
                    {
                        age1 += 1;
                    }
                }

                age = age1;
            }
            else
            {
                age = Helpers.Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            }

            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));
        }
        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }

        /// <summary>
        /// Special surrender value equals the paid-up value times the surrender factor divided by
        /// 100, plus the non-death loyalty addition. For example, 80000 × 25 / 100 + 3000 = 23000.
        /// Math.Round rounds halves to even before the cast to long.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var paidupValue = PaidupValue(policyDetail, calculationOn, includeFractionYear);
            var surrenderValueFactor = SurrenderValueFactor(policyDetail, calculationOn);
            var la = LaAmount(policyDetail, calculationOn, false);
            return (long)Math.Round((paidupValue * surrenderValueFactor) / 100 + la);
        }
    }
}
