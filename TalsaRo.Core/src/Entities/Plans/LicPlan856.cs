/*
 * Defines a single-premium annuity plan with a fixed ten-year term, and a validator for its
 * policies. The sum assured equals the purchase price, and the annuity mode (yearly, half-yearly,
 * quarterly or monthly) selects the minimum and maximum sum assured and the annuity rate. Loan,
 * survival and risk-cover amounts are all derived from the purchase price. Maturity2Sa and
 * AnnuityRateIncludingLargeSaRebate work backwards from an annuity amount to a sum assured. To do
 * so they temporarily overwrite PolicyDetail.Sa on the caller's object and restore it in a finally
 * block. The validator repeats the plan's limits as rules and is created lazily through the
 * Validator property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Repositories;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan856 : LicAnnuityPlan
    {
        /// <summary>
        /// Cached validator, created on first access to Validator and reused after that.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;

        /// <summary>
        /// The only annuity option offered; the validator rejects any option whose IndexOf in this
        /// list is negative.
        /// </summary>
        private readonly IList<AnnuityOption> _annuityOptions = new List<AnnuityOption>
                                                            {
                                                                AnnuityOption.ReturnOfPurchasePrice
                                                            };
        /// <summary>
        /// The annuity payout modes accepted by the validator; MinSa, MaxSa and AnnuityRate also
        /// give non-zero values only for these four.
        /// </summary>
        private readonly IList<Mode> _annuityModes = new List<Mode>
                                                    {
                                                        TalsaRo.Core.Mode.Yly,
                                                        TalsaRo.Core.Mode.Hly,
                                                        TalsaRo.Core.Mode.Qly,
                                                        TalsaRo.Core.Mode.Mly
                                                    };

        public LicPlan856(IBasicPremiumService basicPremiumService, IBonusService bonusService,
            IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService, IBasicAnnuityService basicAnnuityService) :
                base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService,
                surrenderGsvBonusService)
        {
        }

        public override int Id => 856;
        public override string No => "856";
        public override string Name => "Pradhan Mantri Vaya Vandana Yojana";
        public override DateTime StartDate => new DateTime(2020, 5, 26);
        public override bool NearBirthday => false;
        public override int MinEntryAge => 60;
        public override int MaxEntryAge => 999;
        /// <summary>
        /// Premium rates are looked up under the plan's own Id, so this stays in step with Id.
        /// </summary>
        public override int PremiumRateType => Id;



        /// <summary>
        /// The minimum and maximum term are both 10, so the term is fixed; Ppt and the validator
        /// rely on this.
        /// </summary>
        public override int MinTerm()
        {
            return 10;
        }
        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 10;
        }
        /// <summary>
        /// Gives the lowest allowed sum assured for each annuity mode. Any other mode returns 0.
        /// The validator's minimum-premium message repeats these figures, so both must be changed
        /// together.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail)
        {
            if(policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                return 156658;
            if(policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                return 159574;
            if(policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                return 161074;
            if(policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                return 162162;
            return 0;
        }
        /// <summary>
        /// Gives the highest allowed sum assured for each annuity mode. Any other mode returns 0,
        /// so PremiumRate treats any positive Sa as out of range. The validator's maximum-premium
        /// message repeats these figures.
        /// </summary>
        public override int MaxSa(PolicyDetail policyDetail)
        {
            if(policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                return 1449086;
            if(policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                return 1476064;
            if(policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                return 1489933;
            if(policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                return 1500000;
            return 0;
        }
        public override int MaturityAge()
        {
            return 999;
        }
        protected override string BonusType => string.Empty;
        protected override string FabType => string.Empty;
        /// <summary>
        /// Premium is paid once, whatever paying term is asked for.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> { TalsaRo.Core.Mode.Single };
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
        /// A loan is allowed from the third anniversary of Doc up to, but not on, the maturity
        /// date; for a Doc of 1 June 2020, loans open on 1 June 2023.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allow = false;
            if (calculationOn >= policyDetail.Doc.AddYears(3) && calculationOn < policyDetail.MaturityDate)
                allow = true;

            return allow;
        }

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }
        /// <summary>
        /// Null-coalescing assignment creates the validator once and then returns the same
        /// instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan856Validator());
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            // Reuses the shared maturity-breakup and commission helpers that are keyed to plan
            // 842.
            return Helpers.MaturityBreakup.Plan842(this, policyDetail);
        }
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord {Field = Field.Holder, Required = true},
                new RequiredFieldRecord {Field = Field.Sa, Required = true},
            };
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
            // No back-dating is suggested; the commencement date is returned unchanged.
            return  policyDetail.Doc;
        }
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }
        /// <summary>
        /// Offers a paying term of 1 only when the term reaches the minimum of 10 and age plus term
        /// stays within the maturity age of 999; otherwise the list is empty.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppt = new List<int>();
            if (MinTerm() <= term && age + term <= MaturityAge())
                ppt.Add(1);
            return ppt;
        }
        public override IList<AnnuityOption> AnnuityOptions => _annuityOptions;
        public override IList<Mode> AnnuityModes => _annuityModes;
        /// <summary>
        /// Converts the premium without tax into a sum assured, then reports the premium as it was
        /// passed in, so newPremium never shows the tax-stripped amount. A zero premium returns 0
        /// at once.
        /// </summary>
        public override long PremiumWithTax2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = default(decimal);
            var sa = 0L;
            if (premium == decimal.Zero) return 0L;
            var premiumWithoutSt = PremiumWithTax2Premium(policyDetail, policyDetail.Doc, premium);
            sa = Premium2Sa(policyDetail, premiumWithoutSt, out newPremium);
            newPremium = premium;
            return sa;
        }

        /// <summary>
        /// Sum assured equals the purchase price with its fraction dropped; for example, 156658.75
        /// gives 156658.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long) premium;
        }
        protected override decimal AnnuityLargeSaRebate(PolicyDetail policyDetail)
        {
            return decimal.Zero;
        }

        /// <summary>
        /// Annuity rate for each annuity mode. Any other mode gives 0, which makes Maturity2Sa
        /// return 0 and leaves AnnuityRateIncludingLargeSaRebate at 0.
        /// </summary>
        public override decimal AnnuityRate(PolicyDetail policyDetail)
        {
            if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                return 76.60M;
            if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                return 75.20M;
            if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                return 74.5M;
            if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                return 74.0M;
            return decimal.Zero;
        }
        /// <summary>
        /// A null policy yields 0. Otherwise the flat rate of 1000 applies only while Sa is within
        /// the mode's limits and the age counted from Doc, plus one, does not exceed Ppt. With Ppt
        /// 1, that means only while the computed age is 0.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var rate = 0.00M;
            if(policyDetail!=null)
            {
                if(Helper.Age(false,policyDetail.Doc, calculationOn)+1 > policyDetail.Ppt || policyDetail.Sa < MinSa(policyDetail) || 
                    policyDetail.Sa > MaxSa(policyDetail))
                    return decimal.Zero;
                rate = 1000.00M;
            }
            return rate;
        }

        /// <summary>
        /// Cover equals the purchase price from Doc inclusive until the maturity date exclusive,
        /// computed through the policy's own Plan, and is zero outside that window.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var sa = 0L;
            if (calculationOn >= policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
                sa = policyDetail.Plan.AnnuityPurchasePrice(policyDetail);
            return sa;
        }
        /// <summary>
        /// Works backwards from a target annuity instalment to a sum assured. It gets the purchase
        /// price for an Sa of 1000, scales it, rounds to SaMultipleOf (1 here) and raises the
        /// result to at least MinSa. It then fills newMaturity with the annuity that sum actually
        /// pays. If the rate is not positive, both outputs stay 0.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            var sa = 0L;
            newMaturity = 0L;
            var annuityRate = AnnuityRateIncludingLargeSaRebate(policyDetail, maturity);
            if (annuityRate > decimal.Zero)
            {
                var annualPremium = (decimal) Helper.AnnualPremium(maturity, policyDetail.AnnuityMode);
                var annuityPurchsePriceOneRupee = (long) Math.Round(1000M / annuityRate*annualPremium, 0);

                // Sa is overwritten on the caller's object for the trial calculations, so the
                // finally block must put it back even if a call throws.
                var oldSa = policyDetail.Sa;
                try
                {
                    policyDetail.Sa = 1000L;
                    var annuityPurchasePriceOneThousand =
                        AnnuityPurchasePrice(policyDetail);

                    sa = 1000L / annuityPurchasePriceOneThousand *
                         annuityPurchsePriceOneRupee;

                    var multipleOf = SaMultipleOf(policyDetail);
                    sa = (long)(Math.Round(sa / (decimal)multipleOf, 0) * multipleOf);
                    sa = Math.Max(MinSa(policyDetail), sa);
                    policyDetail.Sa = sa;
                    newMaturity = (long) Annuity(policyDetail, policyDetail.AnnuityStartDate, false);
                }
                finally
                {
                    policyDetail.Sa = oldSa;
                }
            }

            return sa;
        }
        /// <summary>
        /// Finds the annuity rate plus any large-sum rebate by fixed-point iteration. It sets a
        /// trial Sa from the current rate, reads the rebate, and repeats until the rebate stops
        /// changing; after 10 rounds it throws. Because AnnuityLargeSaRebate is 0 here, the loop
        /// never runs and the result equals AnnuityRate. Derived classes can override this method.
        /// </summary>
        protected virtual decimal AnnuityRateIncludingLargeSaRebate(PolicyDetail policyDetail, decimal annuity)
        {
            var rate = 0.00M;
            
            var annuityRate = AnnuityRate(policyDetail);
            var annualPremium = (decimal) Helper.AnnualPremium(annuity, policyDetail.AnnuityMode);

            if (annuityRate != decimal.Zero && annualPremium != decimal.Zero)
            {
                var annuityPurchsePriceOneRupee = (long) (1000M/annuityRate*annualPremium);

                var annuityPurchasePriceOneThousand = 0L;
                // Trial sums are written into policyDetail.Sa, so the original value is restored
                // in finally.
                var oldSa = policyDetail.Sa;
                try
                {
                    policyDetail.Sa = 1000L;
                    annuityPurchasePriceOneThousand = AnnuityPurchasePrice(policyDetail);

                    annuityPurchasePriceOneThousand = 1000L/annuityPurchasePriceOneThousand*annuityPurchsePriceOneRupee;
                    policyDetail.Sa = annuityPurchasePriceOneThousand;
                    var largeSaRebate = AnnuityLargeSaRebate(policyDetail);
                    var oldLargeSaRebate = 0M;
                    const int maxAttampt = 10;
                    var currentAttampt = 0;
                    // Both rebates start equal when the first rebate is 0, so the loop is entered
                    // only when a rebate applies.
                    while (largeSaRebate != oldLargeSaRebate)
                    {
                        currentAttampt++;
                        if (currentAttampt > maxAttampt)
                            throw new InvalidOperationException(
                                "Nested Loop While Annuity Reverse calculation of Large Sum Rebate");
                        annuityPurchasePriceOneThousand =
                            (long)Math.Round(1000M / (annuityRate + largeSaRebate) * annualPremium);
                        oldLargeSaRebate = largeSaRebate;
                        policyDetail.Sa = annuityPurchasePriceOneThousand;
                        largeSaRebate = AnnuityLargeSaRebate(policyDetail);
                    }
                    rate = annuityRate + largeSaRebate;
                }
                finally
                {
                    policyDetail.Sa = oldSa;
                }
                
            }

            return rate;
        }
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Government of India Pension Scheme with 7.66p.a. assured return",
                "Available only for three year",
                "Scheme only for citizens aged 60 years or above",
                "Single Premium Payment to be made once in the beginning.",
                "Option to Receive Pension in Yly / Hly / Qly / Mly Mode.",
                "Pension is available for 10 years",
                "On Maturity Purchase Price along with final pension installment will be paid"

            };
        }
        public override string HighlightsImage => "retirestate.png";
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return decimal.Zero;
        }

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }
        /// <summary>
        /// On the maturity date this returns the purchase price plus the last annuity instalment.
        /// Strictly between Doc and maturity, it steps from AnnuityStartDate by the mode's month
        /// interval and returns one instalment only when calculationOn falls exactly on a payment
        /// date. Any other date yields 0.
        /// </summary>
        public override long SurvivalAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var sa = 0L;
            if (calculationOn == policyDetail.MaturityDate)
            {
                sa = AnnuityPurchasePrice(policyDetail);
                sa += (int)Annuity(policyDetail, calculationOn, false);
            }
            else if (calculationOn > policyDetail.Doc && calculationOn < policyDetail.MaturityDate)
            {
                for (var date = policyDetail.AnnuityStartDate; date <= calculationOn; date = date.AddMonths(Helper.MonthsInMode(policyDetail.AnnuityMode)))
                {
                    if (date == calculationOn)
                    {
                        sa = (int)Annuity(policyDetail, calculationOn, false);
                        break;
                    }
                }
            }
            return sa;
        }
        
        /// <summary>
        /// The first instalment falls one mode interval after Doc, and a null policy gives
        /// DateTime.MinValue; the loop in SurvivalAmount starts from this date.
        /// </summary>
        public override DateTime AnnuityStartDate(PolicyDetail policyDetail)
        {
            return policyDetail != null
                ? policyDetail.Doc.AddMonths(Helper.MonthsInMode(policyDetail.AnnuityMode))
                    : DateTime.MinValue;
        }
        /// <summary>
        /// Annuity payments run until maturity, matching the final instalment that SurvivalAmount
        /// adds on the maturity date.
        /// </summary>
        protected override DateTime AnnuityEndDate(PolicyDetail policyDetail)
        {
            return policyDetail.MaturityDate;
        }


        /// <summary>
        /// The surrender-value window is from Doc inclusive to maturity exclusive.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var allow = false;
            if (calculationOn < policyDetail.MaturityDate && calculationOn >= policyDetail.Doc)
                allow = true;
            return allow;
        }
        protected override long GsvCalculation(PolicyDetail policyDetail, DateTime calculationOn, bool includeFractionYear)
        {
            return 0;
        }
        /// <summary>
        /// The loan is 75 percent of the purchase price, rounded to a whole amount, and only within
        /// the LoanAllowed window; for example, 200000 gives 150000. Outside the window it is 0.
        /// </summary>
        public override long LoanAmount(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal amount = 0.0M;
            if (LoanAllowed(policyDetail, calculationOn))
            {
                amount = AnnuityPurchasePrice(policyDetail);
                amount = Math.Round(amount*LoanFactor(policyDetail, calculationOn));
            }
            return (long) amount;
        }
        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail)
        {
            return policyDetail.MaturityDate;
        }
    }

    /// <summary>
    /// Validation rules for policies under this plan, keyed by name. Each rule pairs a predicate
    /// with a message and the field it concerns.
    /// </summary>
    public class LicPlan856Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan856Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Plan"));
            // Age is taken as of the last birthday, consistent with NearBirthday being false.
            AddValidation("AgeMoreThan60Years", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 60), "Minimum Age must be 60 years last birthday", "HolederDob"));
            AddValidation("TermMustBeTen", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term == 10), "Term must be 10", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == 1), "PPT must be 1", "Ppt"));
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Mode == Core.Mode.Single), "Selected Mode not allowed under this plan", "Mode"));
            // These two rules check Sa against the plan's per-mode limits, because Sa here equals
            // the premium without tax.
            AddValidation("PremiumWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x)), "Minimum Premium / NCO without S.Tax should be 1,56,658 (Yly), 1,59,574(Hly), 1,61,074(Qly), 1,62,162(Mly)", "Premium"));
            AddValidation("MaxPremiumAllowedOld", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa <= x.Plan.MaxSa(x)), "Maximum Premium / NCO without S.Tax 14,49,086 (Yly), 14,76,064 (Hly), 14,89,933 (Qly), 15,00,000 (Mly)", "Premium"));
            // Both annuity rules rely on IndexOf, so a value missing from the plan's lists fails
            // validation.
            AddValidation("AnnuityOptionMustBeEntered", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.AnnuityOptions.IndexOf(x.AnnuityOption) >= 0), "AnnuityOption must be enetered", "AnnuityOption"));
            AddValidation("AnnuityModeMustBeEntered", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.AnnuityModes.IndexOf(x.AnnuityMode) >= 0), "AnnuityMode must be enetered", "AnnuityMode"));
        }
    }
}
