/*
 * Models a single-premium annuity plan on top of LicAnnuityPlan. It fixes the plan's identity,
 * entry ages, deferment terms, the one Single premium mode, and the annuity options and payout
 * modes on offer. The yearly annuity rate comes from the injected basic annuity service. A mode
 * adjustment (deferred policies only) and a tiered large-Sa rebate are then applied to that rate.
 * Sa is used directly as the purchase price. Death cover, survival payouts, surrender values and
 * loans are built from the annuity, the guaranteed additions and three factor tables. The reverse
 * calculations briefly overwrite policyDetail.Sa and restore it in a finally block, so the
 * PolicyDetail passed in is changed for the length of those calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Concrete plan whose overrides supply fixed limits and lookups, plus annuity-specific
    /// calculations that call one another. Examples are AnnuityRate feeding GaAmount, RiskCover,
    /// surrender and loan values.
    /// </summary>
    public class LicPlan850 : LicAnnuityPlan
    {
        /// <summary>
        /// Assigned once in the constructor and read only by AnnuityRate, which passes it the plan
        /// Id as the table key.
        /// </summary>
        private IBasicAnnuityService _basicAnnuityService;

        /// <summary>
        /// Every service except the basic annuity service is handed straight to the base class.
        /// </summary>
        public LicPlan850(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService, IBasicAnnuityService basicAnnuityService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _basicAnnuityService = basicAnnuityService;
        }

        public override int Id
        {
            get
            {
                // The same number serves as PremiumRateType and as the plan key given to
                // BasicAnnuity.
                return 850;
            }
        }

        public override string No
        {
            get
            {
                return "850";
            }
        }

        public override string Name
        {
            get
            {
                return "Jeevan Shanti";
            }
        }


        public override DateTime StartDate
        {
            get
            {
                return new System.DateTime(2018, 9, 11);
            }
        }

        /// <summary>
        /// Passed as the near-birthday flag to Helper.Age in RiskCover and SurvivalAmount. Most
        /// other Age calls here pass false directly, so both paths use the same age basis.
        /// </summary>
        public override bool NearBirthday
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Entry age runs from 30 to 100 inclusive. Ppt applies this full range only to immediate
        /// annuities (term 0).
        /// </summary>
        public override int MinEntryAge => 30;

        public override int MaxEntryAge => 100;

        /// <summary>
        /// A minimum term of 0 allows immediate annuities. Throughout this class Term is the
        /// deferment period before annuity payments start.
        /// </summary>
        public override int MinTerm()
        {
            return 0;
        }


        /// <summary>
        /// The deferment is capped at 20 years and at whatever keeps age plus term within 80. For
        /// age 55 that is min(20, 25) = 20, for age 65 it is min(20, 15) = 15, and ages 80 and 81
        /// both give 0.
        /// </summary>
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            if (policyDetail.Age > 80)
            {
                return 0;
            }

            return System.Math.Min(20, 80 - policyDetail.Age);
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            // The minimum purchase price, because AnnuityPurchasePrice returns Sa. Maturity2Sa
            // also uses it as the floor for the Sa it computes.
            return 1_50_000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            // There is no upper limit on Sa.
            return int.MaxValue;
        }

        public override int MaturityAge()
        {
            // Matches the age-100 checks in RiskCover, SurvivalAmount and the surrender methods.
            return 100;
        }

        /// <summary>
        /// Empty names mean the plan has no bonus table and no FAB table.
        /// </summary>
        protected override string BonusType => string.Empty;

        protected override string FabType => string.Empty;

        public override int PremiumRateType
        {
            get
            {
                return Id;
            }
        }

        /// <summary>
        /// Only a single premium is offered, whatever ppt is passed. Payout frequency is chosen
        /// separately through AnnuityModes.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { TalsaRo.Core.Mode.Single };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            // Tax is computed by the shared Plan189 rule in the ServiceTax helper.
            return Helpers.ServiceTax.Plan189(policyDetail, dueDate, calculationOn);
        }

        /// <summary>
        /// No premium-side rebates apply. Annuity-side rebates are handled by AnnuityAllRebate
        /// below.
        /// </summary>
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
            // A multiple of 1 means the rounding step in Maturity2Sa leaves Sa unchanged.
            return 1;
        }

        protected override string SurrenderTable
        {
            get
            {
                // There is no surrender table name. Surrender values come from the overrides
                // further down instead.
                return "";
            }
        }

        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // A loan needs one completed policy year. LoanAmount also requires
            // ReturnOfPurchasePrice or ToSpouseRPP and a date before expiry.
            return policyDetail.YearsCompleted(calculationOn) >= 1;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            // This plan has no riders.
            return new List<RiderApplicable>() { };
        }

        /// <summary>
        /// Created on first access and then reused for the life of this plan instance.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator = null;
        public override EntityValidatorBase<PolicyDetail> Validator
        {
            get
            {
                return _validator ?? (_validator = new LicPlan850Validator());
            }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            // The maturity breakup reuses the endowment helper.
            return Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>() {
                new RequiredFieldRecord(){ Field = Field.Holder, Required = true},
                new RequiredFieldRecord() { Field = Field.JointHolder, Required = false }, // Is mandatory when AnnuityOption is for joint life
                new RequiredFieldRecord() { Field = Field.Sa, Required = true } };
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Commission follows the single-premium rule. There is no bonus commission, because
            // the plan has no bonus.
            return Helpers.Commission.SinglePremium(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // The factor is zero because LoanAmount computes the loan directly and does not use a
            // factor.
            return decimal.Zero;
        }

        public override System.DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            // The suggested back date is the Doc itself, so no earlier date is proposed.
            return policyDetail.Doc;
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            // Back-dating months are counted with the immediate-annuity helper.
            return Helpers.BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        /// <summary>
        /// Returns [1] when the age is eligible and an empty list otherwise. Immediate annuities
        /// accept ages 30 to 100; deferred ones accept 30 to 79. For example, age 80 with term 0
        /// gives [1], but age 80 with term 5 gives an empty list.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            List<int> ppts = new List<int>();

            if (term == 0)
            {
                if (age >= MinEntryAge && age <= MaxEntryAge)
                {
                    ppts.Add(1);
                }
            }
            else
            {
                if (age >= MinEntryAge && age <= 79)
                {
                    ppts.Add(1);
                }
            }
            return ppts;
        }

        /// <summary>
        /// Ten options. The three ToSpouse options need a joint holder, and AnnuityRate restricts
        /// which options work with a deferment.
        /// </summary>
        IList<AnnuityOption> _annuityOptions = new List<AnnuityOption>()
        {
            AnnuityOption.ReturnOfPurchasePrice,
            AnnuityOption.ForLife,
            AnnuityOption.For5,
            AnnuityOption.For10,
            AnnuityOption.For15,
            AnnuityOption.For20,
            AnnuityOption.Increasing3Percent,
            AnnuityOption.ToSpouse50,
            AnnuityOption.ToSpouse100,
            AnnuityOption.ToSpouseRPP
        };

        /// <summary>
        /// Returns the same list instance on every call, so a change made by a caller is seen by
        /// every later caller on this instance.
        /// </summary>
        public override IList<AnnuityOption> AnnuityOptions
        {
            get
            {
                return _annuityOptions;
            }
        }

        /// <summary>
        /// These are the payout frequencies. Single is not among them, and AnnuityLargeSaRebate and
        /// AnnuityModeRebate only recognise these four.
        /// </summary>
        IList<Mode> _annuityModes = new List<Mode>()
        {
            TalsaRo.Core.Mode.Yly,
            TalsaRo.Core.Mode.Hly,
            TalsaRo.Core.Mode.Qly,
            TalsaRo.Core.Mode.Mly
        };
        public override IList<Mode> AnnuityModes
        {
            get
            {
                return _annuityModes;
            }
        }

        /// <summary>
        /// Converts a tax-inclusive premium to Sa. It first strips tax at the Doc through
        /// PremiumWithTax2Premium, then converts through Premium2Sa. A zero premium returns 0 with
        /// newPremium 0.
        /// </summary>
        public override long PremiumWithTax2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = 0;
            long sa = 0;
            if (premium == 0)
            {
                return 0;
            }

            decimal newTotaPremium = PremiumWithTax2Premium(policyDetail, policyDetail.Doc, premium);
            sa = Premium2Sa(policyDetail, newTotaPremium, out newPremium);


            // Whatever Premium2Sa wrote to newPremium is replaced by the original tax-inclusive
            // input.
            newPremium = premium;
            return sa;
        }

        /// <summary>
        /// The premium equals Sa here, so only the fractional part is dropped. For example,
        /// 150000.75 gives Sa 150000, while newPremium keeps 150000.75.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long)premium;
        }
        /// <summary>
        /// The rebate is added to the annuity rate and depends on the Sa tier and the payout mode.
        /// Tiers are bounded below inclusively: Sa of exactly 5,00,000 falls in the second tier. Sa
        /// of zero or less, or a mode outside the four listed, gives 0. For example, Sa 12,00,000
        /// paid Mly gives 1.9. Within each tier Yly earns the most and Mly the least.
        /// </summary>
        protected override decimal AnnuityLargeSaRebate(PolicyDetail policyDetail)
        {
            decimal rebate = new decimal();
            if (policyDetail.Sa > 0 && policyDetail.Sa < 5_00_000)
            {
                rebate = 0;
            }
            else if (policyDetail.Sa >= 5_00_000 && policyDetail.Sa < 10_00_000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    rebate = 1.5M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    rebate = 1.4M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    rebate = 1.35M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    rebate = 1.3M;
                }
            }
            else if (policyDetail.Sa >= 10_00_000 && policyDetail.Sa < 25_00_000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    rebate = 2.1M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    rebate = 2.0M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    rebate = 1.95M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    rebate = 1.9M;
                }
            }
            else if (policyDetail.Sa >= 25_00_000 && policyDetail.Sa < 50_00_000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    rebate = 2.45M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    rebate = 2.35M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    rebate = 2.30M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    rebate = 2.25M;
                }
            }
            else if (policyDetail.Sa >= 50_00_000 && policyDetail.Sa < 100_00_000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    rebate = 2.6M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    rebate = 2.5M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    rebate = 2.45M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    rebate = 2.4M;
                }
            }
            else if (policyDetail.Sa >= 100_00_000)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                {
                    rebate = 2.7M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    rebate = 2.6M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    rebate = 2.55M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    rebate = 2.5M;
                }
            }
            return rebate;
        }

        /// <summary>
        /// Returns the rate per 1000 of purchase price, or zero when the option cannot be used with
        /// these inputs. Callers such as AnnuityRateIncludingLargeSaRebate and Maturity2Sa treat
        /// zero as "no result".
        /// </summary>
        public override decimal AnnuityRate(PolicyDetail policyDetail)
        {
            // The 50% and 100% spouse options need a joint holder age, and they are available only
            // as immediate annuities.
            if (policyDetail.AnnuityOption == AnnuityOption.ToSpouse50 || policyDetail.AnnuityOption == AnnuityOption.ToSpouse100)
            {
                if (policyDetail.JointHolderAge == 0 || policyDetail.Term > 0)
                {
                    return decimal.Zero;
                }
            }
            // The spouse return-of-price option needs a joint holder age but may be deferred.
            if (policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
            {
                if (policyDetail.JointHolderAge == 0)
                {
                    return decimal.Zero;
                }
            }

            // With a deferment, a single life allows only ReturnOfPurchasePrice and a joint life
            // allows only ToSpouseRPP. The lookup always uses Yly; the chosen mode is applied
            // later through AnnuityModeRebate.
            if (policyDetail.Term > 0)
            {
                if (policyDetail.JointHolderAge == 0)
                {
                    if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
                    {
                        return _basicAnnuityService.BasicAnnuity(Id, policyDetail.AnnuityOption, policyDetail.Age, policyDetail.JointHolderAge, TalsaRo.Core.Mode.Yly, policyDetail.Term);
                    }
                    else
                    {
                        return decimal.Zero;
                    }
                }
                else
                {
                    if (policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                    {
                        return _basicAnnuityService.BasicAnnuity(Id, policyDetail.AnnuityOption, policyDetail.Age, policyDetail.JointHolderAge, TalsaRo.Core.Mode.Yly, policyDetail.Term);
                    }
                    else
                    {
                        return decimal.Zero;
                    }
                }
            }
            else
            {
                // Immediate annuities look up the rate for the mode actually chosen, so no mode
                // adjustment is applied afterwards.
                return _basicAnnuityService.BasicAnnuity(Id, policyDetail.AnnuityOption, policyDetail.Age, policyDetail.JointHolderAge, policyDetail.AnnuityMode, policyDetail.Term);
            }
        }

        /// <summary>
        /// Returns 1000 while the policy is inside its first Ppt years, and 0 after that or when
        /// policyDetail is null. With Ppt 1, policy year 0 gives 0 + 1 = 1, which is not greater
        /// than 1, so the rate is 1000. Completed year 1 gives 2 &gt; 1, so the rate is 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rate = new decimal();


            if (policyDetail != null)
            {
                if (Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                {
                    return decimal.Zero;
                }
                else
                {
                    rate = 1_000;
                }
            }

            return rate;


        }

        /// <summary>
        /// Cover is zero before Doc and from ExpiryDate onward, and zero throughout for options
        /// other than ReturnOfPurchasePrice. During deferment it is max(Nco + GA, 1.1 × Nco). For
        /// example, Nco 10,00,000 with GA 1,20,000 gives max(11,20,000, 11,00,000) = 11,20,000.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long riskCover = 0;
            if ((calculationOn < policyDetail.Doc) || (calculationOn >= policyDetail.ExpiryDate))
            {
                riskCover = 0;
            }
            else if (calculationOn < policyDetail.MaturityDate)
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
                {
                    var ga = GaAmount(policyDetail, calculationOn, true);
                    riskCover = System.Math.Max(Nco(policyDetail) + ga, (long)(1.1 * Nco(policyDetail)));
                }
            }
            else
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
                {
                    // An immediate annuity keeps cover equal to Nco until the holder reaches 100,
                    // then it becomes zero.
                    if (policyDetail.Term == 0)//Immediate annuity
                    {
                        if (Helper.Age(NearBirthday, policyDetail.Holder.Dob, calculationOn) < 100)
                        {
                            riskCover = Nco(policyDetail);
                        }
                        else
                        {
                            riskCover = 0;
                        }
                    }
                    else
                    {
                        // After deferment the annuity instalments already received reduce the
                        // cover. The 1.1 × Nco floor still applies.
                        var ga = GaAmount(policyDetail, calculationOn, true);
                        var paid = TotalAnnuityPaid(policyDetail, calculationOn);
                        riskCover = System.Math.Max(Nco(policyDetail) + ga - (long)paid, (long)(1.1 * Nco(policyDetail)));
                    }
                }
            }
            return riskCover;
        }

        /// <summary>
        /// Works backwards from a wanted instalment (maturity) to an Sa. The instalment is turned
        /// into a yearly amount for the AnnuityMode. That amount is priced at the rate including
        /// the large-Sa rebate, rounded to the multiple, and floored at MinSa. Returns 0 with
        /// newMaturity 0 when the rate is zero. For example, rate 80 and yearly amount 1,20,000
        /// give 1000 / 80 × 1,20,000 = 15,00,000.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            long sa = 0;
            newMaturity = 0;

            decimal includingRebateRate = AnnuityRateIncludingLargeSaRebate(policyDetail, maturity);
            if (includingRebateRate > decimal.Zero)
            {
                decimal annual = Helpers.Helper.AnnualPremium(maturity, policyDetail.AnnuityMode);
                long newpp = (long)System.Math.Round(1000 / includingRebateRate * annual, 0);

                var oldSa = policyDetail.Sa;
                try
                {
                    // Sa is set to 1000 so AnnuityPurchasePrice gives the price per 1000 Sa. Here
                    // that price is 1000, so the ratio is 1 and sa equals newpp.
                    policyDetail.Sa = 1000;
                    long purchasePrice = AnnuityPurchasePrice(policyDetail);
                    sa = 1000 / purchasePrice * newpp;
                    var multipleOf = SaMultipleOf(policyDetail);
                    sa = (long)(System.Math.Round((decimal)sa / multipleOf) * multipleOf);
                    sa = System.Math.Max(MinSa(policyDetail), sa);

                    // The instalment actually produced by the computed Sa is returned through
                    // newMaturity. After the MinSa floor it can differ from the requested one.
                    policyDetail.Sa = sa;
                    newMaturity = (long)this.Annuity(policyDetail, policyDetail.AnnuityStartDate, false);

                }
                finally
                {
                    // Restoring Sa in finally keeps the caller's PolicyDetail unchanged even if a
                    // call inside throws.
                    policyDetail.Sa = oldSa;
                }
            }

            return sa;
        }

        /// <summary>
        /// The rebate depends on Sa, and Sa depends on the rebate, so this iterates to a fixed
        /// point. It prices with the base rate, looks up the tier rebate, reprices with rate +
        /// rebate, and repeats until the rebate stops changing. Returns 0 when the rate or the
        /// yearly amount is zero.
        /// </summary>
        protected virtual decimal AnnuityRateIncludingLargeSaRebate(PolicyDetail policyDetail, decimal annuity)
        {
            decimal ret = new decimal();

            decimal rate = this.AnnuityRate(policyDetail);
            decimal annual = Helpers.Helper.AnnualPremium(annuity, policyDetail.AnnuityMode);
            if (rate != decimal.Zero && annual != decimal.Zero)
            {
                // This first estimate is truncated, while later estimates are rounded.
                long newpp = (long)(1000 / rate * annual);
                long purchasePrice = 0;

                var oldSa = policyDetail.Sa;
                try
                {
                    policyDetail.Sa = 1000;
                    purchasePrice = this.AnnuityPurchasePrice(policyDetail);
                    purchasePrice = 1000 / purchasePrice * newpp;
                    policyDetail.Sa = purchasePrice;
                    var largeSaRebate = AnnuityLargeSaRebate(policyDetail);
                    decimal oldRebate = 0;
                    int count = 0;
                    // A price that sits just across a tier boundary can alternate between two
                    // rebates. For example, rate 80 Yly with yearly amount 40,000 gives 5,00,000
                    // (rebate 1.5), then 4,90,798 (rebate 0), then 5,00,000 again. The counter
                    // stops that cycle with an exception on the eleventh pass.
                    while (largeSaRebate != oldRebate)
                    {
                        count++;
                        if (count > 10)
                        {
                            throw new InvalidOperationException("Nested Loop While Annuity Reverse calculation of Large Sum Rebate");
                        }

                        newpp = (long)System.Math.Round(1000 / (rate + largeSaRebate) * annual, 0);

                        oldRebate = largeSaRebate;

                        policyDetail.Sa = newpp;
                        largeSaRebate = this.AnnuityLargeSaRebate(policyDetail);

                    }

                    // Both the base rate and the settled rebate are per 1000 of purchase price, so
                    // they are simply added.
                    ret = rate + largeSaRebate;

                }
                finally
                {
                    policyDetail.Sa = oldSa;
                }
            }



            return ret;
        }

        /// <summary>
        /// The highlight lines shown for the plan. The surrender and loan lines match the
        /// three-month and one-year checks in SurrenderValue and LoanAllowed.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>() { "Jeevan Shanti is a Single Premium Annuity Plan with Life Long Regular Income.", "Plan can be taken for self, Joint Lives & Divyangjan.", "Immediate & Deferred Annuity Optons With Death Benefit", "Guaranteed Annuity Rates From Inception of Policy", "Surrender Option available after 3 months", "Loan available after completion of 1 policy year" };
        }

        public override string HighlightsImage { get { return "retirestate.png"; } }

        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return decimal.Zero;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Early-death cash flows come from the shared annuity helper.
            return Helpers.EarlyDeath.Annuity(policyDetail, calculationOn);
        }

        /// <summary>
        /// Guaranteed additions build up monthly, and only for deferred policies when
        /// IsGaApplicable. The monthly amount is round(rate × 0.96 / 12000 × Sa), multiplied by the
        /// months elapsed since Doc capped at Term × 12. For example, rate 90 and Sa 10,00,000 give
        /// 7,200 a month. With Term 10, month 30 gives 2,16,000, and from month 120 onward the
        /// total stays at 8,64,000.
        /// </summary>
        public override long GaAmount(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long ga = 0;
            if (this.IsGaApplicable)
            {
                if (policyDetail.Term > 0)
                {
                    decimal gaAmount = AnnuityRate(policyDetail) * 0.96M / 12000 * policyDetail.Sa;
                    gaAmount = System.Math.Round(gaAmount);
                    int months = policyDetail.Term * 12;
                    ga = (long)System.Math.Round(System.Math.Min(TalsaRo.Core.Helpers.Helper.AgeInMonths(true, policyDetail.Doc, calculationOn), months) * gaAmount);
                }
            }
            return ga;
        }

        /// <summary>
        /// Reduces the rate for more frequent payouts on deferred policies: Hly by 2%, Qly by 3%
        /// and Mly by 4%. Yly and immediate policies get 0. A zero input rate is looked up again.
        /// For example, rate 90 with Mly gives −3.6.
        /// </summary>
        private decimal AnnuityModeRebate(PolicyDetail policyDetail, decimal annuityRate)
        {
            decimal rate = new decimal();
            decimal useRate = annuityRate;
            if (annuityRate == decimal.Zero)
            {
                useRate = this.AnnuityRate(policyDetail);
            }

            if (policyDetail.Term > 0)
            {
                if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                {
                    rate = useRate * 0.02M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                {
                    rate = useRate * 0.03M;
                }
                else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                {
                    rate = useRate * 0.04M;
                }
                rate *= -1;
            }

            return rate;
        }

        /// <summary>
        /// Sums the negative mode adjustment and the positive large-Sa rebate. For example, a
        /// deferred Mly policy with rate 90 and Sa 12,00,000 gives −3.6 + 1.9 = −1.7.
        /// </summary>
        protected override decimal AnnuityAllRebate(PolicyDetail policyDetail, decimal annuityRate)
        {
            decimal rate = annuityRate;
            if (annuityRate == decimal.Zero)
            {
                rate = AnnuityRate(policyDetail);
            }

            decimal rebateRate = this.AnnuityModeRebate(policyDetail, rate);

            decimal largeSarebate = this.AnnuityLargeSaRebate(policyDetail);

            return rebateRate + largeSarebate;
        }
        /// <summary>
        /// Sa is the purchase price. This identity is what makes the per-1000 price ratio 1 in the
        /// reverse calculations.
        /// </summary>
        public override long AnnuityPurchasePrice(PolicyDetail policyDetail)
        {
            return policyDetail.Sa;
        }


        /// <summary>
        /// Returns the payout falling due exactly on calculationOn. Before MaturityDate, or when
        /// the policy is Lapsed, Paidup or under ExtendedClaimConcession, it returns 0.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            PolicyStatus status = policyDetail.Status(calculationOn);
            long ret = 0;
            if (calculationOn < policyDetail.MaturityDate)
            {
                ret = 0;
            }
            else
            {
                if (((status != PolicyStatus.Lapsed) && (status != PolicyStatus.Paidup)) && (status != PolicyStatus.ExtendedClaimConcession))
                {
                    var currentAge = Helper.Age(NearBirthday, policyDetail.Holder.Dob, calculationOn);


                    // annuityfullYearDate is the annuity anniversary on which the holder turns
                    // 100. For example, age 65 at annuity start gives 35 years after
                    // AnnuityStartDate.
                    var ageReached = Helper.Age(NearBirthday, policyDetail.Holder.Dob, policyDetail.AnnuityStartDate);
                    var years = 100 - ageReached;
                    var annuityfullYearDate = policyDetail.AnnuityStartDate.AddYears(years);

                    // On that exact anniversary only the return-of-price options pay a lump sum.
                    // Other options get nothing, not even the regular instalment.
                    if (currentAge == 100 && calculationOn == annuityfullYearDate)
                    {
                        if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                        {
                            if (policyDetail.Term > 0)
                            {
                                var gaamount = GaAmount(policyDetail, calculationOn, true);
                                var installment = Annuity(policyDetail, policyDetail.AnnuityStartDate, false);

                                // Instalments are counted up to one mode period before the
                                // anniversary, so the instalment due on the anniversary itself is
                                // not deducted.
                                var lastdt = annuityfullYearDate.AddMonths(-1 * Helpers.Helper.MonthsInMode(policyDetail.AnnuityMode));
                                decimal paid = Helpers.Helper.Installments(policyDetail.AnnuityStartDate, lastdt, policyDetail.AnnuityMode) * installment;
                                ret = System.Math.Max(Nco(policyDetail) + gaamount - (long)paid, (long)(1.1 * Nco(policyDetail)));
                            }
                            else
                            {
                                // An immediate annuity returns the purchase price, which is Sa.
                                ret = AnnuityPurchasePrice(policyDetail);
                            }
                        }
                    }
                    else if (currentAge <= 100 && calculationOn < annuityfullYearDate)
                    {
                        // Steps from AnnuityStartDate in mode-sized jumps, such as 3, 6, 9 months
                        // for Qly. An instalment is paid only when calculationOn lands exactly on
                        // one of these due dates; any other date returns 0.
                        for (DateTime i = policyDetail.AnnuityStartDate; i <= calculationOn; i = i.AddMonths(Helper.MonthsInMode(policyDetail.AnnuityMode)))
                        {
                            if (i == calculationOn)
                            {
                                ret = (int)this.Annuity(policyDetail, calculationOn, false);
                                break;
                            }
                        }
                    }
                    else
                    {
                        ret = 0;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Sums the schedule amounts dated from AnnuityStartDate through calculationOn, both ends
        /// included. A null schedule gives 0.
        /// </summary>
        private decimal TotalAnnuityPaid(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal paid = decimal.Zero;
            var schedule = ReturnSchedule(policyDetail);
            if (schedule != null)
            {
                foreach (var record in schedule)
                {
                    if (record.Date <= calculationOn && record.Date >= policyDetail.AnnuityStartDate)
                    {
                        paid += record.Amount;
                    }
                }
            }

            return paid;
        }


        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }

        /// <summary>
        /// Surrender is allowed only for ReturnOfPurchasePrice and ToSpouseRPP, from three months
        /// after Doc, and while the holder's age is below 100; otherwise it returns 0. A deferred
        /// policy takes the larger of the guaranteed and special values. An immediate policy uses
        /// the after-deferment value.
        /// </summary>
        public override long SurrenderValue(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long ret = 0;
            bool allowSurrender = false;
            if (calculationOn >= policyDetail.Doc.AddMonths(3))
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                {
                    allowSurrender = true;
                }
            }

            if (allowSurrender)
            {
                int currentAge = Age(policyDetail, calculationOn);
                if (allowSurrender && currentAge < 100)
                {
                    if (policyDetail.Term > 0)
                    {
                        long gsv = GuaranteedSurrenderValue(policyDetail, calculationOn, true);
                        long sv = SpecialSurrenderValue(policyDetail, calculationOn, true);
                        ret = System.Math.Max(gsv, sv);
                    }
                    else
                    {
                        ret = SVAfterDefermentPeriod(policyDetail, calculationOn, true);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// During deferment the value is F3(v) × (F1(t) × yearly annuity + F2(t) × 1.1 × Sa). Here
        /// v is the outstanding deferment years and t is the age at MaturityDate, taking the
        /// younger life for joint policies. After deferment, or for immediate policies, it falls
        /// back to SVAfterDefermentPeriod.
        /// </summary>
        public override long SpecialSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long sv = 0;
            bool allowSurrender = false;
            bool noSv = false;
            if (calculationOn >= policyDetail.Doc.AddMonths(3))
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice
                    || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                {
                    allowSurrender = true;
                }

            }

            int currentAge = Age(policyDetail, calculationOn);
            if (allowSurrender && currentAge < 100)
            {
                if (policyDetail.Term > 0)
                {
                    if (calculationOn >= policyDetail.Doc && (calculationOn < policyDetail.MaturityDate))
                    {
                        // Completed policy years are subtracted from Term, less one more. For
                        // example, Term 10 after 3 completed years gives v = 6, so F3 is 0.5694.
                        var v = policyDetail.Term - Helper.Age(false, policyDetail.Doc, calculationOn) - 1;
                        var t = Helper.Age(false, policyDetail.Holder.Dob, policyDetail.MaturityDate);

                        if (policyDetail.JointHolder != null)
                        {
                            t = System.Math.Min(t, Helper.Age(false, policyDetail.JointHolder.Dob, policyDetail.MaturityDate));
                        }
                        var f1 = this.F1Factor(t);
                        var f2 = this.F2Factor(t);
                        var f3 = this.F3Factor(v);

                        // The annuity is computed on a copy switched to Yly, so the caller's mode
                        // is not changed. For example, with t = 70, annuity 90,000 and Sa
                        // 10,00,000: 7.3250 × 90,000 + 0.3091 × 1.1 × 10,00,000 = 9,99,260, and ×
                        // 0.5694 this rounds to 5,68,979.
                        PolicyDetail copy = policyDetail.Copy(true);
                        copy.AnnuityMode = TalsaRo.Core.Mode.Yly;
                        var an = Annuity(copy, copy.AnnuityStartDate, false);
                        sv = (long)System.Math.Round(f3 * ((f1 * an) + (f2 * 1.1M * policyDetail.Sa)));
                    }
                    else
                    {
                        noSv = true;
                    }
                }
                else
                {
                    noSv = true;
                }

                if (noSv)
                {
                    sv = SVAfterDefermentPeriod(policyDetail, calculationOn, includeFractionYear);
                }
            }
            return sv;
        }

        /// <summary>
        /// Returns GsvFactor × Premium while the holder's age is below 100, and 0 after. For
        /// example, a premium of 10,00,000 gives 7,50,000 in policy year 2 and 9,00,000 from year
        /// 4.
        /// </summary>
        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            int age = Age(policyDetail, calculationOn);
            long sv = 0;
            if (age < 100)
            {
                sv = (long)System.Math.Round(this.GsvFactor(policyDetail, calculationOn) * policyDetail.Premium);
            }
            return sv;
        }

        /// <summary>
        /// The factor is 0.75 for policy years 1 to 3 and 0.90 from year 4 onward, counting the
        /// current year as completed years + 1.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int calculationYear = policyDetail.YearsCompleted(calculationOn) + 1;
            if (calculationYear == 1)
            {
                return 0.75M;
            }
            else if (calculationYear == 2)
            {
                return 0.75M;
            }
            else if (calculationYear == 3)
            {
                return 0.75M;
            }
            else
            {
                return 0.90M;
            }
        }

        /// <summary>
        /// Starts from F1 and F2 taken at the current age rather than the age at maturity, using
        /// the younger life when joint. Once annuity payments have started, it subtracts the
        /// instalments paid in the current annuity year and floors the result at 0.
        /// </summary>
        private long SVAfterDefermentPeriod(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            long sv = 0;

            int maturityAge = Helper.Age(false, policyDetail.Holder.Dob, calculationOn);
            if (policyDetail.JointHolder != null)
            {
                maturityAge = System.Math.Min(maturityAge, Helper.Age(false, policyDetail.JointHolder.Dob, calculationOn));
            }
            var f1 = this.F1Factor(maturityAge);
            var f2 = this.F2Factor(maturityAge);
            PolicyDetail copy = policyDetail.Copy(true);
            copy.AnnuityMode = TalsaRo.Core.Mode.Yly;
            var an = Annuity(copy, copy.AnnuityStartDate, false);
            sv = (long)System.Math.Round(f1 * an + (f2 * 1.1M * policyDetail.Sa));

            if (calculationOn >= policyDetail.AnnuityStartDate)
            {
                // Completed years since MaturityDate locate the start of the current annuity year.
                // The count of instalments from there to calculationOn, times the chosen-mode
                // instalment, is what gets deducted.
                int age = Helper.Age(false, policyDetail.MaturityDate, calculationOn);
                var start = policyDetail.AnnuityStartDate.AddYears(age);
                int installments = Helper.Installments(start, calculationOn, policyDetail.AnnuityMode);

                an = Annuity(policyDetail, start, false);
                long paid = (long)(installments * an);
                sv = System.Math.Max(0, sv - paid);
            }

            return sv;
        }

        /// <summary>
        /// Table keyed by whole age from 30 to 118. Values fall as age rises. Ages below 30 give 0.
        /// </summary>
        private decimal F1Factor(int age)
        {
            decimal ret = new decimal();
            switch (age)
            {
                case 30:
                    ret = 10.7184M;
                    break;
                case 31:
                    ret = 10.7009M;
                    break;
                case 32:
                    ret = 10.6820M;
                    break;
                case 33:
                    ret = 10.6617M;
                    break;
                case 34:
                    ret = 10.6398M;
                    break;
                case 35:
                    ret = 10.6160M;
                    break;
                case 36:
                    ret = 10.5902M;
                    break;
                case 37:
                    ret = 10.5621M;
                    break;
                case 38:
                    ret = 10.5314M;
                    break;
                case 39:
                    ret = 10.4980M;
                    break;
                case 40:
                    ret = 10.4615M;
                    break;
                case 41:
                    ret = 10.4220M;
                    break;
                case 42:
                    ret = 10.3793M;
                    break;
                case 43:
                    ret = 10.3335M;
                    break;
                case 44:
                    ret = 10.2843M;
                    break;
                case 45:
                    ret = 10.2317M;
                    break;
                case 46:
                    ret = 10.1755M;
                    break;
                case 47:
                    ret = 10.1155M;
                    break;
                case 48:
                    ret = 10.0515M;
                    break;
                case 49:
                    ret = 9.9837M;
                    break;
                case 50:
                    ret = 9.9118M;
                    break;
                case 51:
                    ret = 9.8350M;
                    break;
                case 52:
                    ret = 9.7531M;
                    break;
                case 53:
                    ret = 9.6659M;
                    break;
                case 54:
                    ret = 9.5736M;
                    break;
                case 55:
                    ret = 9.4760M;
                    break;
                case 56:
                    ret = 9.3732M;
                    break;
                case 57:
                    ret = 9.2650M;
                    break;
                case 58:
                    ret = 9.1514M;
                    break;
                case 59:
                    ret = 9.0336M;
                    break;
                case 60:
                    ret = 8.9112M;
                    break;
                case 61:
                    ret = 8.7835M;
                    break;
                case 62:
                    ret = 8.6563M;
                    break;
                case 63:
                    ret = 8.5227M;
                    break;
                case 64:
                    ret = 8.3821M;
                    break;
                case 65:
                    ret = 8.2342M;
                    break;
                case 66:
                    ret = 8.0785M;
                    break;
                case 67:
                    ret = 7.9140M;
                    break;
                case 68:
                    ret = 7.7329M;
                    break;
                case 69:
                    ret = 7.5362M;
                    break;
                case 70:
                    ret = 7.3250M;
                    break;
                case 71:
                    ret = 7.1004M;
                    break;
                case 72:
                    ret = 6.8632M;
                    break;
                case 73:
                    ret = 6.6140M;
                    break;
                case 74:
                    ret = 6.3531M;
                    break;
                case 75:
                    ret = 6.0805M;
                    break;
                case 76:
                    ret = 5.7959M;
                    break;
                case 77:
                    ret = 5.5473M;
                    break;
                case 78:
                    ret = 5.2935M;
                    break;
                case 79:
                    ret = 5.0337M;
                    break;
                case 80:
                    ret = 4.7666M;
                    break;
                case 81:
                    ret = 4.4903M;
                    break;
                case 82:
                    ret = 4.3071M;
                    break;
                case 83:
                    ret = 4.1288M;
                    break;
                case 84:
                    ret = 3.9556M;
                    break;
                case 85:
                    ret = 3.7874M;
                    break;
                case 86:
                    ret = 3.6245M;
                    break;
                case 87:
                    ret = 3.4668M;
                    break;
                case 88:
                    ret = 3.3144M;
                    break;
                case 89:
                    ret = 3.1671M;
                    break;
                case 90:
                    ret = 3.0250M;
                    break;
                case 91:
                    ret = 2.8879M;
                    break;
                case 92:
                    ret = 2.7558M;
                    break;
                case 93:
                    ret = 2.6285M;
                    break;
                case 94:
                    ret = 2.5060M;
                    break;
                case 95:
                    ret = 2.3882M;
                    break;
                case 96:
                    ret = 2.2748M;
                    break;
                case 97:
                    ret = 2.1658M;
                    break;
                case 98:
                    ret = 2.0610M;
                    break;
                case 99:
                    ret = 1.9603M;
                    break;
                case 100:
                    ret = 1.8635M;
                    break;
                case 101:
                    ret = 1.7705M;
                    break;
                case 102:
                    ret = 1.6812M;
                    break;
                case 103:
                    ret = 1.5954M;
                    break;
                case 104:
                    ret = 1.5130M;
                    break;
                case 105:
                    ret = 1.4338M;
                    break;
                case 106:
                    ret = 1.3577M;
                    break;
                case 107:
                    ret = 1.2846M;
                    break;
                case 108:
                    ret = 1.2144M;
                    break;
                case 109:
                    ret = 1.1468M;
                    break;
                case 110:
                    ret = 1.0817M;
                    break;
                case 111:
                    ret = 1.0188M;
                    break;
                case 112:
                    ret = 0.9578M;
                    break;
                case 113:
                    ret = 0.8979M;
                    break;
                case 114:
                    ret = 0.8376M;
                    break;
                case 115:
                    ret = 0.7736M;
                    break;
                case 116:
                    ret = 0.6980M;
                    break;
                case 117:
                    ret = 0.5914M;
                    break;
                case 118:
                    ret = 0.4037M;
                    break;
            }
            // Ages above 118 reuse the age-118 value.
            if (age >= 118)
            {
                ret = 0.4037M;
            }
            return ret;
        }

        /// <summary>
        /// Table keyed by whole age from 30 to 118. Values rise as age rises. Ages below 30 give 0,
        /// and ages above 118 reuse the 118 value.
        /// </summary>
        private decimal F2Factor(int age)
        {
            decimal ret = new decimal();
            switch (age)
            {
                case 30:
                    ret = 0.0275M;
                    break;
                case 31:
                    ret = 0.0290M;
                    break;
                case 32:
                    ret = 0.0305M;
                    break;
                case 33:
                    ret = 0.0322M;
                    break;
                case 34:
                    ret = 0.0340M;
                    break;
                case 35:
                    ret = 0.0360M;
                    break;
                case 36:
                    ret = 0.0381M;
                    break;
                case 37:
                    ret = 0.0405M;
                    break;
                case 38:
                    ret = 0.0430M;
                    break;
                case 39:
                    ret = 0.0458M;
                    break;
                case 40:
                    ret = 0.0488M;
                    break;
                case 41:
                    ret = 0.0521M;
                    break;
                case 42:
                    ret = 0.0556M;
                    break;
                case 43:
                    ret = 0.0594M;
                    break;
                case 44:
                    ret = 0.0635M;
                    break;
                case 45:
                    ret = 0.0679M;
                    break;
                case 46:
                    ret = 0.0726M;
                    break;
                case 47:
                    ret = 0.0775M;
                    break;
                case 48:
                    ret = 0.0828M;
                    break;
                case 49:
                    ret = 0.0885M;
                    break;
                case 50:
                    ret = 0.0944M;
                    break;
                case 51:
                    ret = 0.1008M;
                    break;
                case 52:
                    ret = 0.1076M;
                    break;
                case 53:
                    ret = 0.1148M;
                    break;
                case 54:
                    ret = 0.1225M;
                    break;
                case 55:
                    ret = 0.1306M;
                    break;
                case 56:
                    ret = 0.1391M;
                    break;
                case 57:
                    ret = 0.1481M;
                    break;
                case 58:
                    ret = 0.1575M;
                    break;
                case 59:
                    ret = 0.1673M;
                    break;
                case 60:
                    ret = 0.1775M;
                    break;
                case 61:
                    ret = 0.1881M;
                    break;
                case 62:
                    ret = 0.1986M;
                    break;
                case 63:
                    ret = 0.2097M;
                    break;
                case 64:
                    ret = 0.2214M;
                    break;
                case 65:
                    ret = 0.2337M;
                    break;
                case 66:
                    ret = 0.2466M;
                    break;
                case 67:
                    ret = 0.2602M;
                    break;
                case 68:
                    ret = 0.2753M;
                    break;
                case 69:
                    ret = 0.2916M;
                    break;
                case 70:
                    ret = 0.3091M;
                    break;
                case 71:
                    ret = 0.3277M;
                    break;
                case 72:
                    ret = 0.3474M;
                    break;
                case 73:
                    ret = 0.3681M;
                    break;
                case 74:
                    ret = 0.3898M;
                    break;
                case 75:
                    ret = 0.4124M;
                    break;
                case 76:
                    ret = 0.4360M;
                    break;
                case 77:
                    ret = 0.4566M;
                    break;
                case 78:
                    ret = 0.4777M;
                    break;
                case 79:
                    ret = 0.4993M;
                    break;
                case 80:
                    ret = 0.5214M;
                    break;
                case 81:
                    ret = 0.5444M;
                    break;
                case 82:
                    ret = 0.5596M;
                    break;
                case 83:
                    ret = 0.5744M;
                    break;
                case 84:
                    ret = 0.5887M;
                    break;
                case 85:
                    ret = 0.6027M;
                    break;
                case 86:
                    ret = 0.6162M;
                    break;
                case 87:
                    ret = 0.6293M;
                    break;
                case 88:
                    ret = 0.6420M;
                    break;
                case 89:
                    ret = 0.6542M;
                    break;
                case 90:
                    ret = 0.6660M;
                    break;
                case 91:
                    ret = 0.6773M;
                    break;
                case 92:
                    ret = 0.6883M;
                    break;
                case 93:
                    ret = 0.6989M;
                    break;
                case 94:
                    ret = 0.7090M;
                    break;
                case 95:
                    ret = 0.7188M;
                    break;
                case 96:
                    ret = 0.7282M;
                    break;
                case 97:
                    ret = 0.7373M;
                    break;
                case 98:
                    ret = 0.7460M;
                    break;
                case 99:
                    ret = 0.7543M;
                    break;
                case 100:
                    ret = 0.7624M;
                    break;
                case 101:
                    ret = 0.7701M;
                    break;
                case 102:
                    ret = 0.7775M;
                    break;
                case 103:
                    ret = 0.7846M;
                    break;
                case 104:
                    ret = 0.7914M;
                    break;
                case 105:
                    ret = 0.7980M;
                    break;
                case 106:
                    ret = 0.8043M;
                    break;
                case 107:
                    ret = 0.8104M;
                    break;
                case 108:
                    ret = 0.8162M;
                    break;
                case 109:
                    ret = 0.8218M;
                    break;
                case 110:
                    ret = 0.8272M;
                    break;
                case 111:
                    ret = 0.8325M;
                    break;
                case 112:
                    ret = 0.8375M;
                    break;
                case 113:
                    ret = 0.8425M;
                    break;
                case 114:
                    ret = 0.8475M;
                    break;
                case 115:
                    ret = 0.8528M;
                    break;
                case 116:
                    ret = 0.8591M;
                    break;
                case 117:
                    ret = 0.8679M;
                    break;
                case 118:
                    ret = 0.8835M;
                    break;
            }
            if (age >= 118)
            {
                ret = 0.8835M;
            }
            return ret;
        }

        /// <summary>
        /// Table keyed by outstanding deferment years from 0 to 19, giving percentages. Any value
        /// outside that range, including a negative one, gives 0, which makes the special surrender
        /// value 0.
        /// </summary>
        private decimal F3Factor(int outstandingDefermentPeriod)
        {
            decimal ret = 0;
            switch (outstandingDefermentPeriod)
            {
                case 19:
                    ret = 18.46M;
                    break;
                case 18:
                    ret = 20.13M;
                    break;
                case 17:
                    ret = 21.96M;
                    break;
                case 16:
                    ret = 23.94M;
                    break;
                case 15:
                    ret = 26.11M;
                    break;
                case 14:
                    ret = 28.47M;
                    break;
                case 13:
                    ret = 31.05M;
                    break;
                case 12:
                    ret = 33.86M;
                    break;
                case 11:
                    ret = 36.92M;
                    break;
                case 10:
                    ret = 40.27M;
                    break;
                case 9:
                    ret = 43.91M;
                    break;
                case 8:
                    ret = 47.88M;
                    break;
                case 7:
                    ret = 52.22M;
                    break;
                case 6:
                    ret = 56.94M;
                    break;
                case 5:
                    ret = 62.10M;
                    break;
                case 4:
                    ret = 67.71M;
                    break;
                case 3:
                    ret = 73.84M;
                    break;
                case 2:
                    ret = 80.53M;
                    break;
                case 1:
                    ret = 87.81M;
                    break;
                case 0:
                    ret = 95.76M;
                    break;
            }
            // Converts the percentage to a fraction. For example, 56.94 becomes 0.5694.
            return ret / 100;
        }
        /// <summary>
        /// For ReturnOfPurchasePrice and ToSpouseRPP only, after one policy year and before expiry,
        /// the loan is min(80% of SurrenderValue, 100 / interest rate × half the yearly annuity).
        /// For example, SV 9,00,000 caps at 7,20,000, while yearly annuity 90,000 at rate 10 gives
        /// 10 × 45,000 = 4,50,000, so the loan is 4,50,000.
        /// </summary>
        public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long loan = 0;
            bool allowLoan = false;
            if (LoanAllowed(policyDetail, calculationOn) && (calculationOn < PolicyExpiryDate(policyDetail)))
            {
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice
                    || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                {
                    allowLoan = true;
                }
            }

            if (allowLoan)
            {
                decimal netIntallment = Annuity(policyDetail, calculationOn, false);
                long sv = SurrenderValue(policyDetail, calculationOn);
                decimal aplAtRateOfInterest = (long)(100 / LoanInterestRate(policyDetail, calculationOn) * (Helpers.Helper.AnnualPremium(netIntallment, policyDetail.AnnuityMode) / 2));
                loan = (long)System.Math.Round(System.Math.Min(sv * 0.80M, aplAtRateOfInterest));
            }

            return loan;
        }
        /// <summary>
        /// A joint holder is required for exactly the three spouse options, matching the joint-age
        /// checks in AnnuityRate.
        /// </summary>
        public override bool IsJointHolderRequired(PolicyDetail policyDetail)
        {
            return policyDetail.AnnuityOption == AnnuityOption.ToSpouse50
                || policyDetail.AnnuityOption == AnnuityOption.ToSpouse100
                || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP;
        }

        public override decimal AnnuityPurchasePriceForInterest(PolicyDetail policyDetail)
        {
            // Adds the guaranteed additions accrued up to MaturityDate, which is the
            // full-deferment total. For example, 10,00,000 + 8,64,000 = 18,64,000.
            return policyDetail.Sa + GaAmount(policyDetail, policyDetail.MaturityDate, false);
        }

        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var ret = base.Term(policyDetail);

            // For policies with a Doc on or after the cutoff, term 0 (immediate) is dropped.
            // Remove takes the value 0, not index 0, and it changes the list that base.Term
            // returned.
            if (policyDetail.Doc >= new DateTime(2020, 8, 25) && ret.IndexOf(0) > -1)
            {
                ret.Remove(0);
            }

            return ret;
        }

        public override DateTime EndDate
        {
            get
            {
                return new DateTime(2020, 10, 20);
            }
        }
    }
}
