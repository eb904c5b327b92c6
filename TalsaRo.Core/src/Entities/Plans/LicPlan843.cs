/*
 * Defines plan 843, an endowment plan that only overrides settings on LicPlanNew: age, term and
 * sum-assured limits, allowed modes, loan and loyalty rules, riders and highlight texts. It
 * returns constants or picks shared Helpers for tax, rebates, commission, back-dating and
 * early-death and disability cash flows, and leaves the premium and benefit arithmetic to the base
 * class. The services given to the constructor go straight to the base, and GetRiders and LaRate
 * read RiderService and LoyaltyService from there. Validation goes to a lazily created
 * LicPlan843Validator. Its literal limits repeat values returned here, so a change to one needs
 * the same change in the other.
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
    public class LicPlan843 : LicPlanNew, IEndowment
    {
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;

        public LicPlan843(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) :
            base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {

        }

        public override int Id => 843;
        public override string No => "843";
        public override string Name => "Aadhaar Stambh";
        public override DateTime StartDate => new DateTime(2017, 04, 24);
        /// <summary>
        /// Only male holders may take this plan, and LicPlan843Validator applies the same rule
        /// through its gender check.
        /// </summary>
        public override bool FemaleAllowed => false;
        public override int MinEntryAge => 8;
        public override int MaxEntryAge => 55;
        public override int MinTerm()
        {
            return 10;
        }

        /// <summary>
        /// This is a constant 20. Ppt below never reads it, so only the validator's term rule
        /// enforces the upper limit.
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
        /// cover as the higher of basic sum assured and 10 times annualized premium.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// The ppt argument is ignored, so every term gets the same five modes. The validator also
        /// accepts Mode.All.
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
            return Helpers.SaRebate.Plan843(policyDetail, calculationOn);
        }

        /// <summary>
        /// Chooses the step that the sum assured must be a multiple of: 5000 from 75000 to 150000
        /// inclusive, and 10000 otherwise, including values outside the plan range. For example,
        /// 155000 gets step 10000 and leaves a remainder of 5000, so the SAMultipleOf rule rejects
        /// it, while 145000 passes with step 5000.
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
        /// A loan needs at least three full years of premiums paid. The calculation date plays no
        /// part.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3;
        }

        /// <summary>
        /// The decimal(lo, mid, hi, negative, scale) constructor with scale 1 divides by 10. The
        /// factor is therefore 0.9 for in-force or fully paid-up policies and 0.8 for any other
        /// status, and the initial 0.0 is always overwritten. Status comes from policyDetail.Status
        /// here, while LaRate calls the plan's own Status.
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
        /// The accident rider is added automatically but is not inbuilt. It is looked up through
        /// the base RiderService on every call.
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
        /// Built on first access and cached for later reads.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan843Validator());

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }

        /// <summary>
        /// Holder, term, sum assured and loyalty option must be given. PPT is not listed because
        /// Ppt below derives it from the term.
        /// </summary>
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
        /// Returns either one PPT equal to the term or an empty list. With age 55 and term 15, 55 +
        /// 15 = 70 passes and the result is [15], while term 16 gives 71 and an empty list.
        /// accumulationTerm and the survival benefit option are ignored, and MaxTerm is not checked
        /// here.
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
                "Premium to be paid for the full policy term or policyholder's death, whichever is earlier.",
                "The death benefits are sum of 'Sum Assured on Death', Loyalty Addition (if any). 'Sum Assured on Death' is higher of Basic Sum Assured or 10 times of annualized premium. The Death Benefit (as mentioned above) shall not be less than 105% of total premiums paid as on date of death. ",
                "Maturity Amount = Sum Assured + Loyalty Addition, if any.",
                "Loan Available.",
                "Accidental Death and Disability Benefit Rider Available."
            };
        }

        public override string HighlightsImage => "familystate.png";

        /// <summary>
        /// Loyalty addition begins after five completed policy years, the same span used by
        /// LaStartDate and LaApplicableAfterYears. The death flag does not change the result.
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

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override MedicalType MedicalType => Core.MedicalType.Stambh;

        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return decimal.Zero;
        }

        public override DateTime EndDate => new DateTime(2020, 01, 31);

        /// <summary>
        /// Works out the duration at which the loyalty addition rate is read. For in-force, fully
        /// paid-up, extended claim concession or matured policies, it is the Helper.Age count from
        /// Doc to calculationOn. On death, if calculationOn has reached Doc plus that many years,
        /// one more year is counted, so 6 becomes 7. Any other status counts from Doc to
        /// policyDetail.Fup. The result is capped at the term, so term 12 with duration 14 uses 12.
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
        /// Special surrender value is the paid-up value times the surrender factor taken as a
        /// percentage, plus the loyalty addition computed as a non-death case. For example, 60000 ×
        /// 30 / 100 + 4000 = 22000. Math.Round without a mode rounds halves to even before the cast
        /// to long.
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
