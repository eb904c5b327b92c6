/*
 * Prices a single-premium, 12-year plan with a fixed maturity sum assured (MSA) and a loyalty
 * addition that starts after five policy years, by overriding the hooks of LicPlanNew. The
 * policy's Sa is ten times the single premium; Msa converts it to a maturity amount through the
 * basic premium rate, and Msa2Sa and Maturity2Sa convert back. Death cover, loan, guaranteed and
 * special surrender values and loyalty amounts all start from Msa or Sa and scale the loyalty by
 * the same ratio as the main benefit. LicPlan831Validator checks a PolicyDetail against these
 * limits and is created lazily through the Validator property.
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
    /// <summary>
    /// Carries the fixed limits for this plan: entry age, term, maturity age, single mode and PPT
    /// of 1, and rounds MSA to 75000 or a multiple of 10000.
    /// </summary>
    public class LicPlan831 : LicPlanNew, IInvestment
    {
        /// <summary>
        /// Cached on first read of Validator, so every call gets the same validator instance.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;

        public LicPlan831(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id => 831;
        public override string No => "831";
        public override string Name => "Jeevan Sangam";
        public override DateTime StartDate => new DateTime(2015, 2, 4);
        
        /// <summary>
        /// Entry age 6 plus the fixed term of 12 gives maturity at 18 at the earliest; age 50 plus
        /// 12 reaches the maturity age of 62 returned below.
        /// </summary>
        public override int MinEntryAge => 6;
        public override int MaxEntryAge => 50;
        public override int MinTerm()
        {
            return 12;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 12;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 0;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }
        
        public override int MaturityAge()
        {
            return 62;
        }
        
        protected override string BonusType => string.Empty;

        protected override string FabType => string.Empty;

        public override int PremiumRateType => Id;

        /// <summary>
        /// Death cover before maturity is this many times the premium, matching Premium2Sa, which
        /// sets Sa to premium × 10.
        /// </summary>
        protected override int RiskCoverTimesOfAnnualPremium => 10;

        /// <summary>
        /// Only single premium is offered, whatever the ppt passed in.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { global::TalsaRo.Core.Mode.Single };
        }
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// Turns a rebate quoted per thousand MSA into one per thousand Sa, so it can be applied to
        /// the Sa-based premium.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal msa = Msa(policyDetail);
            if (msa == 0) return decimal.Zero;
            decimal msaRebate = Rebate(msa);

            // Sa per thousand of MSA; for example Sa 300000 and msa 240000 give 1250, and a rebate
            // of -15 becomes -15 / 1250 × 1000 = -12 per thousand Sa.
            decimal premiumPerKForMsa = policyDetail.Sa / msa * 1000;
            decimal msaRebatePerKForMsa = msaRebate / premiumPerKForMsa * 1000;
            return msaRebatePerKForMsa;
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10;
        }
        
        protected override string SurrenderTable => "1";

        protected override int GsvType => 0;

        protected override int GsvBonusType => 0;
        
        /// <summary>
        /// A loan needs at least three completed months from the start of the policy.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.MonthsCompleted(calculationOn) >= 3;
        }

        /// <summary>
        /// Picks the loan factor from the current policy year and the entry age band (45 and under,
        /// or above); a year outside 0–12 leaves the factor at 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            // Adding one makes this the running policy year, so with two full years completed the
            // policy is in year 3 and, at age 40, gets 0.55.
            int yearsCompleted = policyDetail.YearsCompleted(calculationOn) + 1;
            if (policyDetail.Age <= 45)
            {
                if (yearsCompleted >= 00 && yearsCompleted <= 03)
                    factor = 0.55m;
                else if (yearsCompleted >= 04 && yearsCompleted <= 06)
                    factor = 0.70m;
                else if (yearsCompleted >= 07 && yearsCompleted <= 09)
                    factor = 0.8m;
                else if (yearsCompleted >= 10 && yearsCompleted <= 12)
                    factor = 0.9m;
            }
            else
            {
                if (yearsCompleted >= 00 && yearsCompleted <= 03)
                    factor = 0.4m;
                else if (yearsCompleted >= 04 && yearsCompleted <= 06)
                    factor = 0.45m;
                else if (yearsCompleted >= 07 && yearsCompleted <= 09)
                    factor = 0.65m;
                else if (yearsCompleted >= 10 && yearsCompleted <= 12)
                    factor = 0.9m;
            }

            return factor;
        }

        /// <summary>
        /// No riders can be attached to this plan.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>
            {
            };
        }
        
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan831Validator());
        
        /// <summary>
        /// At maturity the policy pays the MSA plus the loyalty addition worked out at the maturity
        /// date, not as a death claim.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return new List<MaturityBreakupRecord>
            {
                new MaturityBreakupRecord()
                {
                    Type = MaturityType.MaturitySA,
                    Amount = Msa(policyDetail)
                },
                new MaturityBreakupRecord()
                {
                    Type = MaturityType.Loyalty,
                    Amount = LaAmount(policyDetail, policyDetail.MaturityDate, false)
                }
            };
        }
        
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord{ Field = TalsaRo.Core.Field.Holder, Required = true},
                new RequiredFieldRecord{ Field = TalsaRo.Core.Field.Mode, Required = true},
                new RequiredFieldRecord{ Field = TalsaRo.Core.Field.Msa, Required = true},
                new RequiredFieldRecord{ Field = TalsaRo.Core.Field.Loyalty, Required = true}
            };
        }

        /// <summary>
        /// Rebate per thousand MSA by size band, measured in multiples of Constants.Lakh; amounts
        /// below the first band get none.
        /// </summary>
        private decimal Rebate(decimal msa)
        {
            if (msa >= 2 * Constants.Lakh && msa < 4 * Constants.Lakh)
                return -15;
            else if (msa >= 4 * Constants.Lakh)
                return -20;
            else
                return 0;
        }

        /// <summary>
        /// Yields the one PPT of 1 only when the term is at least the minimum and maturity age
        /// stays within 62; otherwise the list is empty.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppts = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppts.Add(1);
            }
            return ppts;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.SinglePremium(policyDetail, calculationOn);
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
            return new List<string> {
                "A short term, non-linked, with-profit, single premium, life insurance scheme.",
                "On Maturity, Maturity Sum Assured + Loyalty Addition, if any.",
                "On Death during first 5 policy years, 10 times of Premium to Nominee.",
                "On Death after completion of five policy years, 10 time of Premium + Loyalty addition, if any to Nominee.",
                "Minimum Maturity Sum Assured - Rs. 75,000",
                "Maximum Maturity Sum Assured - No Limit.",                
                "Terms available -  12 years",
                "Policy loan available.",
                "Surrender from 1st year itself."
            };
        }

        public override string HighlightsImage => "moneybackstate.png";
        
        /// <summary>
        /// Sa is ten times the single premium, so a premium of 10000 gives Sa 100000 and the
        /// premium comes back unchanged.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long)(premium * 10);
        }

        /// <summary>
        /// Searches for the smallest Sa whose survival amount at maturity reaches the requested
        /// maturity, moving only through MSA values the validator accepts.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            long sa = maturity;

            // Works on a copy with the follow-up date set as far as possible, so the caller's
            // policy is not changed while Sa is tried out.
            PolicyDetail pd = policyDetail.Copy(false);
            pd.Fup = pd.MaxFupPossible;

            pd.Sa = sa;
            var msa = Msa(pd);
            // The requested maturity is first used as Sa; if the MSA this gives is under the 75000
            // minimum, the search starts from the minimum instead.
            if (msa < 75000) // below msa limit
            {
                msa = 75000;
                sa = Msa2Sa(pd, msa);
                pd.Sa = sa;
            }
            newMaturity = SurvivalAmount(pd, pd.MaturityDate);
            // Raises MSA step by step until the survival amount at maturity is at least the
            // request; newMaturity returns the amount actually reached.
            while (newMaturity < maturity)
            {
                // From 75000 the next allowed value is 80000; after that MSA moves in steps of
                // 10000, as the SAMultipleOf rule requires.
                if (msa == 75000)
                {
                    msa += 5000;
                }
                else
                {
                    msa += 10000;
                }
                sa = Msa2Sa(pd, msa);
                pd.Sa = sa;
                newMaturity = SurvivalAmount(pd, pd.MaturityDate);
            }
            return sa;
        }

        /// <summary>
        /// Guaranteed surrender value is offered from the commencement date up to, but not
        /// including, the maturity date.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allowGsv = false;
            if (calculationOn < policyDetail.MaturityDate && calculationOn >= policyDetail.Doc && policyDetail.YearsCompleted(calculationOn) >= 0)
                allowGsv = true;
            return allowGsv;
        }

        /// <summary>
        /// Gives 70% of the premium while Helper.Age from Doc to calculationOn is still 0, and 90%
        /// after that.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {

            int age = Helper.Age(false, policyDetail.Doc, calculationOn);
            if (age + 1 == 1)
            {
                return 0.7m;
            }
            else
            {
                return 0.9m;
            }
        }
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }
        /// <summary>
        /// Special surrender factors at 0.5, 1 and 1.5 years since Doc are fixed here; all other
        /// durations use the base table.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {

            decimal age = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            decimal factor = 0;
            if (age == 0.5m)
            {
                factor = 20.31m;
            }
            else if (age == 1m)
            {
                factor = 40.64m;
            }
            else if (age == 1.5m)
            {
                factor = 42.23m;
            }
            else
            {
                factor = base.SurrenderValueFactor(policyDetail, calculationOn);
            }

            return factor;
        }
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed => new List<LoyaltyBasedOnRecord>
        {
            new LoyaltyBasedOnRecord
            {
                Id = LoyaltyBasedOn.MsaYly,
                Name = "MSA (Yly)"
            },
            new LoyaltyBasedOnRecord
            {
                Id = LoyaltyBasedOn.Msa,
                Name = "MSA (One Time)"
            },
        };
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return Msa(policyDetail);
        }
        /// <summary>
        /// Sa less the premium without rider at the commencement date.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return policyDetail.Sa - policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, default, true);
        }

        /// <summary>
        /// Before Doc there is no cover, and from maturity on the base rule for cover after
        /// maturity applies.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;
            if (calculationOn < policyDetail.Doc) return 0;
            if (calculationOn >= policyDetail.MaturityDate) return RiskCoverAfterMaturity(policyDetail, calculationOn);
            long loyalltyAmount = LaAmount(policyDetail, calculationOn, true);
            // Cover is Sa times the death multiplier plus the loyalty counted as a death claim,
            // rounded to whole units.
            riskCover = (long)Math.Round(riskCover + policyDetail.Sa * DeathMultiplier(policyDetail, calculationOn) + loyalltyAmount, 0);
            return riskCover;
        }
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            return LaStartDate(policyDetail) <= calculationOn;
        }

        /// <summary>
        /// Derives MSA from Sa: the basic premium rate per thousand gives the MSA per unit of
        /// premium, and Sa / 10 is the premium.
        /// </summary>
        public override long Msa(PolicyDetail policyDetail)
        {
            decimal premiumK = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.Term, policyDetail.Ppt, 1, policyDetail.Sa);
            decimal msa = 0;
            if (premiumK > 0)
            {
                // For example, Sa 100000 gives a premium of 10000; a rate of 130 gives 1000 / 130
                // ≈ 7.6923 per unit, so the MSA is 76923.
                long sa = policyDetail.Sa / 10;
                msa = 1000 / premiumK;
                msa = Math.Round(msa * sa);
                // Values above 76000 are rounded to the nearest 10000, with halves rounded up, so
                // 76923 becomes 80000; values within 1000 of 75000, or below it, are kept as
                // computed.
                if (Math.Abs(msa - 75000m) > 1000 && msa > 75000) // near 75000
                {
                    msa = Math.Round(msa / 10000, 0, MidpointRounding.AwayFromZero) * 10000;
                }
            }
            return (long)msa;
        }

        /// <summary>
        /// A rate of 100 applies only while Helper.Age from Doc plus one is within the PPT, so with
        /// a PPT of 1 only the first year carries premium; a null policy gives 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rate = 0;
            if (policyDetail != null)
            {
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                {
                    return decimal.Zero;
                }
                rate = 100;
            }
            return rate;
        }

        
        /// <summary>
        /// Inverts Msa: the rate per thousand for zero Sa times the MSA gives the premium, cut to
        /// whole units and multiplied by 10; at a rate of 125, an MSA of 80000 gives premium 10000
        /// and Sa 100000.
        /// </summary>
        public override long Msa2Sa(PolicyDetail policyDetail, long msa)
        {
            return (long)(this.BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.Term, policyDetail.Ppt, 1, 0) / 1000 * msa) * 10;
        }


        public override long MinMsa(PolicyDetail policyDetail)
        {
            return 75000;
        }

        public override long MaxMsa(PolicyDetail policyDetail)
        {
            return long.MaxValue;
        }

        /// <summary>
        /// Loyalty counts only from five years after Doc, which LoyaltyAllowed checks.
        /// </summary>
        protected override DateTime LaStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(5);
        }

        /// <summary>
        /// Guaranteed surrender value is the premiums paid times GsvFactor, plus the loyalty scaled
        /// by the same share of MSA that this value forms.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            decimal asp = PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
            decimal premiumPerYear = Helper.AnnualPremium(asp, policyDetail.Mode);
            // For example, a premium of 10000 paid once at factor 0.9 gives 9000.
            decimal gsv = asp * policyDetail.NoOfPremiumPaid * GsvFactor(policyDetail, calculationOn);
            decimal lyLoyalty = LaAmount(policyDetail, calculationOn, false);
            var msa = Msa(policyDetail);
            // Loyalty of 4000 on an MSA of 80000 becomes 4000 / 80000 × 9000 = 450, so the result
            // is 9450.
            lyLoyalty = lyLoyalty / msa * gsv;
            gsv += lyLoyalty;
            return (long)gsv;

        }
        
        /// <summary>
        /// Special surrender value applies only from Doc up to maturity; outside that range it is
        /// 0.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long ssv = 0;
            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                long msa = Msa(policyDetail);
                decimal casrate = SurrenderValueFactor(policyDetail, calculationOn);

                decimal lyLoyalty = LaAmount(policyDetail, calculationOn, false);

                // The MSA less any survival benefit already paid, times the factor per hundred;
                // 80000 at 40.64 gives 32512.
                decimal mainSsv = ((msa - SurvivalBenefitPaid(policyDetail, calculationOn)) * casrate) / 100;
                // Loyalty is scaled by the same ratio, so 4000 becomes 1625.6, and the cast to
                // long truncates 34137.6 to 34137.
                lyLoyalty = lyLoyalty / msa * mainSsv;

                ssv = (long)(mainSsv + lyLoyalty);
            }
            else
            {
                ssv = 0;
            }
            return ssv;
        }

        public override DateTime EndDate => new DateTime(2015, 6, 1);

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }	
        
        /// <summary>
        /// Finds the loyalty rate from the years since Doc, capped at the term; for statuses other
        /// than in force, fully paid-up, extended claim concession or matured, the count stops at
        /// the follow-up date.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            PolicyStatus status = Status(policyDetail, calculationOn);
            int age;
            if (status == PolicyStatus.Inforce ||
                status == PolicyStatus.FullyPaidup ||
                status == PolicyStatus.ExtendedClaimConcession ||
                status == PolicyStatus.Matured)
            {
                // For a death claim, the running year counts once calculationOn has reached Doc
                // plus that many years.
                age = Helper.Age(false, policyDetail.Doc, calculationOn);
                if (death)
                    if (calculationOn >= policyDetail.Doc.AddYears(age))
                        age += 1;
            }
            else
                age = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(age, policyDetail.Term));
        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }
        /// <summary>
        /// Loyalty is the rate per thousand of MSA, paid only from LaStartDate on; with rate 50 and
        /// MSA 80000 it is 4000.
        /// </summary>
        public override long LaAmount(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            long laAmount = 0;
            var loyaltyAllowed = LoyaltyAllowed(policyDetail, calculationOn, death);
            if (loyaltyAllowed)
            {
                decimal laRate = LaRate(policyDetail, calculationOn, death);
                if (laRate > 0)
                {
                    laAmount = (long)Math.Round(laRate * Msa(policyDetail) / 1000);
                }
            }
            return laAmount;
        }
    }  
    
    /// <summary>
    /// Holds the entry rules for this plan; each rule is named and linked to the field it reports
    /// against.
    /// </summary>
    public class LicPlan831Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan831Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                "Empty Doc", "Doc"));
            
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("DocMoreThanPlanEndDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc <= x.Plan.EndDate),
                "Doc must be less than Plan End Date", "Plan"));

            // The minimum age is checked by last birthday here, while the range rule below uses
            // Age against the plan's entry limits.
            AddValidation("AgeLessThan6LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 6),
                "Minimum Age must be >= 6 years last birthday", "HolederDob"));
            
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 6 years completed and 50 near birthday", "HolederDob"));

            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 62),
                "Max Maturity Age must be 62 years (near birthday)", "Term"));
            
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0),
                "Term must be 12", "Term"));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
                "PPT must be 1", "Ppt"));

            // The mode passes if the plan lists it for the chosen PPT or if it is Mode.All.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("MSAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Msa(x) >= 75000),
                "MSA should be >= 75,000", "Sa"));
                        
            // Accepts an MSA of exactly 75000 or any multiple of 10000, which are the values Msa
            // rounding and the Maturity2Sa steps produce.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => (x.Plan.Msa(x) == 75000) || (x.Plan.Msa(x) % 10000 == 0)),
                $"MSA must be multiple of {10000}", "Sa"));
        }
    }
}
