/*
 * Describes a single-premium annuity plan with entry age 60 to 99, term zero, a
 * return-of-purchase-price option, and four payout modes, each with its own fixed purchase-price
 * limits and annuity rate. A premium converts one-to-one into sum assured. Maturity2Sa works
 * backwards from a wanted annuity instalment to a sum assured, using
 * AnnuityRateIncludingLargeSaRebate to iterate the large-sum rebate until it stops changing. Both
 * reverse calculations temporarily overwrite policyDetail.Sa to price 1,000 of sum assured and
 * restore it in finally blocks, so the passed object is mutated during the call. Loans, surrender
 * and risk cover depend on completed years, attained age and annuity dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan828 : LicAnnuityPlan
    {
        /// <summary>
        /// Cached validator, created on the first read of Validator.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        /// <summary>
        /// Return of purchase price is the only annuity option offered.
        /// </summary>
        private IList<AnnuityOption> _annuityOptions = new List<AnnuityOption> { AnnuityOption.ReturnOfPurchasePrice };
        /// <summary>
        /// Payout modes for the annuity; the premium mode is separate and is always Single.
        /// </summary>
        private IList<Mode> _annuityModes = new List<Mode> { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.Mly };
        public LicPlan828(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService,
            ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService,
             ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService,
         surrenderGsvService, surrenderGsvBonusService)
        {
        }

        public override int Id
        {
            get { return 828; }
        }

        public override string No
        {
            get
            {
                return "828";
            }
        }

        public override string Name
        {
            get { return "Varishtha Pension Bima Yojana"; }
        }

        public override DateTime StartDate
        {
            get { return new DateTime(2014, 8, 15); }

        }

        public override DateTime EndDate { get { return new DateTime(2015, 8, 14); } }

        /// <summary>
        /// False makes this plan's ages count from the last birthday rather than the nearest one.
        /// </summary>
        public override bool NearBirthday
        {
            get { return false; }
        }

        public override int MinEntryAge
        {
            get { return 60; }
        }

        public override int MaxEntryAge
        {
            get { return 99; }
        }

        /// <summary>
        /// Term is zero at both ends, so the check in Ppt reduces to entry age within MaturityAge.
        /// </summary>
        public override int MinTerm()
        {
            return 0;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 0;
        }
        public override int PremiumRateType
        {
            get
            {
                return Id;
            }
        }
        /// <summary>
        /// Lowest purchase price for each payout mode. It rises as payouts become more frequent,
        /// and any other mode returns 0.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            if (policyDetail.AnnuityMode == Core.Mode.Yly)
            {
                return 63960;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Hly)
            {
                return 65430;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Qly)
            {
                return 66170;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Mly)
            {
                return 66665;
            }
            return 0;
        }

        /// <summary>
        /// Highest purchase price for each payout mode. Any other mode returns 0, and Maturity2Sa
        /// clamps against this value.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            if (policyDetail.AnnuityMode == Core.Mode.Yly)
            {
                return 639610;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Hly)
            {
                return 654275;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Qly)
            {
                return 661690;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Mly)
            {
                return 666665;
            }
            return 0;
        }

        /// <summary>
        /// Age 100 bounds Ppt and also the age below 100 that loans and surrender require.
        /// </summary>
        public override int MaturityAge() { return 100; }

        protected override string BonusType { get { return string.Empty; } }
        protected override string FabType { get { return string.Empty; } }

        /// <summary>
        /// The ppt argument is ignored; the only premium mode is a single payment.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { TalsaRo.Core.Mode.Single };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// Sum assured moves in steps of 5, which Maturity2Sa rounds to.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5;
        }

        /// <summary>
        /// Empty table, since SurrenderValue below is overridden and does not read it.
        /// </summary>
        protected override string SurrenderTable
        {
            get { return ""; }
        }

        /// <summary>
        /// Attained age is entry age last birthday plus completed years. For example, entry at 70
        /// with 4 completed years gives 74, and 4 ≥ 3, so a loan is allowed.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var age = policyDetail.AgeLastBirthday + policyDetail.YearsCompleted(calculationOn);
            return policyDetail.YearsCompleted(calculationOn) >= 3 && age < 100;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return _validator ?? (_validator = new LicPlan828Validator()); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord{ Field=Field.Holder, Required=true},
                new RequiredFieldRecord{ Field=Field.Sa, Required=true}
            };
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.Varishtha(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// 75% of sum assured for every policy status.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0.75m;
        }

        /// <summary>
        /// No back-dating is suggested; the existing date of commencement is returned unchanged.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }
        /// <summary>
        /// Always a premium paying term of 1. With term zero the condition only needs age ≤ 100,
        /// otherwise the list is empty.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
            {
                ppts.Add(1);
            }
            return ppts;
        }

        public override IList<AnnuityOption> AnnuityOptions
        {
            get { return _annuityOptions; }
        }

        public override IList<Mode> AnnuityModes
        {
            get { return _annuityModes; }
        }

        /// <summary>
        /// A zero premium short-circuits to 0. Otherwise tax is removed by PremiumWithTax2Premium,
        /// using rates at the date of commencement, and the result becomes sum assured.
        /// </summary>
        public override long PremiumWithTax2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = 0;
            var sa = 0L;
            if (premium == decimal.Zero)
            {
                return 0L;
            }
            var basicPlusServiceTaxPremium = PremiumWithTax2Premium(policyDetail, policyDetail.Doc, premium);

            sa = Premium2Sa(policyDetail, basicPlusServiceTaxPremium, out newPremium);

            // Replaces the value set by Premium2Sa with the tax-inclusive amount the caller passed
            // in.
            newPremium = premium;

            return sa;
        }

        /// <summary>
        /// Identity conversion that truncates the fraction: 63960.75 becomes sum assured 63960,
        /// while newPremium keeps 63960.75.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long)premium;
        }

        /// <summary>
        /// Annuity rate per 1,000 of purchase price for each payout mode. Any other mode returns 0,
        /// which makes AnnuityRateIncludingLargeSaRebate return 0 and Maturity2Sa return 0.
        /// </summary>
        public override decimal AnnuityRate(PolicyDetail policyDetail)
        {
            if (policyDetail.AnnuityMode == Core.Mode.Yly)
            {
                return 93.8069m;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Hly)
            {
                return 91.7045m;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Qly)
            {
                return 90.6767m;
            }
            else if (policyDetail.AnnuityMode == Core.Mode.Mly)
            {
                return 90.0m;
            }
            return decimal.Zero;
        }


        /// <summary>
        /// A null policy yields 0. Otherwise the rate is 1000 per thousand, so premium equals sum
        /// assured, until Helper.Age from the date of commencement reaches Ppt; with Ppt 1, an age
        /// of 1 or more returns 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal premiumRatePerThousand = 0;
            if (policyDetail != null)
            {
                var age = Helper.Age(false, policyDetail.Doc, calculationOn);
                if (age + 1 > policyDetail.Ppt)
                {
                    return decimal.Zero;
                }
                premiumRatePerThousand = 1000;
            }
            return premiumRatePerThousand;
        }


        /// <summary>
        /// Cover equals the plan's purchase price only from the maturity date through
        /// AnnuityEndDate, both ends inclusive, and only for the return-of-purchase-price options;
        /// every other case gives 0.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var riskCover = 0L;
            if (calculationOn >= policyDetail.MaturityDate && calculationOn <= AnnuityEndDate(policyDetail))
            {
                if (policyDetail.AnnuityOption == Core.AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == Core.AnnuityOption.ToSpouseRPP)
                {
                    riskCover = policyDetail.Plan.AnnuityPurchasePrice(policyDetail);
                }
            }
            return riskCover;
        }

        /// <summary>
        /// Converts a wanted annuity instalment into a sum assured, and through newMaturity returns
        /// the instalment that sum actually yields. A zero or negative effective rate returns 0 and
        /// leaves newMaturity at 0.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            var sa = 0L;
            newMaturity = 0L;
            var convertedRate = AnnuityRateIncludingLargeSaRebate(policyDetail, maturity);
            if (convertedRate > 0)
            {
                var annualMaturity = (decimal)Helper.AnnualPremium(maturity, policyDetail.AnnuityMode);
                // Purchase price implied by the annual annuity. For yearly mode with no rebate, an
                // instalment of 6000 gives 1000 / 93.8069 × 6000 ≈ 63961.2, which rounds to 63961.
                var convertedMaturity = (long)Math.Round((1000 / convertedRate * annualMaturity), 0);


                // Saved so the caller's sum assured is restored in finally even if pricing throws.
                var tempSa = policyDetail.Sa;

                try
                {
                    policyDetail.Sa = 1000L;
                    var purchaser = AnnuityPurchasePrice(policyDetail);
                    // Scales by the price of 1,000 of sum assured using integer division. If that
                    // price is 1000, the factor is 1 and sa stays 63961.
                    sa = (1000L / purchaser) * convertedMaturity;

                    var saMultipleOf = SaMultipleOf(policyDetail);
                    // Rounds to the nearest multiple of 5, with midpoints going to the even
                    // quotient (decimal Math.Round default). Continuing the example, 63961 / 5 =
                    // 12792.2 → 12792 → 63960, which then sits inside the yearly limits.
                    sa = (long)(Math.Round((decimal)sa / saMultipleOf, 0) * saMultipleOf);
                    sa = Math.Max(MinSa(policyDetail), sa);
                    sa = Math.Min(MaxSa(policyDetail), sa);

                    policyDetail.Sa = sa;
                    // Instalment recomputed from the rounded and clamped sum assured at the
                    // annuity start date, so it can differ from the requested one.
                    newMaturity = (long)Annuity(policyDetail, policyDetail.AnnuityStartDate, false);
                }
                finally
                {
                    policyDetail.Sa = tempSa;
                }
            }
            return sa;
        }

        /// <summary>
        /// Finds the annuity rate plus large-sum rebate as a fixed point, because the rebate
        /// depends on sum assured and sum assured depends on the rate. It returns 0 when the base
        /// rate or the annualised annuity is zero. policyDetail.Sa is overwritten while iterating
        /// and restored afterwards.
        /// </summary>
        protected virtual decimal AnnuityRateIncludingLargeSaRebate(PolicyDetail policyDetail, decimal annuity)
        {
            decimal annuityRateIncludingLargeSaRebate = 0;
            var annuityRate = AnnuityRate(policyDetail);
            var annualAnnuity = (decimal)Helper.AnnualPremium(annuity, policyDetail.AnnuityMode);
            if (annuityRate != decimal.Zero && annualAnnuity != decimal.Zero)
            {
                var tmpSa = (long)(1000 / annuityRate * annualAnnuity);
                long costOfAnnuityPer1000Sa = 0;
                var tempSa = policyDetail.Sa;
                try
                {
                    policyDetail.Sa = 1000L;
                    costOfAnnuityPer1000Sa = AnnuityPurchasePrice(policyDetail);
                    // First estimate of sum assured, from the base rate alone and scaled by the
                    // price of 1,000 of sum assured.
                    costOfAnnuityPer1000Sa = (1000L / costOfAnnuityPer1000Sa) * tmpSa;

                    policyDetail.Sa = costOfAnnuityPer1000Sa;
                    var rebate = AnnuityLargeSaRebate(policyDetail);
                    decimal oldRebate = 0;
                    var counter = 0;
                    // A rebate at most raises the rate and so lowers the implied sum assured,
                    // which can move it into another rebate band; the loop repeats until the
                    // rebate comes back unchanged.
                    while (rebate != oldRebate)
                    {
                        counter += 1;

                        // Allows at most ten recalculations; the eleventh pass throws instead of
                        // looping forever between bands.
                        if (counter >= 11)
                        {
                            throw new InvalidOperationException("Nested Loop While Annuity Reverse calculation of Large Sum Rebate");
                        }

                        tmpSa = (long)Math.Round(1000 / (annuityRate + rebate) * annualAnnuity, 0);
                        oldRebate = rebate;
                        policyDetail.Sa = tmpSa;
                        rebate = AnnuityLargeSaRebate(policyDetail);
                    }

                    annuityRateIncludingLargeSaRebate = annuityRate + rebate;
                }
                finally
                {
                    policyDetail.Sa = tempSa;
                }

            }
            return annuityRateIncludingLargeSaRebate;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "This is a unique pension plan, subsidized by Govt. of India for Indian Citizen.",
                "Pension Paid during the life time of the Pensioner.",
                "This is a single premium plan with Min Purchase Price of Rs. 63,960 and Max of Rs. 6,66,665",
                "Guaranteed Return of Min 9% on invested capital.",
                "On Death, Purchase Price will be paid to the nominee."
            };
        }

        public override string HighlightsImage
        {
            get { return "retirestate.png"; }
        }

        /// <summary>
        /// Pays back the full sum assured once 15 years are completed and attained age is still
        /// under 100; otherwise surrender value is 0.
        /// </summary>
        public override long SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var age = policyDetail.AgeLastBirthday + policyDetail.YearsCompleted(calculationOn);
            if (policyDetail.YearsCompleted(calculationOn) >= 15 && age < 100)
            {
                return policyDetail.Sa;
            }
            return 0;
        }

        public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var loanAmount = 0.0m;
            if (LoanAllowed(policyDetail, calculationOn))
            {
                // A zero term counts as having no expiry, so the expiry date is only checked when
                // a term is set.
                if (policyDetail.Term == 0 || calculationOn < PolicyExpiryDate(policyDetail))
                {
                    loanAmount = Math.Round(policyDetail.Sa * LoanFactor(policyDetail, calculationOn));
                }
            }
            // Rounds to the nearest 250, with midpoints to even (double Math.Round). For example,
            // sum assured 63960 × 0.75 = 47970, 47970 / 250 = 191.88, which rounds to 192 and
            // gives 48000.
            var loanAmounttobe = (long)(Math.Round((double)loanAmount / 250) * 250);
            // Amounts of 1000 or less, including the 0 produced when no loan is allowed, are
            // returned as 0.
            if (loanAmounttobe <= 1000)
            {
                loanAmounttobe = 0;
            }
            return loanAmounttobe;
        }

        /// <summary>
        /// Returns zero for every policy.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail) { return decimal.Zero; }
    }
}
