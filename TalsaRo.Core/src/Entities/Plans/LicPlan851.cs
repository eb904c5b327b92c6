/*
 * Defines plan 851 as a set of overrides of LicPlanNew. Its fixed limits are entry age 18 to 55,
 * term 10 to 15, maturity age 70, and Sa from 50,000 to 200,000 in steps of 5,000. The services
 * passed to the constructor go straight to the base class. Overrides such as GsvFactor and LaRate
 * reach them through the base members SurrenderGsvService and LoyaltyService. The surrender value
 * path joins a paid-up value, a surrender factor and a loyalty addition that is prorated in
 * one-time mode. The validator is built once on first access and kept in _validator.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan851 : LicPlanNew, IEndowment
    {
        public LicPlan851(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService) 
        {
            // Both maturity installment lists start empty for this plan.
            _maturityInstallments = new List<int>();
            _maturityInstallmentModes = new List<Mode>();
        }

        /// <summary>
        /// Holds the validator after the Validator property first creates it, so later reads reuse
        /// the same instance.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;

        #region HiddenMembers
        public override int Id => 851;

        public override string No => "851";

        public override string Name => "Micro Bachat";

        /// <summary>
        /// StartDate and EndDate bound the plan's availability. The validator compares Doc against
        /// StartDate.
        /// </summary>
        public override DateTime StartDate => new DateTime(2019, 2, 18);
        public override DateTime EndDate => new DateTime(2020, 1, 31);
        public override int MinEntryAge => 18;

        public override int MaxEntryAge => 55;

        public override int MinTerm() => 10;

        public override int MaxTerm(PolicyDetail policyDetail) => 15;

        public override int MinSa(PolicyDetail policyDetail) => 50000;

        public override int MaxSa(PolicyDetail policyDetail) => 200000;

        public override int MaturityAge() => 70;

        protected override string BonusType => "";

        protected override string FabType => "";

        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// Premium rates are looked up with the plan's own Id, 851.
        /// </summary>
        public override int PremiumRateType => Id;

        /// <summary>
        /// The same four periodic modes are offered for every ppt, and Single is not among them.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { Core.Mode.Yly, Core.Mode.Hly, Core.Mode.Qly, Core.Mode.Mly };
        }

        /// <summary>
        /// No service tax applies, whatever the due date.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return 0M;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.ModeRebate.TwoOneMlyThree(policyDetail, calculationOn);
        }
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return SaRebate.MicroBachat(policyDetail, calculationOn);
        }

        public override int SaMultipleOf(PolicyDetail policyDetail) => 5000;

        protected override string SurrenderTable => "1";

        protected override int GsvType => 814;

        protected override int GsvBonusType => 814;

        /// <summary>
        /// A loan is allowed once at least three years of premium have been paid.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.PremiumPaidInYears >= 3;
        }

        /// <summary>
        /// The loan factor is 0.7 for in-force and fully paid-up policies and 0.6 for the paid-up
        /// style statuses. Any other status gets a factor of 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0M;
            PolicyStatus policyStatus = policyDetail.Status(calculationOn);
            if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.FullyPaidup)
            {
                factor = 0.7M;
            }
            else if (policyStatus == PolicyStatus.MaturedPaidup || policyStatus == PolicyStatus.Paidup || policyStatus == PolicyStatus.ExtendedClaimConcession)
            {
                factor = 0.6M;
            }
            return factor;
        }

        /// <summary>
        /// The DAB rider is added automatically while the accident rider must be chosen, and
        /// neither one is inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>()
            {
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false
                },
                new RiderApplicable()
                {
                    Rider = RiderService.FindRiderById(Constants.AccidentRiderId),
                    AutoAdd = false,
                    Inbuilt = false
                }
            };
        }
        #endregion

        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan851Validator());

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail) => Helpers.MaturityBreakup.GaPlan(this, policyDetail);

        protected override IList<RequiredFieldRecord> GetRequiredFields() => new List<RequiredFieldRecord>()
        {
            new RequiredFieldRecord() { Field = Field.Holder, Required = true },
            new RequiredFieldRecord() { Field = Field.Mode, Required = true },
            new RequiredFieldRecord() { Field = Field.Sa, Required = true },
            new RequiredFieldRecord() { Field = Field.Loyalty, Required = true },
        };

        /// <summary>
        /// Returns a single option equal to the term when the term is at least MinTerm and the
        /// policy matures by MaturityAge, and an empty list otherwise. Age 58 with term 12 reaches
        /// 70 and gives [12]. Age 60 with term 12 reaches 72 and gives an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> s = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                s.Add(term);
            }
            return s;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.MicroBachat(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0M;
        }

        /// <summary>
        /// No back-dating is suggested: the suggestion is Doc itself, and BackDateMonth always
        /// reports 0 months.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return 0;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "This is a low cost policy with high risk cover.",
                "Maturity Amount = Sum Assured + Loyalty Addition, if any.",
                "The death benefits are sum of 'Sum Assured on Death', Loyalty Addition (if any). 'Sum Assured on Death' is higher of Basic Sum Assured or 10 times of annualized premium.",
                "Auto Cover for a period of 6 months from First Unpaid premium after paying first 3 years premium whereas Auto Cover for a period of 2 years from First Unpaid Premium after paying first 5 years premium.",
                "Loan Available.",
                "Accidental Death and Disability Benefit Rider Available."
            };
        }

        public override string HighlightsImage => "familystate.png";

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Status.BimaDiamond(policyDetail, calculationOn);
        }

        /// <summary>
        /// Loyalty applies after 5 completed policy years, whether or not the claim is on death.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            if(policyDetail.YearsCompleted(calculationOn) >= 5)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loyalty can be based on yearly SA or on one-time SA. The one-time choice changes how
        /// SsvCalculation prorates the loyalty amount.
        /// </summary>
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
        {
            get
            {
                return new List<LoyaltyBasedOnRecord>()
                {
                    new LoyaltyBasedOnRecord()
                    {
                        Id = LoyaltyBasedOn.SaYly,
                        Name = "SA (Yly)"
                    },
                    new LoyaltyBasedOnRecord()
                    {
                        Id = LoyaltyBasedOn.Sa,
                        Name = "SA (One Time)"
                    },

                };
            }
        }

        /// <summary>
        /// Loyalty addition starts five years after Doc, the same span that LaApplicableAfterYears
        /// reports.
        /// </summary>
        protected override DateTime LaStartDate(PolicyDetail policyDetail) => policyDetail.Doc.AddYears(5);

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail) => 1;

        /// <summary>
        /// Duration is Helper.Age from Doc to calculationOn, plus one. Durations 1 to 3 use a flat
        /// 0.3. Later durations come from the GSV table for type 814, keyed by term and duration,
        /// with the stored value divided by 100.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int duration = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if(duration == 1)
            {
                return 0.3M;
            }
            if (duration == 2)
            {
                return 0.3M;
            }
            if (duration == 3)
            {
                return 0.3M;
            }
            return SurrenderGsvService.Factor(GsvType, policyDetail.Term, duration) / 100;
        }

        /// <summary>
        /// SsvApplicableFromYear is 1. Policies with more than one premium year therefore need one
        /// year of premium paid, and the others need one completed policy year.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allow = false;
            if (policyDetail.Ppt > 1)
            {
                if (policyDetail.PremiumPaidInYears >= SsvApplicableFromYear(policyDetail))
                {
                    allow = true;
                }
            }
            else
            {
                if (policyDetail.YearsCompleted(calculationOn) >= SsvApplicableFromYear(policyDetail))
                {
                    allow = true;
                }
            }

            return allow;
        }

        /// <summary>
        /// Rounds paid-up value times the factor divided by 100, then adds the loyalty amount. When
        /// loyalty is based on one-time SA, the amount is spread over Ppt years and counts only the
        /// smaller of years completed and premium years paid. For example, 10,000 with Ppt 10 and 4
        /// years counted gives 4,000.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long paidupValue = PaidupValue(policyDetail, calculationOn, includeFractionYear);
            decimal factor = SurrenderValueFactor(policyDetail, calculationOn);
            long la = LaAmount(policyDetail, calculationOn, false);
            if (policyDetail.LoyaltyBasedOn == LoyaltyBasedOn.Sa)
            {
                la = (long)Math.Round(((decimal)la) / policyDetail.Ppt * Math.Min(policyDetail.YearsCompleted(calculationOn), policyDetail.PremiumPaidInYears));
            }

            return (long)(Math.Round((paidupValue * factor) / 100)) + la;
        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail) => 5;

        /// <summary>
        /// For in-force, fully paid-up, extended claim concession and matured policies, the age is
        /// measured from Doc to calculationOn. On death it gains one year when calculationOn is on
        /// or after Doc plus that many years. Other statuses measure up to Fup instead. The result
        /// is capped at the term, so 15 years on a 12-year term uses 12.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            PolicyStatus policyStatus = Status(policyDetail, calculationOn);
            int age = 0;
            if (policyStatus == PolicyStatus.Inforce || policyStatus == PolicyStatus.FullyPaidup || policyStatus == PolicyStatus.ExtendedClaimConcession || policyStatus == PolicyStatus.Matured)
            {
                age = Helper.Age(false, policyDetail.Doc, calculationOn);
                if (death)
                {
                    if (calculationOn >= policyDetail.Doc.AddYears(age))
                    {
                        age = age + 1;
                    }
                }
            }
            else
            {
                age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            }

            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));
        }
    }
}
