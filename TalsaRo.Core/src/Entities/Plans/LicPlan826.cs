/*
 * Defines plan 826 as a single-premium money-back plan on top of LicPlanNew, with its limits,
 * rates and benefit formulas, and a validator for policy details. The key figure is the maturity
 * sum assured from Msa, derived from the stored Sa, which this plan keeps at ten times the single
 * premium; Premium2Sa, Msa2Sa and Maturity2Sa convert the other way. Survival payouts at the 10th
 * and 11th anniversaries and at maturity, surrender values, GSV and risk cover are built from Msa
 * plus the loyalty addition from LaAmount, which in turn relies on LoyaltyAllowed and LaRate.
 * ReturnSchedule and Maturity2Sa set Fup to MaxFupPossible so amounts are computed as if fully
 * paid: the first on the caller's object, restored in a finally block, the second on a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Plan 826 overrides; the base class drives the calculations and calls back into these
    /// members, so each override changes shared results such as premiums, surrender values and
    /// benefit schedules.
    /// </summary>
    public class LicPlan826 : LicPlanNew, IMoneyback
    {
        #region Constructors
        public LicPlan826(IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        { }
        #endregion

        #region Plan Details
        public override int Id { get { return 826; } }
        public override string No { get { return "826"; } }
        public override string Name { get { return "Jeevan Shagun"; } }
        public override DateTime StartDate { get { return new DateTime(2014, 9, 1); } }
        public override int MinEntryAge { get { return 8; } }
        public override int MaxEntryAge { get { return 45; } }
        #endregion

        #region Validations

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

        /// <summary>
        /// Sa bounds are left open here; the real floor is set on the maturity sum assured through
        /// MinMsa and the validator's MSAWithinRange rule.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            return 57;
        }

        protected override string BonusType
        {
            get { return string.Empty; }
        }

        protected override string FabType
        {
            get { return string.Empty; }
        }
        #endregion

        #region Basic Premium

        /// <summary>
        /// Passes the plan Id, 826, as the premium rate type.
        /// </summary>
        public override int PremiumRateType
        {
            get { return Id; }
        }
        #endregion

        #region Premium Paying Term & Mode

        /// <summary>
        /// Single is the only mode, whatever ppt is passed; the validator also accepts Mode.All.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>
                        {
                            TalsaRo.Core.Mode.Single
                        };
        }
        #endregion

        #region Modal Premium Calculation

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// Turns a rebate given per 1000 of MSA into one per 1000 of Sa, which works out to rebate
        /// × Msa / Sa. Example: Sa 500000, Msa 200000 gives Rebate -15 and sa = 2500, so the result
        /// is -15 / 2500 × 1000 = -6. A zero Msa returns early, which also covers a zero Sa,
        /// because Msa then yields 0.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal minMsa = Msa(policyDetail);
            if (minMsa == 0) return decimal.Zero;
            decimal rebate = Rebate(minMsa);
            decimal sa = policyDetail.Sa / minMsa * 1000;
            return rebate / sa * 1000;
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10;
        }
        #endregion

        #region Surrender Value & Guaranteed Surrender Value

        protected override string SurrenderTable
        {
            get { return "1"; }
        }

        protected override int GsvType
        {
            get { return 0; }
        }

        protected override int GsvBonusType
        {
            get { return 0; }
        }

        protected override int RiskCoverTimesOfAnnualPremium
        {
            get { return 10; }
        }
        #endregion

        #region Loan
        /// <summary>
        /// Loans need at least one completed policy year, so LoanFactor's first band, policy year
        /// 2, is the earliest that applies.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 1;
        }

        /// <summary>
        /// Picks a factor from the running policy year, which is completed years plus one. Years
        /// 2–3 give 0.5, 4–6 give 0.6, 7–9 give 0.7 and 10–12 give 0.9; year 1 or any year past 12
        /// stays 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal loanFactor = 0;

            int yearsCompleted = policyDetail.YearsCompleted(calculationOn) + 1;

            if (yearsCompleted >= 2 && yearsCompleted <= 3) loanFactor = (decimal).5;
            else if (yearsCompleted >= 4 && yearsCompleted <= 6) loanFactor = (decimal).6;
            else if (yearsCompleted >= 7 && yearsCompleted <= 9) loanFactor = (decimal).7;
            else if (yearsCompleted >= 10 && yearsCompleted <= 12) loanFactor = (decimal).9;

            return loanFactor;
        }
        #endregion

        #region Riders

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        #endregion

        #region Additional Validations
        private EntityValidatorBase<PolicyDetail> _validator;
        /// <summary>
        /// Built on first access and cached on this plan instance, so every later call reuses the
        /// same validator.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan826Validator());

        #endregion

        #region Other Benefits - G.A. Premiums, Paid up, Maturity Breakup
        /// <summary>
        /// Maturity is split into 65% of Msa and the loyalty addition at the maturity date. The
        /// long cast drops any fraction of the 65% part, while SurvivalAmount rounds the same
        /// figure.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return new List<MaturityBreakupRecord>
            {
                new MaturityBreakupRecord
                {
                    Type = MaturityType.MaturitySA,
                    Amount = (long)(Msa(policyDetail) * 0.65M)
                },
                new MaturityBreakupRecord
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
                    new RequiredFieldRecord{Field = Field.Holder, Required = true},
                    new RequiredFieldRecord{Field = Field.Mode, Required = true},
                    new RequiredFieldRecord{Field = Field.Msa, Required = true},
                    new RequiredFieldRecord{Field = Field.Loyalty, Required = true}
                };
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Returns the rebate per 1000 MSA: -15 for Msa from 150000 to below 400000, -20 from
        /// 400000 up, and zero below 150000.
        /// </summary>
        private decimal Rebate(decimal msa)
        {
            if (msa >= 150000 && msa < 400000)
            {
                return -15;
            }
            else if (msa >= 400000)
            {
                return -20;
            }
            return decimal.Zero;
        }
        #endregion
        /// <summary>
        /// Offers a single-premium term (ppt 1) only when term is at least MinTerm (12) and entry
        /// age plus term stays within MaturityAge (57). Example: age 45 with term 12 reaches
        /// exactly 57 and is offered; age 46 gets an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppt = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppt.Add(1);
            }
            return ppt;
        }

        /// <summary>
        /// Uses the single-premium commission rate; BonusCommissionRate below is always zero.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.SinglePremium(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0M;
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateOthers(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }


        #region Highlights
        private IList<string> _highlights;
        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "A short term, non-linked, with-profit, single premium, money back type of life insurance scheme.",
                "On Maturity, 65% Maturity Sum Assured + Loyalty Addition, if any.",
                "On Death during first 5 policy years, 10 times of Premium to Nominee.",
                "On Death after completion of five policy years, 10 time of Premium + Loyalty addition, if any to Nominee.",
                "Minimum Maturity Sum Assured - Rs. 60,000",
                "Maximum Maturity Sum Assured - No Limit.",
                "Terms available -  12 years",
                "Policy loan available.",
                "Surrender from 1st year itself."
            };
        }

        public override string HighlightsImage
        {
            get { return "moneybackstate.png"; }
        }

        #endregion
        #region Rule

        /// <summary>
        /// Sa is taken as ten times the premium, and the premium is returned unchanged. Example:
        /// premium 25000 gives Sa 250000.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long)(premium * 10);
        }

        /// <summary>
        /// Searches for the Sa whose maturity payout meets the requested amount. It works on a copy
        /// set to maximum Fup and first treats the requested maturity as Sa. If the resulting Msa
        /// is below the 60000 floor, it starts at 60000 instead. It then raises Msa in steps of
        /// 5000, which keeps the 5000 multiple the validator needs, until SurvivalAmount at
        /// maturity reaches the target. newMaturity reports the payout actually reached.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            long sa = maturity;
            var pd = policyDetail.Copy(false);
            pd.Fup = pd.MaxFupPossible;
            pd.Sa = sa;
            long minMsa = Msa(pd);
            if (minMsa < 60000)
            {
                minMsa = 60000;
                sa = Msa2Sa(pd, minMsa);
                pd.Sa = sa;
            }
            newMaturity = SurvivalAmount(pd, pd.MaturityDate);
            while (newMaturity < maturity)
            {
                minMsa += 5000;
                sa = Msa2Sa(pd, minMsa);
                pd.Sa = sa;
                newMaturity = SurvivalAmount(pd, pd.MaturityDate);
            }
            return sa;
        }

        /// <summary>
        /// GSV is allowed only from the commencement date up to, but not including, the maturity
        /// date.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allowGsv = false;
            if (calculationOn < policyDetail.MaturityDate && calculationOn >= policyDetail.Doc && policyDetail.YearsCompleted(calculationOn) >= 0)
                allowGsv = true;

            return allowGsv;
        }

        /// <summary>
        /// Policy year one, when Helper.Age from Doc is 0, uses 0.7 of premiums paid; every later
        /// year uses 0.9.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 == 1) return (decimal).7;
            return (decimal).9;
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }

        /// <summary>
        /// Duration is counted in half years from Doc. Durations of 0.5, 1 and 1.5 use fixed
        /// percentages here, and all other durations fall back to the base plan's factor.
        /// SsvCalculation divides the factor by 100.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal duration = Helper.AgeHalfYear(policyDetail.Doc, calculationOn);
            decimal factor = 0;
            if (duration == (decimal).5)
            {
                factor = 20.31M;
            }
            else if (duration == 1)
            {
                factor = 40.64M;
            }
            else if (duration == (decimal)1.5)
            {
                factor = 42.23M;
            }
            else
            {
                factor = base.SurrenderValueFactor(policyDetail, calculationOn);
            }
            return factor;
        }

        /// <summary>
        /// Loyalty can be based on MSA yearly or on MSA one time.
        /// </summary>
        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
        {
            get
            {
                return new List<LoyaltyBasedOnRecord>
                {
                    new LoyaltyBasedOnRecord{Id = LoyaltyBasedOn.MsaYly, Name = "MSA (Yly)"},
                    new LoyaltyBasedOnRecord{Id = LoyaltyBasedOn.Msa, Name = "MSA (One Time)"}
                };
            }
        }

        /// <summary>
        /// Paid-up value is the full Msa whatever the date, which fits a single premium that is
        /// fully paid at the start.
        /// </summary>
        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return Msa(policyDetail);
        }

        /// <summary>
        /// GSV = premium × premiums paid × GsvFactor, minus survival benefits already paid, plus
        /// the loyalty addition scaled by gsv / Msa. Example: premium 30000, one premium, factor
        /// 0.9 gives 27000; after year 10, 9000 paid on Msa 60000 leaves 18000; loyalty 3000 adds
        /// 3000 / 60000 × 18000 = 900, so the result is 18900.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            decimal premium = PremiumWithoutRider(policyDetail, policyDetail.Doc, decimal.Zero, true);
            decimal annualPremium = Helper.AnnualPremium(premium, policyDetail.Mode);
            var gsv = premium * policyDetail.NoOfPremiumPaid * GsvFactor(policyDetail, calculationOn);
            gsv -= SurvivalBenefitPaid(policyDetail, calculationOn);
            decimal addition = LaAmount(policyDetail, calculationOn, false);
            var msa = Msa(policyDetail);
            addition = addition / msa * gsv;
            gsv = gsv + addition;
            return (long)gsv;
        }

        /// <summary>
        /// Adds up the survival payouts already due by calculationOn: 15% of Msa from the 10th
        /// anniversary and another 20% from the 11th. Example: Msa 60000 gives 9000, then 21000.
        /// </summary>
        public override long SurvivalBenefitPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long survivalBenefitPaid = 0;
            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 10))
            {
                survivalBenefitPaid += (long)(Msa(policyDetail) * 0.15);
            }

            if (calculationOn >= Helper.AddYears(policyDetail.Doc, 11))
            {
                survivalBenefitPaid += (long)(Msa(policyDetail) * 0.2);
            }

            return survivalBenefitPaid;
        }

        /// <summary>
        /// Special surrender value = (Msa − survival benefits paid) × factor / 100 + loyalty
        /// addition, and only between Doc and maturity. Example: Msa 60000, factor 40.64, nothing
        /// paid and no loyalty gives 24384.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long ssv = 0;
            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                long msa = Msa(policyDetail);
                decimal factor = SurrenderValueFactor(policyDetail, calculationOn);
                decimal addition = LaAmount(policyDetail, calculationOn, false);
                ssv = (long)(((msa - SurvivalBenefitPaid(policyDetail, calculationOn)) * factor) / 100 + addition);
            }
            else
            {
                ssv = 0;
            }
            return ssv;
        }

        /// <summary>
        /// Lists the three payouts: the 10th anniversary, the 11th anniversary and maturity. Fup is
        /// raised to its maximum so each amount assumes a fully paid policy, and the finally block
        /// restores the caller's Fup even if a calculation throws.
        /// </summary>
        public override IList<PaymentRecord> ReturnSchedule(PolicyDetail policyDetail)
        {
            var records = new List<PaymentRecord>();
            var fundUp = policyDetail.Fup;
            try
            {
                policyDetail.Fup = policyDetail.MaxFupPossible;
                DateTime dueDate = Helper.AddYears(policyDetail.Doc, 10);
                records.Add(new PaymentRecord
                {
                    Date = dueDate,
                    Amount = SurvivalAmount(policyDetail, dueDate)
                });

                dueDate = Helper.AddYears(policyDetail.Doc, 11);
                records.Add(new PaymentRecord
                {
                    Date = dueDate,
                    Amount = SurvivalAmount(policyDetail, dueDate)
                });

                records.Add(new PaymentRecord
                {
                    Date = policyDetail.MaturityDate,
                    Amount = SurvivalAmount(policyDetail, policyDetail.MaturityDate)
                });
            }

            finally
            {
                policyDetail.Fup = fundUp;
            }
            return records;
        }

        /// <summary>
        /// Amount is Sa less the single basic premium at Doc. Example: Sa 300000 with premium 30000
        /// gives 270000.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            decimal premiumBasic = policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, decimal.Zero, true);
            return policyDetail.Sa - premiumBasic;
        }

        /// <summary>
        /// Before Doc there is no cover, and from maturity on the base plan's after-maturity rule
        /// applies. In between, cover is Sa × DeathMultiplier plus the loyalty addition computed
        /// for death.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;

            if (calculationOn < policyDetail.Doc)
                return 0;
            if (calculationOn >= policyDetail.MaturityDate)
                return RiskCoverAfterMaturity(policyDetail, calculationOn);
            long laAmount = LaAmount(policyDetail, calculationOn, true);

            riskCover = (long)(Math.Round(riskCover + policyDetail.Sa * DeathMultiplier(policyDetail, calculationOn) + laAmount, 0));
            return riskCover;
        }
        /// <summary>
        /// Loyalty needs five completed policy years, matching LaStartDate and
        /// LaApplicableAfterYears; the death flag does not change this test.
        /// </summary>
        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            bool allowed = false;
            if (policyDetail.YearsCompleted(calculationOn) >= 5)
            {
                allowed = true;
            }
            return allowed;
        }
        /// <summary>
        /// Works out MSA from Sa: premium = Sa / 10, then 1000 / basicPremium × premium. Example:
        /// Sa 100000 gives premium 10000; if BasicPremium returned 500, MSA = 2 × 10000 = 20000. A
        /// zero or negative basicPremium returns 0.
        /// </summary>
        public override long Msa(PolicyDetail policyDetail)
        {
            decimal basicPremium = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.Term, policyDetail.Ppt, 1, policyDetail.Sa);
            decimal ageMsa = 0;

            if (basicPremium > 0)
            {
                long premium = policyDetail.Sa / 10;
                ageMsa = 1000M / basicPremium;
                ageMsa = ageMsa * premium;
                // Rounds to the nearest 5000 so the result meets the validator's multiple-of-5000
                // rule; midpoints go up.
                ageMsa = (Math.Round((ageMsa / 5000), 0, MidpointRounding.AwayFromZero)) * 5000;
            }

            return (int)ageMsa;
        }

        /// <summary>
        /// The rate is 100 while the running policy year is within Ppt, and 0 after that, so with
        /// Ppt 1 a premium falls only in year one. A null policy also gives 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal premiumRate = 0;
            if (policyDetail != null)
            {
                var age = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
                if (age > policyDetail.Ppt) return 0;
                premiumRate = 100M;
            }
            return premiumRate;
        }

        /// <summary>
        /// Pays only on exact dates: 15% of Msa on the 10th anniversary, 20% on the 11th, and 65%
        /// plus the loyalty addition at maturity. Any other date returns 0. Example: Msa 60000
        /// gives 9000, 12000 and 39000 plus loyalty.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long surivalValue = 0;

            if (calculationOn == Helper.AddYears(policyDetail.Doc, 10))
                surivalValue = (long)Math.Round(Msa(policyDetail) * 0.15);
            else if (calculationOn == Helper.AddYears(policyDetail.Doc, 11))
                surivalValue = (long)Math.Round(Msa(policyDetail) * 0.20);
            else if (calculationOn == policyDetail.MaturityDate)
                surivalValue = (long)Math.Round(Msa(policyDetail) * 0.65 + LaAmount(policyDetail, calculationOn, false));

            return surivalValue;
        }

        /// <summary>
        /// Reverses Msa: premium = basicPremium / 1000 × msa, and Sa is ten times that premium. The
        /// premium is cast to long before multiplying, so its fraction is dropped first. Example:
        /// basicPremium 500 and msa 60000 give premium 30000 and Sa 300000.
        /// </summary>
        public override long Msa2Sa(PolicyDetail policyDetail, long msa)
        {
            decimal basicPremium = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.Term, policyDetail.Ppt, 1, 0);

            decimal premium = (basicPremium / 1000) * msa;
            return (long)premium * 10;
        }

        public override long MinMsa(PolicyDetail policyDetail)
        {
            return 60000;
        }

        public override long MaxMsa(PolicyDetail policyDetail)
        {
            return long.MaxValue;
        }

        protected override DateTime LaStartDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc.AddYears(5);
        }

        /// <summary>
        /// The validator rejects a Doc later than this date.
        /// </summary>
        public override DateTime EndDate
        {
            get
            {
                return new DateTime(2014, 11, 30);
            }
        }

        /// <summary>
        /// For in-force, fully paid-up, extended-claim-concession and matured policies, the
        /// duration runs from Doc to calculationOn. For a death claim, one is added once
        /// calculationOn has reached the anniversary at that duration. Other statuses measure the
        /// duration from Doc to Fup. The duration is capped at Term before the loyalty rate is
        /// looked up.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            var status = Status(policyDetail, calculationOn);
            var ageLastBirthday = 0;
            switch (status)
            {
                case PolicyStatus.Inforce:
                case PolicyStatus.FullyPaidup:
                case PolicyStatus.ExtendedClaimConcession:
                case PolicyStatus.Matured:
                    var age = Helper.Age(false, policyDetail.Doc, calculationOn);
                    if (death)
                    {
                        if (calculationOn >= policyDetail.Doc.AddYears(age))
                            age++;
                    }
                    ageLastBirthday = age;
                    break;
                default:
                    ageLastBirthday = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
                    break;
            }
            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(ageLastBirthday, policyDetail.Term));
        }
        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }
        /// <summary>
        /// The loyalty rate is applied per 1000 of Msa and rounded. Example: rate 50 on Msa 60000
        /// gives 3000. No loyalty applies before five completed years or when the rate is not
        /// positive.
        /// </summary>
        public override long LaAmount(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            long loyalty = 0;
            if (LoyaltyAllowed(policyDetail, calculationOn, death))
            {
                decimal laRate = LaRate(policyDetail, calculationOn, death);
                if (laRate > 0)
                    loyalty = (long)Math.Round(laRate * Msa(policyDetail) / 1000, 0);
            }
            return loyalty;
        }
        #endregion
    }

    /// <summary>
    /// Validation rules for plan 826 policy details, each keyed by name and reported with a message
    /// and the field it concerns. Many rules call back into the plan (Term, Ppt, Mode, Msa), so
    /// changing those overrides changes what passes here.
    /// </summary>
    public class LicPlan826Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan826Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(e => e.Doc != null && e.Doc > DateTime.MinValue)
              , "Empty Doc", "Doc"));
            // Doc may fall from the start of the financial year holding the plan's StartDate,
            // which can be earlier than StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
             new Specification<PolicyDetail>(e => e.Doc >= (Helper.FinancialYearStartDate(e.Plan.StartDate)))
             , "Doc must be greater than Plan Applicable Date", "Plan"));
            AddValidation("DocMoreThanPlanEndDate", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(e => e.Doc <= e.Plan.EndDate)
              , "Doc must be less than Plan End Date", "Plan"));
            // Entry age is checked twice: here on age last birthday, and in the next rule on Age
            // against MinEntryAge and MaxEntryAge.
            AddValidation("AgeMoreThan15LB", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(e => e.AgeLastBirthday >= 8)
              , "Minimum Age must be >= 8 years last birthday", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(e => e.Age >= e.Plan.MinEntryAge && e.Age <= e.Plan.MaxEntryAge)
              , "Age must be between 8 years completed and 45 near birthday", "HolederDob"));
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(e => e.Term + e.Age <= 57)
              , "Max Maturity Age must be 57 years (near birthday)", "Term"));
            // The allowed term and ppt come from the plan's own lists, so these rules follow
            // MinTerm, MaxTerm and Ppt.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(e => e.Plan.Term(e).IndexOf(e.Term) >= 0)
              , string.Format("{0}", "Term must be 12"), "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(e => e.Plan.Ppt(e).IndexOf(e.Ppt) >= 0)
              , string.Format("{0}", "PPT must be 1"), "Ppt"));
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
            new Specification<PolicyDetail>(e => e.Plan.Mode(e.Ppt).IndexOf(e.Mode) >= 0 || e.Mode == Mode.All)
            , string.Format("{0}", "Selected Mode not allowed under this plan"), "Mode"));
            // Msa rounds to the nearest 5000, so an Sa whose exact MSA is at least 57500 rounds up
            // to 60000 and passes this rule.
            AddValidation("MSAWithinRange", new ValidationRule<PolicyDetail>(
new Specification<PolicyDetail>(e => e.Plan.Msa(e) >= 60000)
, string.Format("{0}", "MSA should be >= 60,000"), "Sa"));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(e => e.Plan.Msa(e) % 5000 == 0)
              , string.Format("{0}{1}", "MSA must be multiple of ", 5000), "Sa"));
        }
    }
}
