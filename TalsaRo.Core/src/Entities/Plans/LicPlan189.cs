/*
 * Sets up a single-premium immediate annuity plan and the validator for its policies. The plan
 * returns fixed limits and zero values for features it does not have: loans, riders, mode and Sa
 * rebates, and bonus commission. The sum assured is the premium without tax, and annuities are
 * priced from IBasicAnnuityService rates plus a large-amount rebate. That rebate is read from
 * tables keyed by Doc, Sa band and annuity mode. Reverse calculations from a wanted annuity
 * overwrite policyDetail.Sa to try prices and put it back in finally blocks. The validator is
 * built once and cached. It checks Doc, age, term, PPT, mode, minimum amount and the annuity
 * choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan189 : LicAnnuityPlan
    {
        /// <summary>
        /// Stays null until Validator is first read, then holds the one validator this plan
        /// instance reuses.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        /// <summary>
        /// Set in the constructor and read only by AnnuityRate to fetch base annuity rates; the
        /// base constructor does not take this service.
        /// </summary>
        private IBasicAnnuityService _basicAnnuityService;
        /// <summary>
        /// The annuity options this plan accepts. AnnuityOptions returns this same list, and the
        /// validator tests membership with IndexOf, so an option missing here fails validation. Two
        /// entries, ReturnOfPurchasePrice and ToSpouseRPP, are the ones that make RiskCover
        /// non-zero.
        /// </summary>
        private IList<AnnuityOption> _annuityOptions = new List<AnnuityOption>()
        {
            AnnuityOption.ReturnOfPurchasePrice,AnnuityOption.ForLife,AnnuityOption.For5,AnnuityOption.For10,AnnuityOption.For15,
            AnnuityOption.For20,AnnuityOption.Increasing3Percent,AnnuityOption.ToSpouse50,AnnuityOption.ToSpouse100,AnnuityOption.ToSpouseRPP
        };

        /// <summary>
        /// Payout frequencies for the annuity, separate from the premium mode, which is always
        /// Single. A mode outside this list fails validation and also gets no large-amount rebate.
        /// </summary>
        private IList<Mode> _annuityModes = new List<Mode>()
        {
            TalsaRo.Core.Mode.Yly,TalsaRo.Core.Mode.Hly,TalsaRo.Core.Mode.Qly,TalsaRo.Core.Mode.Mly
        };

        public LicPlan189(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService, ISurrenderService surrenderService, IRiderService riderService, ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService, IBasicAnnuityService basicAnnuityService) : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            _basicAnnuityService = basicAnnuityService;
        }

        public override int Id => 189;
        public override string No => "189";
        public override string Name => "Jeevan Akshay VI";

        public override DateTime StartDate => new DateTime(2012, 5, 16);
        public override bool NearBirthday => false;

        public override int MinEntryAge => 30;
        public override int MaxEntryAge => 100;


        /// <summary>
        /// Term is always zero because the annuity starts at once. Ppt and the validator both
        /// depend on a term of 0.
        /// </summary>
        public override int MinTerm() => 0;

        public override int MaxTerm(PolicyDetail policyDetail) => 0;

        /// <summary>
        /// Floor for the sum assured. Maturity2Sa lifts reverse-calculated Sa up to it, and the
        /// validator checks the same 100000.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail) => 100000;

        public override int MaxSa(PolicyDetail policyDetail) => int.MaxValue;

        public override int MaturityAge() => 100;

        protected override string BonusType => String.Empty;
        protected override string FabType => String.Empty;
        public override int PremiumRateType => Id;

        /// <summary>
        /// The premium mode is Single whatever ppt is passed; the validator rejects every other
        /// mode.
        /// </summary>
        public override IList<Mode> Mode(int ppt) => new List<Mode>() { TalsaRo.Core.Mode.Single };
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
            => Helpers.ServiceTax.Plan189(policyDetail, dueDate, calculationOn);

        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn) => 0m;

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn) => 0m;

        /// <summary>
        /// A multiple of 1 means the rounding step in Maturity2Sa leaves Sa unchanged.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail) => 1;

        protected override string SurrenderTable => "";
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn) => false;

        protected override IList<RiderApplicable> GetRiders() => new List<RiderApplicable>();

        public override EntityValidatorBase<PolicyDetail> Validator
        {
            // Built on first access and cached in _validator, so repeated validations reuse the
            // same rule set.
            get { return _validator ?? (_validator = new LicPlan189Validator()); }
        }

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
            => Helpers.MaturityBreakup.Endowment(this, policyDetail);
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>()
            {
                new RequiredFieldRecord() {Field = Field.Holder, Required = true},
                new RequiredFieldRecord() {Field = Field.Sa, Required = true}
            };
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
            => Helpers.Commission.SinglePremium(policyDetail, calculationOn);

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
            => 0m;

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn) => 0m;

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
            => policyDetail.Doc;

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
            => BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        /// <summary>
        /// Offers one premium-paying term of 1 when the term fits the plan limits, and none
        /// otherwise. Example: age 70, term 0 gives 0 &lt;= 0 and 70 + 0 &lt;= 100, so [1]; age 101
        /// gives an empty list. accumulationTerm and survivalBenefitOption are not used.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
            {   
                ppts.Add(1);
            }
            return ppts;
        }
        public override IList<AnnuityOption> AnnuityOptions => _annuityOptions;

        public override IList<Mode> AnnuityModes => _annuityModes;

        /// <summary>
        /// Turns a tax-inclusive single premium into Sa. PremiumWithTax2Premium removes tax as at
        /// Doc, then Premium2Sa drops the fraction. The newPremium returned is the original
        /// tax-inclusive figure, which replaces the value Premium2Sa set. A zero premium returns Sa
        /// 0 and newPremium 0 without any tax step.
        /// </summary>
        public override long PremiumWithTax2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = 0m;
            var sa = (long)0;
            if (premium == 0m)
            {
                return 0;
            }

            var policyWithoutTax = PremiumWithTax2Premium(policyDetail, policyDetail.Doc, premium);
            sa = Premium2Sa(policyDetail, policyWithoutTax, out newPremium);
            newPremium = premium;
            return sa;
        }

        /// <summary>
        /// The sum assured equals the premium, with the fraction cut off by the long cast, while
        /// newPremium keeps the unrounded input. Example: 150000.75 gives Sa 150000 and newPremium
        /// 150000.75.
        /// </summary>
        public override long Premium2Sa(PolicyDetail policyDetail, decimal premium, out decimal newPremium)
        {
            newPremium = premium;
            return (long)premium;
        }
        /// <summary>
        /// Picks the extra rate added to the base annuity rate for larger amounts, by Doc, Sa band
        /// and annuity mode. Each band includes its lower bound and excludes its upper one. Example
        /// with a later Doc: Sa 600000 and Mly give 3.5, while Sa 200000 gives 0. Sa of zero or
        /// below, or a mode other than the four payout modes, leaves the result at 0.
        /// </summary>
        protected override decimal AnnuityLargeSaRebate(PolicyDetail policyDetail)
        {
            var rebateRate = 0m;
            // Docs up to this date use the older table, with breakpoints at 150000, 300000 and
            // 500000. Later Docs use breakpoints at 250000, 500000, 750000 and 1000000.
            if (policyDetail.Doc <= new DateTime(2012,5,15))
            {
                if (policyDetail.Sa > 0 && policyDetail.Sa < 150000)
                {
                    rebateRate = 0m;
                }
                else if (policyDetail.Sa >= 150000 && policyDetail.Sa < 300000)
                {
                    if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                    {
                        rebateRate = 3m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                    {
                        rebateRate = 2.5m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                    {
                        rebateRate = 2.5m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                    {
                        rebateRate = 2m;
                    }
                }
                else if (policyDetail.Sa >= 300000 && policyDetail.Sa < 500000)
                {
                    if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                    {
                        rebateRate = 3.75m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                    {
                        rebateRate = 3.5m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                    {
                        rebateRate = 3.5m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                    {
                        rebateRate = 3.25m;
                    }
                }
                else if (policyDetail.Sa >= 500000)
                {
                    if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                    {
                        rebateRate = 4m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                    {
                        rebateRate = 3.75m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                    {
                        rebateRate = 3.75m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                    {
                        rebateRate = 3.5m;
                    }
                }

            }
            else
            {
                if (policyDetail.Sa > 0 && policyDetail.Sa < 250000)
                {
                    rebateRate = 0m;
                }
                else if (policyDetail.Sa >= 250000 && policyDetail.Sa < 500000)
                {
                    if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                    {
                        rebateRate = 3.75m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                    {
                        rebateRate = 3.45m;
                    }                    
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                    {
                        rebateRate = 3.35m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                    {
                        rebateRate = 2.9m;
                    }
                }
                else if (policyDetail.Sa >= 500000 && policyDetail.Sa < 750000)
                {
                    if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                    {
                        rebateRate = 4m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                    {
                        rebateRate = 3.7m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                    {
                        rebateRate = 3.6m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                    {
                        rebateRate = 3.5m;
                    }
                }
                else if (policyDetail.Sa >= 750000 && policyDetail.Sa < 1000000)
                {
                    if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                    {
                        rebateRate = 4.3m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                    {
                        rebateRate = 4.0m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                    {
                        rebateRate = 3.9m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                    {
                        rebateRate = 3.8m;
                    }
                }
                else if (policyDetail.Sa >= 1000000)
                {
                    if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Yly)
                    {
                        rebateRate = 4.35m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Hly)
                    {
                        rebateRate = 4.05m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Qly)
                    {
                        rebateRate = 3.95m;
                    }
                    else if (policyDetail.AnnuityMode == TalsaRo.Core.Mode.Mly)
                    {
                        rebateRate = 3.9m;
                    }
                }
            }
            return rebateRate;
        }

        /// <summary>
        /// Fetches the base rate for this plan Id, annuity option, holder age, joint holder age and
        /// annuity mode; the last argument is fixed at 0. Age is measured at MaturityDate with
        /// NearBirthday false. The large-amount rebate is not included here;
        /// AnnuityRateIncludingLargeSaRebate adds it.
        /// </summary>
        public override decimal AnnuityRate(PolicyDetail policyDetail)
        {
            var age = Helpers.Helper.Age(NearBirthday,policyDetail.Holder.Dob,policyDetail.MaturityDate);
            return _basicAnnuityService.BasicAnnuity(Id,policyDetail.AnnuityOption,age,policyDetail.JointHolderAge,
                policyDetail.AnnuityMode,0);
        }

        /// <summary>
        /// Gives a flat rate of 1000 while the policy is inside its premium-paying term. It gives 0
        /// once that term has passed, and also when policyDetail is null.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var premiumRate = 0m;
            if (policyDetail != null)
            {
                // Example with Ppt 1: if Helper.Age from Doc to calculationOn is 0, then 0 + 1 > 1
                // is false and the rate is 1000. At 1 or more the test is true and the rate is 0,
                // so only the first year is charged.
                if (Helpers.Helper.Age(false, policyDetail.Doc, calculationOn) + 1 > policyDetail.Ppt)
                {
                    return 0m;
                }
               premiumRate = 1000  ;
            }
            
            return premiumRate;
        }

        /// <summary>
        /// Cover is non-zero only from MaturityDate through AnnuityEndDate, both included, and only
        /// for the two return-of-purchase-price options. In that case it is the purchase price that
        /// policyDetail.Plan gives. Every other case returns 0.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var riskCover = (long)0;
            if (calculationOn >= policyDetail.MaturityDate && calculationOn <= AnnuityEndDate(policyDetail))
            {   
                if (policyDetail.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice || policyDetail.AnnuityOption == AnnuityOption.ToSpouseRPP)
                {
                    riskCover = policyDetail.Plan.AnnuityPurchasePrice(policyDetail);
                }
            }

            return riskCover;
        }

        /// <summary>
        /// Works back from a wanted annuity instalment, passed in as maturity, to a sum assured. It
        /// gets the rate including the large-amount rebate and returns Sa 0 and newMaturity 0 when
        /// that rate is zero. Otherwise it annualises the instalment by mode and scales it by the
        /// price per 1000 Sa. Then it rounds to SaMultipleOf, lifts the result to MinSa, and reruns
        /// Annuity at that Sa so newMaturity is the instalment actually payable.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            long sa = 0;
            newMaturity = 0;

            var annuityRebateRate = AnnuityRateIncludingLargeSaRebate(policyDetail, maturity);
            if (annuityRebateRate > 0m)
            {
                var annualPremium = (decimal)Helpers.Helper.AnnualPremium(maturity, policyDetail.AnnuityMode);
                var newAnnuity = (long)Math.Round(1000 / annuityRebateRate * annualPremium);
                var oldSa = policyDetail.Sa;
                // Sa is overwritten to try prices; the finally block puts back the caller's Sa
                // even when pricing or Annuity throws, so only the out values change.
                try
                {
                    // Pricing at Sa 1000 gives the purchase price per 1000, used below as the
                    // scale factor.
                    policyDetail.Sa = 1000;
                    var purchasePrice = AnnuityPurchasePrice(policyDetail);

                    sa = 1000 / purchasePrice * newAnnuity;

                    //Adjust SA with sum asured multiple of
                    var saMultipleOf = (long)SaMultipleOf(policyDetail);
                    // With a multiple of 1 this keeps Sa as it is. With a multiple of 5000, for
                    // instance, 123400 / 5000 = 24.68 rounds to 25 and gives 125000.
                    sa = (long)(Math.Round((decimal)sa / saMultipleOf, 0) * saMultipleOf);

                    //Adjust to min SA
                    sa = Math.Max(MinSa(policyDetail), sa);

                    // Sa is set to the final value before calling Annuity, so newMaturity matches
                    // it. When 80000 is lifted to 100000, the instalment reported back is larger
                    // than the one asked for.
                    policyDetail.Sa = sa;

                    //Get Modified Annuity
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
        /// Returns the base rate plus the large-amount rebate that fits the Sa needed to buy the
        /// given instalment. The rebate depends on the Sa band, and the Sa depends on the rate, so
        /// the method iterates. It starts from the base rate, looks up a rebate, recomputes with
        /// rate plus rebate and repeats until the rebate stops changing. It returns 0 when the base
        /// rate or the annualised amount is zero.
        /// </summary>
        protected virtual decimal AnnuityRateIncludingLargeSaRebate(PolicyDetail policyDetail, decimal annuity)
        {
            decimal annuityRebateRate = 0;
            var annuityRate = AnnuityRate(policyDetail);
            var annualPremium = (decimal)Helpers.Helper.AnnualPremium(annuity, policyDetail.AnnuityMode);
            if (annuityRate != 0 && annualPremium != 0)
            {
                // The first estimate uses the base rate alone, and the cast drops the fraction.
                var newAnnuity = (long)(1000 / annuityRate * annualPremium);
                //Get Sum Assured
                long purchasePrice = 0;

                var oldSa = policyDetail.Sa;
                try
                {
                    policyDetail.Sa = 1000;
                    purchasePrice = AnnuityPurchasePrice(policyDetail);
                    purchasePrice = 1000 / purchasePrice * newAnnuity;
                    policyDetail.Sa = purchasePrice;
                    var largeSaRebate = AnnuityLargeSaRebate(policyDetail);
                    var prevLargeSaRebate = 0m;
                    var tryCount = 0;
                    // The loop ends when two lookups in a row give the same rebate. If the band
                    // keeps switching, for example for an amount near a breakpoint, it throws
                    // InvalidOperationException after 10 passes instead of looping forever.
                    while (largeSaRebate != prevLargeSaRebate)
                    {
                        tryCount++;
                        if (tryCount > 10)
                        {
                            throw new InvalidOperationException("Nested Loop While Annuity Reverse calculation of Large Sum Rebate");
                        }
                        newAnnuity = (long)Math.Round(1000 / (annuityRate + largeSaRebate) * annualPremium);

                        prevLargeSaRebate = largeSaRebate;

                        policyDetail.Sa = newAnnuity;
                        largeSaRebate = AnnuityLargeSaRebate(policyDetail);
                    }
                    annuityRebateRate = annuityRate + largeSaRebate;
                }
                finally
                {
                    policyDetail.Sa = oldSa;
                }

            }

            return annuityRebateRate;
        
        }
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Most Suitable especially for Retired Employees who would like to make one time investment. Also suitable for people who need regular and periodical amount without interruptions.",
                "Single Premium Payment to be made once in the beginning.",
                "Option to Receive Pension in Yly / Hly / Qly / Mly Mode.",
                "Pension is paid for life long. Various Options available to the annuitant for taking pensions."
            };
        }

        public override string HighlightsImage => "retirestate.png";

        protected override decimal SucAmount(PolicyDetail policyDetail) => 0;
        
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
            => Helpers.EarlyDeath.Annuity(policyDetail, calculationOn);

        public override DateTime EndDate => new DateTime(2019,8,26);
    }

    /// <summary>
    /// Each rule is stored under a key with a predicate, a message and a field name. Several
    /// predicates read limits through x.Plan, so PolicyDetail.Plan has to be set before validation
    /// or they throw NullReferenceException.
    /// </summary>
    public class LicPlan189Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan189Validator()
        {
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                    "Empty Doc", "Doc"));

            // Rejects a Doc earlier than the plan's StartDate.
            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate),
                    "Doc must be greater than Plan Applicable Date", "Plan"));


            // Checks the 30-year minimum on its own, separately from the plan's MinEntryAge.
            AddValidation("AgeMoreThan30Years",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 30),
                    "Minimum Age must be 30 years last birthday", "HolederDob"));
            // The lower bound comes from the plan's MinEntryAge and the upper bound from the
            // private MaxEntryAge below, not from the plan's value of 100. Example: at age 90 the
            // ForLife option fails, while ReturnOfPurchasePrice with a late enough Doc passes.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.AgeLastBirthday <= MaxEntryAge(x)),
                    "Age must be between 30 years completed and 85 years completed. In case Of Return Of Purchase Price Max Age can be <= 100 years completed",
                    "HolederDob"));
            AddValidation("TermMustBeZero",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term == 0),
                    "This is Immediate Annuity Plan where Term must be 0", "Term"));

            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == 1),
                    "PPT must be 1", "Ppt"));

            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Mode == TalsaRo.Core.Mode.Single),
                    "Selected Mode not allowed under this plan", "Mode"));

            // Checks Sa even though the message speaks of the premium. Premium2Sa makes Sa equal
            // the premium without tax, so this is the same 100000 floor as MinSa.
            AddValidation("PremiumWithinRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= 100000),
                    $"Premium / NCO without S.Tax should be >= {100000}", "Premium"));

            // IndexOf returns -1 when the chosen option is not in the plan's list, which fails the
            // rule.
            AddValidation("AnnuityOptionMustBeEntered",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x =>
                        x.Plan.AnnuityOptions.IndexOf(x.AnnuityOption) >= 0),
                    "AnnuityOption must be enetered", "AnnuityOption"));

            AddValidation("AnnuityModeMustBeEntered",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.AnnuityModes.IndexOf(x.AnnuityMode) >= 0),
                    "AnnuityMode must be enetered", "AnnuityMode"));

        }

        /// <summary>
        /// The upper entry age is 85 by default. It rises to 100 only for ReturnOfPurchasePrice on
        /// Docs from the cut-off date onward; every other option, and every earlier Doc, keeps 85.
        /// </summary>
        private int MaxEntryAge(PolicyDetail p)
        {
            var maxAge = 85;
            if (p.Doc >= new DateTime(2016,10,24))
            {
                if (p.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
                {
                    maxAge = 100;
                }
            }
            else
            {
                maxAge = 85;
            }
            return maxAge;
        }
    }
}
