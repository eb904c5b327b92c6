/*
 * Prices and values one single-premium savings plan whose amounts come from a Maturity Sum Assured
 * (MSA) derived from the sum assured and a basic premium rate. The sum assured is ten times the
 * premium (`Premium2Sa`), and `Msa` turns it into an MSA rounded to steps of 20000. Rebates,
 * loyalty additions, surrender values, risk cover and the maturity breakup are then all scaled
 * from that MSA. `Maturity2Sa` and `Msa2Sa` run the conversion the other way so a target maturity
 * can be turned back into a sum assured. Most other members fix the plan's limits or hand off to
 * shared helpers and the base class.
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
    public class LicPlan837 : LicPlanNew, IInvestment
    {
        /// <summary>
        /// Built on first read of `Validator` and reused afterwards.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;

        public LicPlan837(IBasicPremiumService basicPremiumService,
            IBonusService bonusService,
            IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService,
            ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id
        {
            get { return 837; }
        }

        public override string No
        {
            get { return "837"; }
        }

        public override string Name
        {
            get { return "Jeevan Shikhar"; }
        }

        public override DateTime StartDate
        {
            get { return new DateTime(2016, 1, 11); }
        }

        public override int MinEntryAge
        {
            get { return 6; }
        }

        public override int MaxEntryAge
        {
            get { return 45; }
        }

        public override int MinTerm()
        {
            return 15;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 15;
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
            return 60;
        }

        protected override string BonusType
        {
            get { return string.Empty; }
        }

        protected override string FabType
        {
            get { return string.Empty; }
        }

        public override int PremiumRateType
        {
            get { return Id; }
        }

        protected override int RiskCoverTimesOfAnnualPremium
        {
            get { return 10; }
        }
        
        /// <summary>
        /// Single premium is the only mode offered, whatever `ppt` is passed.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> {
                TalsaRo.Core.Mode.Single
            };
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
        /// Turns the percentage rebate for the MSA band into an amount per 1000 of sum assured.
        /// Example: an MSA of 500000 gives -20; with Sa 250000 the premium per 1000 MSA is
        /// 250000/500000*1000 = 500, so the result is -20/500*1000 = -40.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal msa = Msa(policyDetail);
            // Guards the two divisions below; a zero MSA arises when the basic premium rate is not
            // positive.
            if (msa == 0) return decimal.Zero;
            decimal percent = Rebate(msa);
            decimal premium = policyDetail.Sa / msa * 1000;
            return percent / premium * 1000;
        }

        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 10;
        }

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

        /// <summary>
        /// A loan is possible once three months of the policy have run.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.MonthsCompleted(calculationOn) >= 3;
        }

        /// <summary>
        /// Picks a loan factor from the current policy year and the entry age band (35 and under,
        /// or older). Example: age 30 with 4 completed years gives year 5 and factor 0.65. Years
        /// past 15 fall through every branch and give 0.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal factor = 0;
            // Completed years plus one is the policy year now running, so the first year is 1.
            int year = policyDetail.YearsCompleted(calculationOn) + 1;

            if (policyDetail.Age <= 35)
            {
                if (year >= 0 && year <= 3)
                {
                    factor = (decimal)0.55;
                }
                else if (year >= 4 && year <= 6)
                {
                    factor = (decimal)0.65;
                }
                else if (year >= 7 && year <= 9)
                {
                    factor = (decimal)0.75;
                }
                else if (year >= 10 && year <= 12)
                {
                    factor = (decimal)0.8;
                }
                else if (year >= 13 && year <= 15)
                {
                    factor = (decimal)0.85;
                }
            }
            else
            {
                if (year >= 0 && year <= 3)
                {
                    factor = (decimal)0.35;
                }
                else if (year >= 4 && year <= 6)
                {
                    factor = (decimal)0.5;
                }
                else if (year >= 7 && year <= 9)
                {
                    factor = (decimal)0.7;
                }
                else if (year >= 10 && year <= 12)
                {
                    factor = (decimal)0.8;
                }
                else if (year >= 13 && year <= 15)
                {
                    factor = (decimal)0.85;
                }
            }

            return factor;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                // Created lazily and cached in `_validator`, so every read returns the same
                // validator instance.
                return _validator ?? (_validator = new LicPlan837Validator());
            }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            // Both amounts are taken at the maturity date; the loyalty is computed as a non-death
            // payout.
            return new List<MaturityBreakupRecord> {
                new MaturityBreakupRecord{ Type = MaturityType.MaturitySA, Amount = Msa(policyDetail) },
                new MaturityBreakupRecord{ Type = MaturityType.Loyalty, Amount = LaAmount(policyDetail, policyDetail.MaturityDate, false) },
            };
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord> {
                new RequiredFieldRecord { Field = Field.Holder, Required = true },
                new RequiredFieldRecord { Field = Field.Mode, Required = true },
                new RequiredFieldRecord { Field = Field.Msa, Required = true },
                new RequiredFieldRecord { Field = Field.Loyalty, Required = true }
            };
        }

        /// <summary>
        /// Returns a negative percentage for larger MSAs. MSA below 200000 gets none; the bands are
        /// 200000–499999 (-15), 500000–999999 (-20) and 1000000 upward (-25).
        /// </summary>
        private decimal Rebate(decimal msa)
        {
            if (msa >= 200000 && msa < 500000)
            {
                return -(decimal)15;
            }
            else if (msa >= 500000 && msa < 1000000)
            {
                return -(decimal)20;
            }
            else if (msa >= 1000000)
            {
                return -(decimal)25;
            }
            else
            {
                return decimal.Zero;
            }
        }

        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            // Only a one-year premium paying term is possible, and only when the term is at least
            // the minimum and maturity falls by age 60. Otherwise the list is empty. Example: age
            // 45 with term 15 gives 60 and is accepted; age 46 is not.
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
            return new List<string>
            {
                "A short term, non-linked, with-profit, single premium, life insurance scheme.",
                "On Maturity, Maturity Sum Assured + Loyalty Addition, if any.",
                "On Death during first 5 policy years, 10 times of Premium to Nominee.",
                "On Death after completion of five policy years, 10 time of Premium + Loyalty addition, if any to Nominee.",
                "Minimum Maturity Sum Assured - Rs. 1,00,000",
                "Maximum Maturity Sum Assured - No Limit.",
                "Terms available -  15 years",
                "Policy loan available after 3 months.",
                "Surrender from 1st year itself."
            };
        }

        public override string HighlightsImage
        {
            get { return "familystate.png"; }
        }

        /// <summary>
        /// The premium is kept unchanged and the sum assured is ten times it, truncated to a whole
        /// number. `Msa` divides Sa by 10 to recover the premium. Example: premium 50000 gives Sa
        /// 500000.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long)(premium * 10);
        }

        /// <summary>
        /// Searches for the sum assured whose survival amount at maturity reaches the requested
        /// maturity. It starts by trying `maturity` itself as Sa, lifts the MSA to the 100000 floor
        /// if needed, then raises the MSA in steps of 20000 until the target is reached.
        /// `newMaturity` receives the amount actually achieved, which can exceed the request.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            long sa = maturity;
            // The calculation works on a copy, so the caller's policy keeps its own Sa and Fup.
            PolicyDetail pd = policyDetail.Copy(false);
            // Fup is set to the furthest possible date so the survival amount reflects a fully
            // paid policy.
            pd.Fup = pd.MaxFupPossible;
            pd.Sa = sa;
            long msa = Msa(pd);
            if (msa <= 100000)
            {
                msa = 100000;
                sa = Msa2Sa(pd, msa);
                pd.Sa = sa;
            }
            // If the first guess already reaches the target, the loop is skipped and the returned
            // Sa equals the requested maturity.
            newMaturity = SurvivalAmount(pd, pd.MaturityDate);
            while (newMaturity < maturity)
            {
                msa += 20000;
                sa = Msa2Sa(pd, msa);
                pd.Sa = sa;
                newMaturity = SurvivalAmount(pd, pd.MaturityDate);
            }
            return sa;
        }

        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool allow = false;
            // Surrender on the guaranteed basis is open from the commencement date up to, but not
            // including, maturity.
            if (calculationOn < policyDetail.MaturityDate && calculationOn >= policyDetail.Doc && policyDetail.YearsCompleted(calculationOn) >= 0)
            {
                allow = true;
            }
            return allow;
        }

        /// <summary>
        /// Completed policy years decide the factor. In the first policy year 70% of premiums paid
        /// comes back; from the second year on it is 90%.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int year = Helper.Age(false, policyDetail.Doc, calculationOn);
            if (year + 1 == 1)
            {
                return (decimal)0.7;
            }
            else
            {
                return (decimal)0.9;
            }
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }

        /// <summary>
        /// Fixed factors cover the first three half-year durations (0.5, 1 and 1.5); any other
        /// duration uses the base table.
        /// </summary>
        public override decimal SurrenderValueFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal age = policyDetail.Doc.AgeHalfYear(calculationOn);
            decimal sagvf = 0;
            if (age == (decimal)0.5)
            {
                sagvf = (decimal)17.29;
            }
            else if (age == 1)
            {
                sagvf = (decimal)34.57;
            }
            else if (age == (decimal)1.5)
            {
                sagvf = (decimal)35.92;
            }
            else
            {
                sagvf = base.SurrenderValueFactor(policyDetail, calculationOn);
            }
            return sagvf;
        }

        public override IList<LoyaltyBasedOnRecord> LoyaltyBasedOnAllowed
        {
            get
            {
                // A new list is built on each read, offering loyalty on MSA either yearly or as a
                // one-time amount.
                return new List<LoyaltyBasedOnRecord>
                {
                    new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.MsaYly, Name = "MSA (Yly)" },
                    new LoyaltyBasedOnRecord { Id = LoyaltyBasedOn.Msa, Name = "MSA (One Time)" }
                };
            }
        }

        public override long PaidupValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            // The paid-up value is the full MSA whatever the date, since the single premium is
            // paid at the start.
            return Msa(policyDetail);
        }

        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;

            // No cover exists before commencement or once the policy has expired.
            if (calculationOn < policyDetail.Doc || calculationOn >= PolicyExpiryDate(policyDetail))
            {
                return 0;
            }
            else if (calculationOn >= policyDetail.Doc && calculationOn < RiskStartDate(policyDetail))
            {
                return RiskCoverBeforeRiskDate(policyDetail, calculationOn);
            }
            else if (calculationOn >= policyDetail.MaturityDate)
            {
                return RiskCoverAfterMaturity(policyDetail, calculationOn);
            }

            // The loyalty is computed as a death payout, so `LaRate` counts the current policy
            // year.
            long laAmount = LaAmount(policyDetail, calculationOn, true);
            // `riskCover` is still zero here; the result is Sa times the death multiplier plus any
            // loyalty, rounded to a whole amount.
            riskCover = (long)Math.Round(riskCover + (policyDetail.Sa * DeathMultiplier(policyDetail, calculationOn)) + laAmount, 0);

            return riskCover;
        }

        protected override bool LoyaltyAllowed(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            // Loyalty counts only from the fifth anniversary of commencement (`LaStartDate`),
            // whether the payout is a death or a survival.
            return LaStartDate(policyDetail) <= calculationOn;
        }

        /// <summary>
        /// Turns the sum assured into an MSA. The premium (Sa/10, in integer division) is
        /// multiplied by the MSA per unit of premium, 1000/rate. Results more than 1000 above
        /// 100000 are rounded to the nearest 20000. Example: rate 400 and Sa 500000 give 2.5 *
        /// 50000 = 125000. That is 6.25 steps of 20000, which rounds to 120000. A result of 100800
        /// stays as it is. A non-positive rate returns 0.
        /// </summary>
        public override long Msa(PolicyDetail policyDetail)
        {
            int age = policyDetail.Age;
            decimal rate = BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.Term, policyDetail.Ppt, 1, policyDetail.Sa);
            decimal msa = 0;
            if (rate > 0)
            {
                long factor = policyDetail.Sa / 10;
                msa = (1000 / rate);
                msa = Math.Round(msa * factor);
                if (Math.Abs(msa - 100000) > 1000 && msa > 100000)
                {
                    msa = Math.Round(msa / 20000, 0, MidpointRounding.AwayFromZero) * 20000;
                }
            }
            return (long)msa;
        }

        /// <summary>
        /// The single premium is charged in full (100%) only in the first policy year. Once the
        /// policy year exceeds the premium paying term, the rate is 0. A null policy also gives 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rate = decimal.Zero;

            if (policyDetail != null)
            {
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                {
                    return decimal.Zero;
                }

                rate = decimal.One * 100;
            }

            return rate;
        }

        /// <summary>
        /// Inverts `Msa`: the rate per 1000 times the MSA gives the premium, which is truncated and
        /// multiplied by 10 as in `Premium2Sa`. Example: rate 400 and MSA 120000 give premium
        /// 48000, so Sa is 480000. The rate here is looked up with Sa 0.
        /// </summary>
        public override long Msa2Sa(PolicyDetail policyDetail, long msa)
        {
            return (long)(BasicPremium(policyDetail.Age, policyDetail.Term, policyDetail.Term, policyDetail.Ppt, 1, 0) / 1000 * msa) * 10;
        }

        public override long MinMsa(PolicyDetail policyDetail)
        {
            return 100000;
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
        /// Guaranteed surrender value is the premium with tax as at commencement, times premiums
        /// paid, times `GsvFactor`. Accrued loyalty is then added in the same proportion that this
        /// value bears to the MSA.
        /// </summary>
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            decimal premiumWithoutRider = PremiumWithServiceTax(policyDetail, policyDetail.Doc, policyDetail.Doc, PremiumWithoutRider(policyDetail, policyDetail.Doc));
            decimal annualPremium = premiumWithoutRider.AnnualPremium(policyDetail.Mode);

            decimal gsv = premiumWithoutRider * policyDetail.NoOfPremiumPaid * GsvFactor(policyDetail, calculationOn);
            decimal la = LaAmount(policyDetail, calculationOn, false);
            long msa = Msa(policyDetail);

            // The loyalty is scaled by gsv/msa, so only the surrendered share of it is paid.
            la = la / msa * gsv;
            gsv += la;

            return (long)gsv;
        }

        /// <summary>
        /// Special surrender value applies between commencement and maturity. It is the MSA less
        /// any survival benefit already paid, times the percentage factor from
        /// `SurrenderValueFactor`. Loyalty is scaled in the same proportion as in the guaranteed
        /// calculation.
        /// </summary>
        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long ssv = 0;
            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                long msa = Msa(policyDetail);
                decimal surrenderValueFactor = SurrenderValueFactor(policyDetail, calculationOn);
                decimal la = LaAmount(policyDetail, calculationOn, false);
                decimal ssvTemp = (msa - SurvivalBenefitPaid(policyDetail, calculationOn)) * surrenderValueFactor / 100;
                la = la / msa * ssvTemp;
                ssv = (long)(ssvTemp + la);
            }
            else
            {
                ssv = 0;
            }

            return ssv;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Risk starts late only for entry ages 6 and 7. It begins the day before the second or the
        /// first anniversary respectively, so in both cases entry age plus elapsed years reaches 8.
        /// All other ages are covered from commencement.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            int age = policyDetail.Age;
            if (age == 6)
            {
                return policyDetail.Doc.AddYears(2).AddDays(-1);
            }
            else if (age == 7)
            {
                return policyDetail.Doc.AddYears(1).AddDays(-1);
            }

            return policyDetail.Doc;
        }

        public override long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;
            // The earlier of Fup and the calculation date bounds the payments that count.
            DateTime tillDate = new DateTime(Math.Min(policyDetail.Fup.Ticks, calculationOn.Ticks));
            //Risk cover is the total of installments due up to the earlier of FUP and the calculation date
            if (policyDetail.Plan != null)
            {
                foreach (PaymentRecord p in policyDetail.Plan.PaymentSchedule(policyDetail, withoutrider: false, withoutServiceTax: false))
                {
                    if (p.Date <= tillDate)
                    {
                        // Each instalment is truncated to a whole amount before it is added.
                        riskCover += (int)p.Amount;
                    }
                }
            }
            return riskCover;
        }

        public override DateTime EndDate
        {
            get { return new DateTime(2016, 3, 31); }
        }

        /// <summary>
        /// Picks the policy year used for the loyalty rate. Live, fully paid, concession and
        /// matured policies count years to the calculation date; for a death the count is raised by
        /// one once that anniversary has been reached. Any other status counts only up to Fup. The
        /// year is capped at the term; for example, 20 years on a 15-year term uses 15.
        /// </summary>
        public override decimal LaRate(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            PolicyStatus status = Status(policyDetail, calculationOn);
            int agelb = 0;

            if (status == PolicyStatus.Inforce || status == PolicyStatus.FullyPaidup || status == PolicyStatus.ExtendedClaimConcession || status == PolicyStatus.Matured)
            {
                int agelbOnCalculationOn = Helper.Age(false, policyDetail.Doc, calculationOn);
                if (death)
                {
                    if (calculationOn >= policyDetail.Doc.AddYears(agelbOnCalculationOn))
                    {
                        agelbOnCalculationOn = agelbOnCalculationOn + 1;
                    }
                }

                agelb = agelbOnCalculationOn;
            }
            else
            {
                agelb = Helper.Age(false, policyDetail.Doc, policyDetail.Fup);
            }

            return LaRateHelper.RateCommon(LoyaltyService, policyDetail, Math.Min(agelb, policyDetail.Term));
        }

        public override int LaApplicableAfterYears(PolicyDetail policyDetail)
        {
            return 5;
        }

        /// <summary>
        /// Loyalty is a rate per 1000 of MSA. Example: rate 50 with MSA 120000 gives 6000. Before
        /// the fifth anniversary, or with a zero rate, it is 0.
        /// </summary>
        public override long LaAmount(PolicyDetail policyDetail, DateTime calculationOn, bool death)
        {
            long la = 0;

            if (LoyaltyAllowed(policyDetail, calculationOn, death))
            {
                decimal laRate = LaRate(policyDetail, calculationOn, death);
                //Loyalty Addition exists only if Loyalty Addition Amount > 0
                if (laRate > 0)
                {
                    la = (long)(Math.Round(laRate * Msa(policyDetail) / 1000));
                }
            }

            return la;
        }
    }
}
