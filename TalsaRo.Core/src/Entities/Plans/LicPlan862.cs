/*
 * Defines a single-premium annuity plan: fixed metadata and limits, premium, loan, risk cover and
 * rebate rules, plus reverse calculations that turn a target annuity instalment back into a
 * purchase amount. Sum assured serves as the purchase price, so Premium2Sa returns the premium
 * unchanged and AnnuityPurchasePriceForInterest returns Sa. Maturity2Sa and
 * AnnuityRateIncludingLargeSaRebate temporarily overwrite policyDetail.Sa, first with 1000 to get
 * a unit purchase price and then with trial amounts, and restore it in finally blocks, so the
 * passed PolicyDetail is shared mutable state while they run. The base annuity rate comes from the
 * injected IBasicAnnuityService.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan862 : LicAnnuityPlan
    {
        /// <summary>
        /// Kept here for AnnuityRate; every other service is passed to the base class.
        /// </summary>
        private readonly IBasicAnnuityService _basicAnnuityService;
        /// <summary>
        /// Created on first access of Validator and reused afterwards.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;

        public LicPlan862(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService, IBasicAnnuityService basicAnnuityService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _basicAnnuityService = basicAnnuityService;
        }

        /// <summary>
        /// These two options are also the only ones under which LoanAllowed, LoanAmount and
        /// RiskCover return anything.
        /// </summary>
        IList<AnnuityOption> _annuityOptions = new List<AnnuityOption>() { AnnuityOption.ReturnOfPurchasePrice, AnnuityOption.ToSpouseRPP };
        /// <summary>
        /// Payout modes for the annuity, separate from the premium mode, which Mode(int) fixes to
        /// Single.
        /// </summary>
        IList<Mode> _annuityModes = new List<Mode>() { TalsaRo.Core.Mode.Yly, TalsaRo.Core.Mode.Hly, TalsaRo.Core.Mode.Qly, TalsaRo.Core.Mode.Mly };
        public override int Id { get { return 862; } }
        public override string No { get { return "862"; } }
        public override string Name { get { return "Saral Pension"; } }
        public override DateTime StartDate { get { return new DateTime(2021, 7, 1); } }
        public override bool NearBirthday { get { return false; } }

        /// <summary>
        /// Matches the 40 to 80 age window in which Ppt offers a term.
        /// </summary>
        public override int MinEntryAge { get { return 40; } }
        public override int MaxEntryAge { get { return 80; } }

        /// <summary>
        /// Both term limits are 0, so the plan defines no term range.
        /// </summary>
        public override int MinTerm()
        {
            return 0;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 0;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 240000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            return 80;
        }

        protected override string BonusType { get { return string.Empty; } }

        protected override string FabType { get { return string.Empty; } }

        public override int PremiumRateType { get { return Id; } }

        /// <summary>
        /// Premium is payable only once, whatever ppt is passed.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { TalsaRo.Core.Mode.Single };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return Helpers.ServiceTax.Plan189(policyDetail, dueDate, calculationOn);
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
        /// A multiple of 1 makes the rounding step in Maturity2Sa leave the amount unchanged.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 1;
        }
        protected override string SurrenderTable { get { return ""; } }

        /// <summary>
        /// Loans open once Doc plus six months is on or before calculationOn, and only under the
        /// two purchase-price options.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice
                || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                return policyDetail.Doc.AddMonths(6) <= calculationOn;
            return false;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get { return _validator ?? (_validator = new LicPlan857Validator()); }
        }
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        /// <summary>
        /// JointHolder is optional here; IsJointHolderRequired makes it mandatory for ToSpouseRPP.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord { Field=Field.Holder, Required=true },
                new RequiredFieldRecord { Field=Field.JointHolder, Required=false },
                new RequiredFieldRecord { Field=Field.Sa, Required=true }
            };
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Commission.SinglePremium(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// No earlier date is suggested; Doc is returned as is.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc; ;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        /// <summary>
        /// Offers Ppt 1 only for ages 40 through 80 inclusive and an empty list otherwise; term,
        /// accumulationTerm and the option are ignored.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if (age >= 40 && age <= 80)
            {
                ppts.Add(1);
            }
            return ppts;
        }

        public override IList<AnnuityOption> AnnuityOptions { get { return _annuityOptions; } }
        public override IList<Mode> AnnuityModes { get { return _annuityModes; } }

        /// <summary>
        /// Strips tax from a tax-inclusive premium through PremiumWithTax2Premium and converts that
        /// to Sa, then reports the original tax-inclusive input back as newPremium. A zero premium
        /// returns 0 with newPremium left at 0.
        /// </summary>
        public override long PremiumWithTax2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = default(decimal);
            var oldSa = 0l;
            if (premium == decimal.Zero)
                return 0;
            var oldPremium = PremiumWithTax2Premium(policyDetail, policyDetail.Doc, premium);
            oldSa = Premium2Sa(policyDetail, oldPremium, out newPremium);

            newPremium = premium;
            return oldSa;
        }

        /// <summary>
        /// Sa equals the premium truncated toward zero; for example, 250000.75 gives 250000.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long)premium;
        }
        /// <summary>
        /// Adds to the base annuity rate by Sa band. Below 500000 it is a flat 0.1 for any mode.
        /// The bands 500000 to 999999, 1000000 to 2499999 and 2500000 upward vary by AnnuityMode,
        /// with Yly highest. Sa of 0 or less, or a mode outside the four, gives 0.
        /// </summary>
        protected override decimal AnnuityLargeSaRebate(PolicyDetail policyDetail)
        {
            decimal rate;
            rate = default(decimal);
            if (policyDetail.Sa > 0 && policyDetail.Sa < 500000)
                rate = 0.1m;
            else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 1000000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly) rate = 0.8m;
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly) rate = 0.75m;
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly) rate = 0.7m;
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly) rate = 0.65m;
            }
            else if (policyDetail.Sa >= 1000000 && policyDetail.Sa < 2500000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly) rate = 1.45m;
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly) rate = 1.4m;
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly) rate = 1.35m;
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly) rate = 1.3m;
            }
            else if (policyDetail.Sa >= 2500000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly) rate = 1.8m;
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly) rate = 1.75m;
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly) rate = 1.7m;
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly) rate = 1.65m;
            }

            return rate;
        }

        /// <summary>
        /// Looked up by plan Id, option, both holders' ages, payout mode and term.
        /// </summary>
        public override decimal AnnuityRate(PolicyDetail policyDetail)
        {
            return _basicAnnuityService.BasicAnnuity(Id, policyDetail.AnnuityOption, policyDetail.Age, policyDetail.JointHolderAge, policyDetail.AnnuityMode, policyDetail.Term);
        }


        /// <summary>
        /// Returns a rate of 1000 only while the years from Doc given by Helper.Age, plus one, do
        /// not exceed Ppt; with Ppt 1 that is the first year only. A null policy returns 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal result;
            result = default(decimal);
            if (policyDetail != null)
            {
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                    return decimal.Zero;
                result = new decimal(1000);
            }
            return result;
        }

        /// <summary>
        /// Cover equals the plan's purchase price from MaturityDate through AnnuityEndDate
        /// inclusive, only for the two purchase-price options; otherwise it is 0.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long result = 0;
            if (calculationOn >= policyDetail.MaturityDate && calculationOn <= AnnuityEndDate(policyDetail))
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice
                    || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                    result = policyDetail.Plan.AnnuityPurchasePrice(policyDetail);
            }
            return result;
        }

        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            var sa = 0l; newMaturity = 0;
            // A zero rate skips the whole calculation, leaving Sa and newMaturity at 0.
            var annuityRate = AnnuityRateIncludingLargeSaRebate(policyDetail, maturity);
            if (annuityRate > decimal.Zero)
            {
                var annualPremium = (decimal)Helper.AnnualPremium(maturity, policyDetail.AnnuityMode);
                // Annual amount for a rate per 1000; for example, rate 80 and an annualised
                // instalment of 40000 give 1000 / 80 × 40000 = 500000.
                var annualAnnuity = (long)Math.Round(new decimal(1000) / annuityRate * annualPremium, 0);

                // Sa is used as a scratch input, and the finally block restores the caller's value
                // even if a calculation throws.
                var oldSa = policyDetail.Sa;
                try
                {
                    // The purchase price at Sa 1000 is the unit price used to scale annualAnnuity;
                    // both operands of 1000 / purchasePrice are integral.
                    policyDetail.Sa = 1000;
                    var purchasePrice = AnnuityPurchasePrice(policyDetail);
                    sa = 1000 / purchasePrice * annualAnnuity;
                    var saMultiple = SaMultipleOf(policyDetail);
                    // Rounded to SaMultipleOf and then raised to MinSa, so no result falls below
                    // 240000.
                    sa = (long)(Math.Round(sa / (decimal)saMultiple, 0) * saMultiple);
                    sa = Math.Max(MinSa(policyDetail), sa);
                    policyDetail.Sa = sa;
                    // newMaturity is the instalment the rounded Sa actually yields at
                    // AnnuityStartDate, which can differ from the requested maturity.
                    newMaturity = (long)Annuity(policyDetail, policyDetail.AnnuityStartDate, false);
                }
                finally
                {
                    policyDetail.Sa = oldSa;
                }
            }

            return sa;
        }

        /// <summary>
        /// Finds base rate plus large-Sa rebate when the rebate depends on the Sa that the rate
        /// itself implies. It estimates Sa from the base rate, then recomputes Sa with rate plus
        /// rebate until the rebate stops changing. A zero base rate or zero annualised annuity
        /// returns 0.
        /// </summary>
        protected virtual decimal AnnuityRateIncludingLargeSaRebate(PolicyDetail policyDetail, decimal annuity)
        {
            decimal annuityRate;
            annuityRate = default(decimal);
            var monthlyRate = AnnuityRate(policyDetail);
            var annualAnnuity = (decimal)Helper.AnnualPremium(annuity, policyDetail.AnnuityMode);
            if (monthlyRate != decimal.Zero && annualAnnuity != decimal.Zero)
            {
                var annualRate = (long)(new decimal(1000) / monthlyRate * annualAnnuity);
                var purchasePrice = 0l;

                var oldSa = policyDetail.Sa;
                try
                {
                    policyDetail.Sa = 1000;
                    purchasePrice = AnnuityPurchasePrice(policyDetail);
                    purchasePrice = 1000 / purchasePrice * annualRate;
                    policyDetail.Sa = purchasePrice;

                    var rebate = AnnuityLargeSaRebate(policyDetail);

                    decimal previousRebate;
                    previousRebate = default(decimal);
                    var loopCount = 0;
                    // If a trial Sa moves into another band, the rebate changes and another round
                    // runs. Values flipping between two bands keep looping until the cap of 10
                    // rounds throws.
                    while (rebate != previousRebate)
                    {
                        loopCount++;
                        if (loopCount > 10)
                            throw new InvalidOperationException("Nested Loop While Annuity Reverse calculation of Large Sum Rebate");

                        annualRate = (long)Math.Round(new decimal(1000) / (monthlyRate + rebate) * annualAnnuity);
                        previousRebate = rebate;
                        policyDetail.Sa = annualRate;

                        rebate = AnnuityLargeSaRebate(policyDetail);
                    }

                    // The rebate that stabilised is added to the unchanged base rate.
                    annuityRate = monthlyRate + rebate;
                }
                finally
                {
                    policyDetail.Sa = oldSa;
                }
            }

            return annuityRate;
        }

        protected override IList<string> GetHighlights()
        {
            return new List<string> {
				"Most Suitable especially for Retired Employees who would like to make one time investment. Also suitable for people who need regular and periodical amount without interruptions.",
				"Plan can be taken for self, Joint Lives",
				"Single Premium Payment to be made once in the beginning.",
				"Option to Receive Pension in Yly / Hly / Qly / Mly Mode.",
				"Pension is paid for life long. Various Options available to the annuitant for taking pensions."
				};
        }

        public override string HighlightsImage { get { return "retirestate.png"; } }

        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return decimal.Zero;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.Annuity(policyDetail, calculationOn);
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }

        public override long SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }
        /// <summary>
        /// Requires LoanAllowed, calculationOn before PolicyExpiryDate and a purchase-price option.
        /// The amount is 100 / LoanInterestRate × half the annualised annuity, truncated and then
        /// rounded; for example, rate 10 and an annual annuity of 60000 give 100 / 10 × 30000 =
        /// 300000.
        /// </summary>
        public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var loanAmount = 0l;
            var isLoanAllowed = false;
            if (LoanAllowed(policyDetail, calculationOn) && calculationOn < PolicyExpiryDate(policyDetail))
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice
                    || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                    isLoanAllowed = true;
            }
            if (isLoanAllowed)
            {
                var annuity = Annuity(policyDetail, calculationOn, false);
                var surrenderValue = SurrenderValue(policyDetail, calculationOn);
                loanAmount = (long)Math.Round(((decimal)(long)(new decimal(100) / LoanInterestRate(policyDetail, calculationOn)
                    * (Helper.AnnualPremium(annuity, policyDetail.AnnuityMode) / 2))));
            }

            return loanAmount;
        }

        /// <summary>
        /// Only ToSpouseRPP requires a joint holder.
        /// </summary>
        public override bool IsJointHolderRequired(PolicyDetail policyDetail)
        {
            return policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP;
        }

        /// <summary>
        /// Interest is computed on Sa, which serves as the purchase price for this plan.
        /// </summary>
        public override decimal AnnuityPurchasePriceForInterest(PolicyDetail policyDetail)
        {
            return policyDetail.Sa;
        }
    }
}
