/*
 * Describes plan 842, a single-premium annuity plan, by overriding the calculation hooks of
 * LicAnnuityPlan with this plan's constants and rules. The sum assured stands for the purchase
 * price: Premium2Sa copies the premium into Sa, and the limits, loan, risk cover and maturity
 * payout all derive from AnnuityPurchasePrice. Two reverse conversions temporarily overwrite
 * policyDetail.Sa to probe per-1000 values and restore it in a finally block, so the PolicyDetail
 * passed in is changed while those calls run. Pension installments fall due one mode interval
 * apart, starting one interval after Doc and ending at maturity.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan842 : LicAnnuityPlan
    {
        /// <summary>
        /// Created on the first read of Validator and reused on later reads.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;

        /// <summary>
        /// The only annuity option the validator accepts for this plan.
        /// </summary>
        private IList<AnnuityOption> _annuityOptions = new List<AnnuityOption>()
        {
             Core.AnnuityOption.ReturnOfPurchasePrice
        };

        /// <summary>
        /// Annuity payout modes accepted by the validator; MinSa, MaxSa and AnnuityRate return a
        /// non-zero value only for these four.
        /// </summary>
        private IList<Mode> _annuityModes = new List<Mode>()
        {
            Core.Mode.Yly,
            Core.Mode.Hly,
            Core.Mode.Qly,
            Core.Mode.Mly
        };

        public LicPlan842(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService, IBasicAnnuityService basicAnnuityService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        { }

        public override int Id => 842;
        public override string No => "842";
        public override string Name => "Pradhan Mantri Vaya Vandana Yojana";

        public override DateTime StartDate => new DateTime(2017, 5, 4);

        public override bool NearBirthday => false;
        public override int MinEntryAge => 60;
        public override int MaxEntryAge => 999;

        public override int PremiumRateType => Id;

        public override int MinTerm()
        {
            return 10;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 10;
        }

        /// <summary>
        /// The minimum purchase price depends on the annuity mode; any other mode, including an
        /// unset one, yields 0, so the lower bound then admits any non-negative amount.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            if (policyDetail.AnnuityMode == Core.Mode.Yly)
            {
                return 144578;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Hly)
            {
                return 147601;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Qly)
            {
                return 149068;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Mly)
            {
                return 150000;
            }

            return 0;
        }
        /// <summary>
        /// The maximum purchase price by annuity mode, with a higher table when Doc falls after the
        /// cutoff tested here; an unmatched mode returns 0 from either branch.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            if (policyDetail.Doc <= new DateTime(2018, 5, 3))
            {
                if (policyDetail.AnnuityMode == Core.Mode.Yly)
                {
                    return 722892;
                }
                else if (policyDetail.AnnuityMode == Core.Mode.Hly)
                {
                    return 738007;
                }
                else if (policyDetail.AnnuityMode == Core.Mode.Qly)
                {
                    return 745342;
                }
                else if (policyDetail.AnnuityMode == Core.Mode.Mly)
                {
                    return 750000;
                }
            }
            else
            {
                if (policyDetail.AnnuityMode == Core.Mode.Yly)
                {
                    return 1445783;
                }
                else if (policyDetail.AnnuityMode == Core.Mode.Hly)
                {
                    return 1476015;
                }
                else if (policyDetail.AnnuityMode == Core.Mode.Qly)
                {
                    return 1490683;
                }
                else if (policyDetail.AnnuityMode == Core.Mode.Mly)
                {
                    return 1500000;
                }
            }

            return 0;
        }

        public override int MaturityAge()
        {
            return 999;
        }

        protected override string BonusType => string.Empty;

        protected override string FabType => string.Empty;

        /// <summary>
        /// The premium mode is Single whatever ppt is passed.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>()
            {
                Core.Mode.Single
            };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 1;
        }

        protected override string SurrenderTable => "";

        /// <summary>
        /// Loans are allowed from the third anniversary of Doc up to, but not on, the maturity
        /// date.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool retValue = false;

            if (calculationOn >= policyDetail.Doc.AddYears(3) && calculationOn < policyDetail.MaturityDate)
            {
                retValue = true;
            }

            return retValue;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan842Validator());

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Plan842(this, policyDetail);
        }
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            var fields = new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord{ Field = Field.Holder, Required = true},
                new RequiredFieldRecord{ Field = Field.Sa, Required = true},
            };

            return fields;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.Plan842(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0.75M;
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        /// <summary>
        /// Offers a single premium-paying term of 1 when term is at least MinTerm and age plus term
        /// does not exceed MaturityAge; for age 65 and term 10, 10 &gt;= 10 and 75 &lt;= 999, so
        /// the list is [1], while term 9 yields an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            IList<int> ppt = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppt.Add(1);
            }
            return ppt;
        }

        public override IList<AnnuityOption> AnnuityOptions => _annuityOptions;

        public override IList<Mode> AnnuityModes => _annuityModes;

        /// <summary>
        /// Converts a premium that includes tax into a sum assured: PremiumWithTax2Premium strips
        /// the tax, Premium2Sa turns the net amount into Sa, and newPremium is then reset to the
        /// tax-inclusive input rather than the net figure. A zero premium returns 0 with newPremium
        /// 0.
        /// </summary>
        public override long PremiumWithTax2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = default(decimal);

            long sa = 0;

            if (premium == decimal.Zero)
            {
                return 0;
            }

            var amount = PremiumWithTax2Premium(policyDetail, policyDetail.Doc, premium);

            sa = Premium2Sa(policyDetail, amount, out newPremium);

            newPremium = premium;

            return sa;
        }

        /// <summary>
        /// The sum assured equals the premium with its fraction dropped by the long cast, so
        /// 150000.75 gives 150000 while newPremium keeps 150000.75.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;

            var sa = (long)(premium);

            return sa;
        }

        protected override decimal AnnuityLargeSaRebate(PolicyDetail policyDetail)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// Gives the annuity rate per mode, which Maturity2Sa uses as 1000 / rate times the annual
        /// pension; for Yly at 83.0, an annual pension of 8300 maps to 100000. Unmatched modes give
        /// zero, and the reverse calculations then return 0.
        /// </summary>
        public override decimal AnnuityRate(PolicyDetail policyDetail)
        {
            if (policyDetail.AnnuityMode == Core.Mode.Yly)
            {
                return 83.0M;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Hly)
            {
                return 81.3M;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Qly)
            {
                return 80.5M;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Mly)
            {
                return 80.0M;
            }

            return decimal.Zero;
        }

        /// <summary>
        /// The rate is 1000 while the year count from Doc to calculationOn, plus one, stays within
        /// Ppt, and zero after that. With Ppt 1, a count of 0 gives 1 and the rate 1000, while a
        /// count of 1 gives 2 and the rate zero. A null policy also gives zero.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal premiumRate;

            premiumRate = decimal.Zero;

            if (policyDetail != null)
            {
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                {
                    return decimal.Zero;
                }

                premiumRate = 1000;
            }

            return premiumRate;
        }


        /// <summary>
        /// Cover is the purchase price from Doc up to, but excluding, the maturity date, and 0
        /// outside that window.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long retValue = 0;

            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                retValue = policyDetail.Plan.AnnuityPurchasePrice(policyDetail);
            }

            return retValue;
        }

        /// <summary>
        /// Reverses a pension installment into a sum assured. The installment is scaled to an
        /// annual amount, turned into an annuity through the rate, scaled against the purchase
        /// price for a 1000 sum assured, rounded to SaMultipleOf and raised to MinSa if lower.
        /// newMaturity is the installment recomputed from that sum assured at AnnuityStartDate, so
        /// callers can see the value actually reached. When the rate is zero, both outputs are 0.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            long sa = 0;

            newMaturity = 0;

            var annuityRate = AnnuityRateIncludingLargeSaRebate(policyDetail, maturity);

            if (annuityRate > decimal.Zero)
            {
                var pension = (decimal)maturity;

                var annualPremium = (decimal)pension.AnnualPremium(policyDetail.AnnuityMode);

                var correspondingAnnuity = (long)Math.Round((1000 / annuityRate) * annualPremium, 0);

                var currentSa = policyDetail.Sa;
                // Sa is overwritten while probing, so the finally block restores the caller's
                // value even if a calculation throws.
                try
                {
                    // A sum assured of 1000 makes AnnuityPurchasePrice return the price per 1000,
                    // and the next line divides 1000 by it in long arithmetic.
                    policyDetail.Sa = 1000;

                    var currentAnnuityPurchacePrice = AnnuityPurchasePrice(policyDetail);

                    sa = (1000 / currentAnnuityPurchacePrice) * correspondingAnnuity;

                    var saMultipleOf = SaMultipleOf(policyDetail);

                    sa = (long)(Math.Round((decimal)sa / saMultipleOf, 0) * saMultipleOf);

                    // Here SaMultipleOf is 1, so the rounding above leaves sa unchanged and only
                    // the MinSa floor can raise it.
                    sa = Math.Max(MinSa(policyDetail), sa);

                    policyDetail.Sa = sa;

                    newMaturity = (long)Annuity(policyDetail, policyDetail.AnnuityStartDate, false);
                }
                finally
                {
                    policyDetail.Sa = currentSa;
                }

            }

            return sa;
        }

        /// <summary>
        /// Finds the annuity rate including any large sum-assured rebate by iteration: each pass
        /// sets Sa from the annuity implied by the rate plus the current rebate, then asks for the
        /// rebate again, and stops once the rebate repeats. Because this class's
        /// AnnuityLargeSaRebate returns zero, the first rebate equals the starting previousRate of
        /// zero, the loop never runs, and the result is simply AnnuityRate. More than 10 passes
        /// throws InvalidOperationException, and Sa is restored in every case.
        /// </summary>
        protected virtual decimal AnnuityRateIncludingLargeSaRebate(PolicyDetail policyDetail, decimal annuity)
        {
            decimal annuityRate;

            annuityRate = decimal.Zero;

            var currentAnnuityRate = AnnuityRate(policyDetail);

            var annualPremium = (decimal)annuity.AnnualPremium(policyDetail.AnnuityMode);

            if (currentAnnuityRate != decimal.Zero && annualPremium != decimal.Zero)
            {
                var correspondingAnnuity = 1000 / currentAnnuityRate * annualPremium;

                long sa = 0;

                long currentAnnuityPurchacePrice = 0;

                var currentSa = policyDetail.Sa;
                try
                {
                    policyDetail.Sa = 1000;
                    currentAnnuityPurchacePrice = AnnuityPurchasePrice(policyDetail);

                    sa = (1000 / currentAnnuityPurchacePrice) * (long)correspondingAnnuity;

                    policyDetail.Sa = sa;

                    var largeSaRate = AnnuityLargeSaRebate(policyDetail);

                    var previousRate = decimal.Zero;

                    int currentLoop = 0;
                    while (largeSaRate != previousRate)
                    {
                        currentLoop++;

                        if (currentLoop > 10)
                        {
                            throw new InvalidOperationException("Nested Loop While Annuity Reverse calculation of Large Sum Rebate");
                        }

                        correspondingAnnuity = 1000 / (currentAnnuityRate + largeSaRate) * annualPremium;

                        previousRate = largeSaRate;

                        policyDetail.Sa = (long)Math.Round(correspondingAnnuity, 0);

                        largeSaRate = AnnuityLargeSaRebate(policyDetail);
                    }

                    annuityRate = currentAnnuityRate + largeSaRate;
                }
                finally
                {
                    policyDetail.Sa = currentSa;
                }
            }

            return annuityRate;
        }

        /// <summary>
        /// Summary lines shown for the plan; they are display text and are not read by the
        /// calculations here.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            var highlights = new List<string>();

            highlights.Add(@"Government of India Pension Scheme with 8.30p.a. assured return");
            highlights.Add(@"Available only for one year");
            highlights.Add(@"Scheme only for citizens aged 60 years or above");
            highlights.Add(@"Single Premium Payment to be made once in the beginning.");
            highlights.Add(@"Option to Receive Pension in Yly / Hly / Qly / Mly Mode.");
            highlights.Add(@"Pension is available for 10 years");
            highlights.Add(@"On Maturity Purchase Price along with final pension installment will be paid");

            return highlights;
        }

        public override string HighlightsImage
        {
            get
            {
                return "retirestate.png";
            }
        }

        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return decimal.Zero;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// On the maturity date the payout is the purchase price plus the last installment. Before
        /// that, it walks due dates from AnnuityStartDate in steps of the mode's month count and
        /// pays one installment only when calculationOn lands exactly on one. If MonthsInMode gives
        /// 3, dates 3, 6 and 9 months after Doc pay, and other dates return 0. Doc itself and dates
        /// after maturity also return 0.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long retValue = 0;

            if (calculationOn == policyDetail.MaturityDate)
            {
                retValue = AnnuityPurchasePrice(policyDetail);

                retValue = retValue + (int)Annuity(policyDetail, calculationOn, false);
            }
            else if (calculationOn > policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                for (DateTime counter = policyDetail.AnnuityStartDate; counter <= calculationOn; counter = counter.AddMonths(policyDetail.AnnuityMode.MonthsInMode()))
                {
                    if (counter == calculationOn)
                    {
                        retValue = (int)Annuity(policyDetail, calculationOn, false);
                        break;
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// The first installment falls one mode interval after Doc; a null policy gives
        /// DateTime.MinValue.
        /// </summary>
        public override DateTime AnnuityStartDate(PolicyDetail policyDetail)
        {
            if (policyDetail != null)
            {
                return policyDetail.Doc.AddMonths(policyDetail.AnnuityMode.MonthsInMode());
            }
            return DateTime.MinValue;
        }

        protected override DateTime AnnuityEndDate(PolicyDetail policyDetail)
        {
            return policyDetail.MaturityDate;
        }

        /// <summary>
        /// A surrender value is permitted throughout the term, but GsvCalculation below always
        /// returns 0.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            bool retValue = false;

            if (calculationOn < policyDetail.MaturityDate && calculationOn >= policyDetail.Doc)
            {
                retValue = true;
            }

            return retValue;
        }

        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0;
        }

        /// <summary>
        /// The loan is 75% of the purchase price, taken from LoanFactor and rounded by Math.Round's
        /// default to-even rule, so 1000000 gives 750000; outside the LoanAllowed window it is 0.
        /// </summary>
        public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal retValue;

            retValue = 0;

            if (LoanAllowed(policyDetail, calculationOn))
            {

                retValue = AnnuityPurchasePrice(policyDetail);

                retValue = Math.Round(retValue * LoanFactor(policyDetail, calculationOn));
                
            }

            return (long)retValue;
        }

        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            return policyDetail.MaturityDate;
        }

        public override DateTime EndDate => new DateTime(2020, 3, 31);
    }
}
