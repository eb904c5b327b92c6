/*
 * Defines a single-premium plan with a fixed 12-year term by overriding a shared base plan class,
 * which receives premium, bonus, surrender, rider, loyalty and GSV services. Amounts that depend
 * on the premium are derived from PremiumRate per thousand of sum assured: the death cover,
 * SucAmount and, through LaAmount, the loyalty addition. Surrender values come from a half-yearly
 * factor table, and GSV factors depend on whether the policy is still in its first year. Loyalty
 * addition applies from five years after commencement, and its rate year is capped at the term.
 * Validation is delegated to LicPlan846Validator, which is created on first use.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan846 : LicPlanNew, IInvestment
    {
        /// <summary>
        /// Holds the validator after the first read of Validator so that later reads reuse the same
        /// instance.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        public LicPlan846(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }
        public override int Id => 846;
        public override string No => "846";
        public override string Name => "Jeevan Utkarsh";
        public override DateTime StartDate => new DateTime(2017, 9, 6);
        public override int MinEntryAge => 6;
        public override int MaxEntryAge => 47;
        public override int MinTerm() => 12;
        public override int MaxTerm(PolicyDetail policyDetail) => 12;
        public override int MinSa(PolicyDetail policyDetail) => 75000;
        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;
        public override int MaturityAge() => 59;
        protected override string BonusType => string.Empty;
        protected override string FabType => string.Empty;
        public override int PremiumRateType => Id;
        protected override int RiskCoverTimesOfAnnualPremium => 10;
        /// <summary>
        /// Only the single mode is offered, whatever the premium-paying term passed in.
        /// </summary>
        public override IList<Mode> Mode(int ppt) => new List<Mode> { Core.Mode.Single };
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn) => Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        #region BonusRate
        /// <summary>
        /// Returns a rebate per sum-assured band, as a negative value or zero. For example, an Sa
        /// of 200000 falls in the 150000–299999 band and gives -15, and 500000 or more gives -25. A
        /// sum assured below 75000 matches no band and keeps the starting value of 0.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var rebate = 0.0M;
            if (policyDetail.Sa >= 75000 && policyDetail.Sa < 150000)
            {
                rebate = 0.0M;
            }
            else if (policyDetail.Sa >= 150000 && policyDetail.Sa < 300000)
            {
                rebate = -15M;
            }
            else if (policyDetail.Sa >= 300000 && policyDetail.Sa < 500000)
            {
                rebate = -20M;
            }
            else if (policyDetail.Sa >= 500000)
            {
                rebate = -25M;
            }
            return rebate;
        }
        #endregion
        /// <summary>
        /// Gives the step that the sum assured must be a multiple of, which the SAMultipleOf rule
        /// checks. For example, 280000 % 5000 is 0 and passes, while 310000 % 20000 is 10000 and
        /// fails.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Sa < 300000)
            {
                return 5000;
            }
            return 20000;
        }

        #region Surrender
        protected override string SurrenderTable => "1";
        #endregion

        #region Gsv
        protected override int GsvType => 0;

        protected override int GsvBonusType => 0;
        #endregion

        #region Loan
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan is allowed once at least 3 months have been completed since commencement, and
            // the loan factor is a flat 0.9.
            return policyDetail.MonthsCompleted(calculationOn) >= 3;
        }
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0.9M;
        }
        #endregion
        /// <summary>
        /// Attaches a single rider, looked up by Constants.DabRiderId, which is added automatically
        /// and is not inbuilt.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            var riderApplicable = new List<RiderApplicable>
            {
                new RiderApplicable
                {
                    Rider = RiderService.FindRiderById(Constants.DabRiderId),
                    AutoAdd = true,
                    Inbuilt = false
                }
            };

            return riderApplicable;
        }
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan846Validator());

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return Helpers.MaturityBreakup.GaPlan(this, policyDetail);
        }
        protected override IList<RequiredFieldRecord> GetRequiredFields() => new List<RequiredFieldRecord> { new RequiredFieldRecord { Field = Field.Holder, Required = true }, new RequiredFieldRecord { Field = Field.Sa, Required = true },  new RequiredFieldRecord { Field = Field.Loyalty, Required = true } };
        /// <summary>
        /// Offers a premium-paying term of 1 only when the term is at least MinTerm and age plus
        /// term stays within MaturityAge. For example, age 47 with term 12 gives 59 and yields [1],
        /// while age 48 gives 60 and yields an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppt = new List<int>();
            if (MinTerm() <= term && (age + term <= MaturityAge()))
            {
                ppt.Add(1);
            }
            return ppt;
        }
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.Commission.SinglePremium(policyDetail, calculationOn);
        }
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateOthers(policyDetail);
        }
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "A short term, non-linked, with-profit, single premium, life insurance scheme.",
                "On Maturity, Sum Assured + Loyalty Addition, if any.",
                "On Death during first 5 policy years, 10 times of Premium to Nominee.",
                "On Death after completion of five policy years, 10 time of Premium + Loyalty addition, if any to Nominee.",
                "Minimum Sum Assured - Rs. 75,000",
                "Maximum Sum Assured - No Limit.",
                "Terms available -  12 years",
                "Policy loan available after 3 months.",
                "Surrender from 1st year itself."
            };
        }
        public override string HighlightsImage => "familystate.png";

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// GSV is allowed from Doc up to, but not including, the maturity date.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allow = false;
            if (calculationOn < policyDetail.MaturityDate && calculationOn >= policyDetail.Doc && policyDetail.YearsCompleted(calculationOn) >= 0)
            {
                allow = true;
            }
            return allow;
        }
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Adding 1 turns the age counted from Doc into a policy year, so only a result of 0
            // (the first policy year) gets 0.7 and every later year gets 0.9.
            if (Helpers.Helper.Age(false, policyDetail.Doc, calculationOn) + 1 == 1)
            {
                return 0.7M;
            }
            return 0.9M;
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }

        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed =>
            new List<LoyaltyBasedOnRecord>
            {
                new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.SaYly, Name = "SA (Yly)" },
                new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.Sa, Name = "SA (One Time)" }
            };
        /// <summary>
        /// Computes the rate per thousand times Sa, times 9, rounded to a whole amount. For
        /// example, a rate of 500 on an Sa of 100000 gives 500 × 100 × 9 = 450000.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return Math.Round(PremiumRate(policyDetail, policyDetail.Doc) * policyDetail.Sa / 1000 * 9, 0);
        }

        #region LA
        /// <summary>
        /// Loyalty addition counts only from LaStartDate, which is five years after Doc; the death
        /// flag does not change this.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            return LaStartDate(policyDetail) <= calculationOn;
        }

        protected override DateTime LaStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(5);
        }
        #endregion

        #region EarlyDeath
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }
        #endregion

        #region Risk Cover
        protected override decimal DeathMultiplier(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 1.25M;
        }
        /// <summary>
        /// Sets when risk cover starts based on age last birthday. At 6 or below it starts 2 years
        /// after Doc less one day. At 7 it starts 8 − 7 = 1 year after Doc less one day. From 8
        /// upward it starts on Doc.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var age = policyDetail.AgeLastBirthday;
            if (age <= 6)
            {
                return policyDetail.Doc.AddYears(2).AddDays(-1);
            }
            if (age < 8)
            {
                return policyDetail.Doc.AddYears(8 - age).AddDays(-1);
            }
            return policyDetail.Doc;
        }
        #endregion

        /// <summary>
        /// Before the risk start date, the cover is the premium without rider at Doc, with the
        /// decimal cut down to a long by the cast.
        /// </summary>
        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return (long)PremiumWithoutRider(policyDetail, policyDetail.Doc, decimal.Zero, true);
        }
        protected override long RiskCoverCalculation(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The cover is ten times the premium derived from the rate per thousand. For example,
            // a rate of 500 on an Sa of 100000 gives 500 × 100 × 10 = 500000.
            var tod = Math.Round(PremiumRate(policyDetail, policyDetail.Doc) * policyDetail.Sa / 1000 * RiskCoverTimesOfAnnualPremium, 0);

            var basicPremiumWithoutRider = PremiumWithoutRider(policyDetail, policyDetail.Doc, decimal.Zero, true);
            // The death amount is the largest of three values: the ten-times figure, 1.25 times
            // the premium without rider, and the sum assured. The loyalty addition is then added
            // on top.
            long deathAmountAbsolute = (long)Math.Max(tod, Math.Max(basicPremiumWithoutRider * DeathMultiplier(policyDetail, calculationOn), policyDetail.Sa));

            var la = LaAmount(policyDetail, calculationOn, true);
            return deathAmountAbsolute + la;
        }

        #region Cash Flows

        #region PD
        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }
        #endregion

        #region SurrenderValue
        /// <summary>
        /// Looks up a percentage of the sum assured by exact half-year duration since Doc, from 0.5
        /// to 11.0.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var ageHalfYear = Helpers.Helper.AgeHalfYear(policyDetail.Doc, calculationOn);

            if (ageHalfYear == 0.5M) return 24.35M;
            if (ageHalfYear == 1.0M) return 48.7M;
            if (ageHalfYear == 1.5M) return 50.18M;
            if (ageHalfYear == 2.0M) return 51.65M;
            if (ageHalfYear == 2.5M) return 53.23M;
            if (ageHalfYear == 3.0M) return 54.8M;
            if (ageHalfYear == 3.5M) return 56.49M;
            if (ageHalfYear == 4.0M) return 58.18M;
            if (ageHalfYear == 4.5M) return 60.00M;
            if (ageHalfYear == 5.0M) return 61.81M;
            if (ageHalfYear == 5.5M) return 63.05M;
            if (ageHalfYear == 6.0M) return 64.29M;
            if (ageHalfYear == 6.5M) return 66.17M;
            if (ageHalfYear == 7.0M) return 68.05M;
            if (ageHalfYear == 7.5M) return 70.08M;
            if (ageHalfYear == 8.0M) return 72.11M;
            if (ageHalfYear == 8.5M) return 74.3M;
            if (ageHalfYear == 9.0M) return 76.48M;
            if (ageHalfYear == 9.5M) return 78.78M;
            if (ageHalfYear == 10.0M) return 81.08M;
            if (ageHalfYear == 10.5M) return 86.41M;
            if (ageHalfYear == 11.0M) return 91.74M;
            // Any duration that is not an exact half-year step between 0.5 and 11.0, including 0,
            // returns 0.
            return 0.0M;
        }
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            var factor = SurrenderValueFactor(policyDetail, calculationOn);
            var la = LaAmount(policyDetail, calculationOn, false);
            // For example, an Sa of 100000 at a duration of 1.0 gives 100000 × 48.7 / 100 = 48700,
            // and the loyalty addition is then added.
            var value = Math.Round(policyDetail.Sa * factor / 100) + la;
            return (long)value;
        }

        #endregion

        #endregion
        public override bool IsMaturityInstallmentsAvailable { get { return true; } }

        public override DateTime EndDate
        {
            get
            {
                return new DateTime(2018, 6, 2);
            }
        }

        #region Loyalty Addition
        /// <summary>
        /// Picks the policy year used to read the loyalty-addition rate, then passes it to the
        /// common rate helper.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var status = Status(policyDetail, calculationOn);
            int year;
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.Matured:
                    // For in-force, paid-up, concession and matured policies, the year is counted
                    // from Doc up to the calculation date.
                    var completedAge = Helpers.Helper.Age(false, policyDetail.Doc, calculationOn);
                    if (death)
                    {
                        // For death claims, the year moves up by one when the calculation date is
                        // on or after the anniversary that many years after Doc.
                        if (calculationOn >= policyDetail.Doc.AddYears(completedAge))
                        {
                            completedAge += 1;
                        }
                    }

                    year = completedAge;
                    break;
                default:
                    // For any other status, the year stops at the first unpaid premium date (Fup).
                    year = Helpers.Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
                    break;
            }

            // Capping the year at the term keeps the rate lookup within the policy's duration; for
            // example, a year of 13 on a 12-year term uses 12.
            return Helpers.LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(year, policyDetail.Term));
        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }
        #endregion
    }
}
