/*
 * Sets up one cancer cover plan on top of the LicPlan base class. It fixes the plan's limits:
 * entry ages 20 to 65, terms 10 to 30, cover ending by age 75, and sum assured from 1,000,000 to
 * 5,000,000 in steps of 100,000. It also turns off loans, riders, surrender values and risk cover,
 * and passes tax, rebate, commission, status and early-death work to shared helpers. PremiumRate
 * picks one of 84 rate tables keyed by entry age, going through BasicRate and four per-term
 * dispatchers chosen by gender and benefit option. CancerCoverCashFlow builds yearly premium and
 * benefit rows for an early-stage or a major-stage diagnosis at a given date, with the benefit
 * sized by ApplicableSA.
 */
using System;
using System.Collections.Generic;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Each override feeds this plan's limits, rates and flags into LicPlan from fixed values or
    /// from the PolicyDetail passed in. The only instance state is the lazily built validator and
    /// the list of benefit options, so every other member gives the same answer for the same
    /// arguments. The ICancerCover members add the diagnosis cash flows and the option list on top
    /// of the base plan.
    /// </summary>
    public class LicPlan905 : LicPlan, ICancerCover
    {
        /// <summary>
        /// Holds the validator after the first read of Validator. It stays null until then, and the
        /// same instance is returned on every later read.
        /// </summary>
        private EntityValidatorBase<PolicyDetail> _validator;
        private IList<string> _highlights;
        /// <summary>
        /// Holds the benefit options that CancerCoverOptions hands out. The constructor fills it,
        /// and the method returns this same list object rather than a copy, so a caller that edits
        /// the returned list changes what later calls see.
        /// </summary>
        private IList<CancerCoverOption> _cancerCoverOptions = new List<CancerCoverOption>();

        /// <summary>
        /// Passes all eight services straight to LicPlan without keeping its own references, then
        /// fills the option list. Nothing else is set up here; the validator is created later, on
        /// first use.
        /// </summary>
        public LicPlan905(IBasicPremiumService basicPremiumService, IBonusService bonusService,
            IFabService fabService, ISurrenderService surrenderService, IRiderService riderService,
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService, ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(
                basicPremiumService, bonusService,
                fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
            // Emptying the list before adding leaves exactly two options in a fixed order, level
            // first and increasing second. Callers that show or index the options rely on that
            // order.
            _cancerCoverOptions.Clear();
            _cancerCoverOptions.Add(CancerCoverOption.LevelSumInsured);
            _cancerCoverOptions.Add(CancerCoverOption.IncreasingSumAssured);
        }

        /// <summary>
        /// Id 905 also serves as PremiumRateType below, so changing it here changes both values.
        /// </summary>
        public override int Id => 905;

        public override string No => "905";

        public override string Name => "Cancer Cover";

        /// <summary>
        /// Sets the first date the plan applies from as a fixed calendar date. The other limits
        /// below do not depend on it.
        /// </summary>
        public override DateTime StartDate => new DateTime(2017, 11, 14);

        /// <summary>
        /// The entry-age limits match the widest span the rate tables cover. The term-30 table
        /// starts at age 20 and the term-10 table ends at age 65, so no entry age inside these
        /// limits falls outside every table.
        /// </summary>
        public override int MinEntryAge => 20;

        public override int MaxEntryAge => 65;

        /// <summary>
        /// MinTerm and MaxTerm give the same 10 to 30 range that Term() loops over and that each
        /// rate dispatcher handles. A term outside that range would get a zero rate from the
        /// dispatchers.
        /// </summary>
        public override int MinTerm() => 10;

        public override int MaxTerm(PolicyDetail policyDetail) => 30;

        /// <summary>
        /// Sum assured lies between 1,000,000 and 5,000,000. With SaMultipleOf at 100,000, that
        /// leaves 41 valid amounts: 1,000,000, 1,100,000 and so on up to 5,000,000.
        /// </summary>
        public override int MinSa(PolicyDetail policyDetail) => 1000000;

        public override int MaxSa(PolicyDetail policyDetail) => 5000000;

        /// <summary>
        /// This is the age by which cover must end. Term() and Ppt() both cap entry age plus term
        /// at 75, so a 60-year-old can only take terms of 10 to 15 years.
        /// </summary>
        public override int MaturityAge() => 75;

        protected override string BonusType => string.Empty;

        protected override string FabType => string.Empty;

        public override int PremiumRateType => Id;

        /// <summary>
        /// Only yearly and half-yearly modes are offered, whatever premium paying term is passed
        /// in. MinPremium below sets their separate minimums.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode> {Core.Mode.Yly, Core.Mode.Hly};
        }

        /// <summary>
        /// Uses the full service tax rate from the shared ServiceTax helper, worked out from the
        /// due date and the calculation date.
        /// </summary>
        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ServiceTax.FullServiceTax(policyDetail, dueDate, calculationOn);
        }

        /// <summary>
        /// Takes the mode rebate from the ModeRebate.CancerCover helper instead of a calculation of
        /// its own.
        /// </summary>
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ModeRebate.CancerCover(policyDetail, calculationOn);
        }

        /// <summary>
        /// This plan gives no rebate for a larger sum assured, so every sum assured is priced at
        /// the same rate per unit.
        /// </summary>
        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return decimal.Zero;
        }

        public override int SaMultipleOf(PolicyDetail policyDetail) => 100000;

        protected override string SurrenderTable => string.Empty;

        /// <summary>
        /// Loans are refused and the loan factor is zero, matching the last highlight line, which
        /// says policy loans are not available.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn) => false;

        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn) => decimal.Zero;

        /// <summary>
        /// No riders can be attached. A new empty list is returned on each call, so a caller that
        /// adds to it changes nothing here.
        /// </summary>
        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        /// <summary>
        /// Builds LicPlan905Validator on the first read and returns the cached one afterwards, so
        /// validation state lives in a single object per plan instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => _validator ?? (_validator = new LicPlan905Validator());

        /// <summary>
        /// Returns no maturity breakup rows for this plan. The list is new on each call.
        /// </summary>
        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return new List<MaturityBreakupRecord>();
        }

        /// <summary>
        /// Marks six inputs as required: holder, holder gender, term, mode, sum assured and benefit
        /// option. Gender and option matter because BasicRate picks its rate table family by them.
        /// Term matters because both the table and the premium paying term depend on it.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>
            {
                new RequiredFieldRecord {Field = Field.Holder, Required = true},
                new RequiredFieldRecord {Field = Field.HolderGender, Required = true},
                new RequiredFieldRecord {Field = Field.Term, Required = true},
                new RequiredFieldRecord {Field = Field.Mode, Required = true},
                new RequiredFieldRecord {Field = Field.Sa, Required = true},
                new RequiredFieldRecord {Field = Field.CancerCoverOption, Required = true}
            };
        }

        /// <summary>
        /// Lists the terms offered for the holder's entry age: every term from 10 to 30 where age
        /// plus term is at least 50 and at most the maturity age of 75. Age 30 gets terms 20 to 30.
        /// Age 45 gets all 21 terms. Age 60 gets terms 10 to 15. Age 20 gets only 30. Any age above
        /// 65 gets an empty list.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var terms = new List<int>();
            for (int i = 10; i <= 30; i++)
            {
                // The lower bound of 50 is why each rate table starts at age 50 minus its term.
                // The upper bound of 75 is why each table ends at age 75 minus its term. For term
                // 20 that gives ages 30 to 55.
                if (policyDetail.Age + i >= 50 && policyDetail.Age + i <= MaturityAge())
                {
                    terms.Add(i);
                }
            }

            return terms;
        }

        /// <summary>
        /// Offers one premium paying term, equal to the policy term, or none when the term is below
        /// 10 or runs past age 75. Age 40 with term 20 gives [20]. Age 60 with term 20 gives an
        /// empty list, because 80 is more than 75. The accumulation term and the survival option
        /// play no part here.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm,
            SurvivalBenefitOption survivalBenefitOption)
        {
            var ppts = new List<int>();
            if (MinTerm() <= term && (age + term) <= MaturityAge())
            {
                ppts.Add(term);
            }
            return ppts;
        }

        /// <summary>
        /// Takes the commission rate from the shared Commission.Rate2575 helper, based on the
        /// policy and calculation date.
        /// </summary>
        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.Rate2575(policyDetail, calculationOn);
        }

        /// <summary>
        /// Takes the bonus commission rate from the shared Commission.Bonus40 helper.
        /// </summary>
        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.Bonus40(policyDetail, calculationOn);
        }

        /// <summary>
        /// Suggests no earlier date: the suggested back date is just the commencement date, so
        /// backdating starts at zero months.
        /// </summary>
        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return policyDetail.Doc;
        }

        /// <summary>
        /// Counts backdated months with the immediate variant of the BackDating helper, comparing
        /// the new and the old commencement dates.
        /// </summary>
        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc) => BackDating.BackDateMonthImmediate(newDoc, oldDoc);

        /// <summary>
        /// Display text for the plan. The early-stage 25% lump sum with a three-year premium
        /// waiver, and the major-stage 1% monthly income for ten years, are the figures the two
        /// cash flow methods below produce. Strings that begin with three spaces are meant to show
        /// indented under the line before them.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>
            {
                "Proceeds paid if policyholder is detected with Cancer during policy term.",
                "On first diagnosis of any one of the specified Early Stage Cancers",
                "   Lump Sum Benefit – 25% of Sum Assured shall be payable",
                "   Premium Waiver Benefit – Premiums for next 3 policy years or balance policy term whichever is lower, shall be waived.",
                "On first diagnosis of any one of the specified Major Stage Cancers",
                "   Lump Sum Benefit – 100% of Sum Assured less previously paid claims in respect of Early Stage Cancer, shall be payable",
                "   Income Benefit – In addition, Income benefit of 1% of Sum Assured p.m. for a fixed period of next ten years, shall be payable.",
                "   Premium Waiver Benefit – All future premiums shall be waived.",
                "Two Benefit Options – Level Sum Insured and Increased Sum Insured for the first 5 years.",
                "Policy Loan NOT available."
            };
        }

        /// <summary>
        /// Name of the image shown next to the highlights.
        /// </summary>
        public override string HighlightsImage => "familystate.png";

        /// <summary>
        /// Returns the rate for the policy year that contains calculationOn, or zero once premiums
        /// have stopped. The policy year is Helper.Age from commencement to calculationOn, plus 1:
        /// a count of 0 gives year 1. With a premium paying term of 20, a count of 20 gives year 21
        /// and a zero rate. A null policyDetail also gives zero.
        /// </summary>
        public override decimal PremiumRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            int policyYear = 0;
            var rate = decimal.Zero;
            if (policyDetail != null)
            {
                policyYear =
                    TalsaRo.Core.Helpers.Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
                // Premiums run only for the premium paying term. Ppt() sets that equal to the
                // policy term, so the rate drops to zero after the last year of the term.
                if (policyYear > policyDetail.Ppt) return decimal.Zero;

                // The rate depends only on entry age, term, gender and option, so it is the same
                // in every premium year. For example, a male on the level option with a 20-year
                // term and entry age 45 gets 5.09 from BasicRateOption1Male20.
                rate = BasicRate(policyDetail.Age, policyDetail.Term, policyDetail.Holder.Gender,
                    policyDetail.CancerCoverOption, policyYear);
            }

            return rate;
        }

        /// <summary>
        /// Works out the policy status with the shared Status.OnlyOneMonth helper.
        /// </summary>
        public override PolicyStatus Status(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Status.OnlyOneMonth(policyDetail, calculationOn);
        }

        /// <summary>
        /// The policy expires on its maturity date, taken as stored on the PolicyDetail.
        /// </summary>
        public override DateTime PolicyExpiryDate(PolicyDetail policyDetail) => policyDetail.MaturityDate;

        /// <summary>
        /// Guaranteed surrender value is not allowed. The public GuaranteedSurrenderValue below
        /// returns zero whatever dates or fraction flag are passed.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return false;
        }

        public override long GuaranteedSurrenderValue(PolicyDetail policyDetail, DateTime calculationOn,
            bool includeFractionYear)
        {
            return 0;
        }

        /// <summary>
        /// Special surrender is set to start in the year after the term ends, for example year 21
        /// for a 20-year term. SsvCalculation returns zero in any case.
        /// </summary>
        protected override int SsvApplicableFromYear(PolicyDetail policyDetail) => policyDetail.Term + 1;

        protected override long SsvCalculation(PolicyDetail policyDetail, DateTime calculationOn,
            bool includeFractionYear)
        {
            return 0;
        }

        /// <summary>
        /// Points medical requirements at the entry for this plan.
        /// </summary>
        public override MedicalType MedicalType => Core.MedicalType.Plan905;

        /// <summary>
        /// Reports zero normal risk cover and zero accident risk cover. The normal cover passed to
        /// AccidentRiskCover is ignored.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn) => 0;

        public override long AccidentRiskCover(PolicyDetail policyDetail, DateTime calculationOn, long normalRiskCover) => 0;

        /// <summary>
        /// Early-death cash flows come from the general EarlyDeath helper, not from the cancer
        /// cover logic below.
        /// </summary>
        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override bool NearBirthday => false;

        /// <summary>
        /// Maps any maturity amount to zero sum assured and a zero new maturity. C# requires the
        /// out parameter to be assigned before the method returns, which is why it is set
        /// explicitly.
        /// </summary>
        public override long Maturity2Sa(PolicyDetail policyDetail, long maturity, out long newMaturity)
        {
            newMaturity = 0;
            return 0;
        }

        #region ICancerCover members

        /// <summary>
        /// Returns the field itself, which holds LevelSumInsured and then IncreasingSumAssured.
        /// </summary>
        public IList<CancerCoverOption> CancerCoverOptions()
        {
            return _cancerCoverOptions;
        }

        /// <summary>
        /// Sets the minimum premium by mode: 2400 for yearly and 1200 for any other mode, which
        /// with Mode() means half-yearly. Two half-yearly minimums add up to the yearly one.
        /// </summary>
        public override decimal MinPremium(Mode mode, DateTime calculationOn)
        {
            if (mode == Core.Mode.Yly) return 2400;
            return 1200;
        }

        /// <summary>
        /// Calls the base premium calculation unchanged. It keeps the same default of rounding on,
        /// so callers that leave out round get a rounded premium.
        /// </summary>
        public override decimal PremiumWithoutRider(PolicyDetail policyDetail, DateTime calculationOn, decimal rate,
            bool round = true)
        {
            return base.PremiumWithoutRider(policyDetail, calculationOn, rate, round);
        }

        /// <summary>
        /// Entry point for the ICancerCover cash flows: Stage1 runs the early-stage schedule and
        /// Stage2 runs the major-stage one. Any other stage leaves result null, and the last line
        /// turns that into an empty list, so callers never get null back.
        /// </summary>
        public IList<CashInOutRecord> CancerCoverCashFlow(PolicyDetail policyDetail, CancerCoverStage cancerCoverStage, DateTime calculationOn)
        {
            IList<CashInOutRecord> result = null;
            if (cancerCoverStage == CancerCoverStage.Stage1)
            {
                result = ComputeCancerCoverCashFlowForStage1(policyDetail, calculationOn);
            }
            else if (cancerCoverStage == CancerCoverStage.Stage2)
            {
                result = ComputeCancerCoverCashFlowForStage2(policyDetail, calculationOn);
            }

            return result ?? new List<CashInOutRecord>();
        }

        /// <summary>
        /// Builds one row per policy year, up to the term, for an early-stage diagnosis at
        /// calculationOn. Rows before the diagnosis row pay the full annual premium. The diagnosis
        /// row pays 25% of ApplicableSA and has no premium. The next two rows are premium-free, and
        /// premiums start again three years after the diagnosis row. Each row is dated Doc plus i
        /// years, where DateTime.AddYears moves a 29 February start to 28 February in non-leap
        /// years.
        /// </summary>
        public IList<CashInOutRecord> ComputeCancerCoverCashFlowForStage1(PolicyDetail policyDetail, DateTime calculationOn)
        {
            IList<CashInOutRecord> cashFlow = new List<CashInOutRecord>();
            // Finds the index of the diagnosis row. It starts from Helper.Age between Doc and
            // calculationOn, then adds one when that anniversary is before calculationOn. If
            // Helper.Age gives 2 and calculationOn falls two and a half years after Doc, Doc plus
            // 2 years is earlier, so the row index becomes 3. On an exact anniversary no one is
            // added.
            int age = TalsaRo.Core.Helpers.Helper.Age(false, policyDetail.Doc, calculationOn);
            if (policyDetail.Doc.AddYears(age) < calculationOn) age++;

            // Works out the annual premium with service tax. It asks for the premium with Doc as
            // both dates and a zero last argument, then passes it through Helper.AnnualPremium for
            // the policy's mode. Every paying row uses this same figure.
            var annualPremium = (decimal)TalsaRo.Core.Helpers.Helper.AnnualPremium(policyDetail.Plan.PremiumWithServiceTax(policyDetail, policyDetail.Doc, policyDetail.Doc, decimal.Zero), policyDetail.Mode);
            // Sizes the benefit at the diagnosis date. Under the increasing option it grows with
            // the years since Doc, up to five years.
            var applicableSA = ApplicableSA(policyDetail.CancerCoverOption, policyDetail.Sa, policyDetail.Doc, calculationOn);
            // Adds premium rows for every year before the diagnosis row, that is rows 0 up to the
            // diagnosis index minus 1.
            for (var i = 0; i < age; i++)
            {
                cashFlow.Add(new CashInOutRecord
                {
                    Date = policyDetail.Doc.AddYears(i),
                    Premium = annualPremium,
                    Return = 0
                });
            }

            // The waiver ends three years after the diagnosis anniversary. With diagnosis row 3,
            // distressDate is Doc plus 6 years: rows 4 and 5 are free and row 6 pays again.
            var policyYear = policyDetail.Doc.AddYears(age);
            var distressDate = policyYear.AddYears(3);
            // Runs from the diagnosis row to the last year of the term, Term minus 1. If the
            // diagnosis index is already at or beyond Term, this loop adds nothing, and the result
            // holds only premium rows with no benefit row.
            for (var i = age; i < policyDetail.Term; i++)
            {
                if (i == age)
                {
                    // The lump sum is a quarter of ApplicableSA, rounded to whole units by
                    // Math.Round, which sends exact halves to the even neighbour. A sum assured of
                    // 1,000,000 on the level option gives 250,000.
                    cashFlow.Add(new CashInOutRecord
                    {
                        Date = policyDetail.Doc.AddYears(i),
                        Premium = decimal.Zero,
                        Return = (long)Math.Round(applicableSA * 0.25M, 0)
                    });
                }
                else if (policyDetail.Doc.AddYears(i) >= distressDate)
                {
                    // From distressDate onward the full annual premium is due again, until the
                    // last year of the term.
                    cashFlow.Add(new CashInOutRecord
                    {
                        Date = policyDetail.Doc.AddYears(i),
                        Premium = annualPremium,
                        Return = 0
                    });
                }
                else
                {
                    // These are the waiver years between the diagnosis row and distressDate, with
                    // no premium and no return.
                    cashFlow.Add(new CashInOutRecord
                    {
                        Date = policyDetail.Doc.AddYears(i),
                        Premium = decimal.Zero,
                        Return = 0
                    });
                }
            }

            return cashFlow;
        }

        /// <summary>
        /// Builds rows for a major-stage diagnosis at calculationOn. Rows that end before the
        /// diagnosis pay the full premium. The month containing calculationOn pays ApplicableSA as
        /// a lump sum. Each later month up to ten years after calculationOn adds 1% of it, and no
        /// premium is due from the diagnosis row on. Each yearly row adds up twelve monthly checks.
        /// </summary>
        public IList<CashInOutRecord> ComputeCancerCoverCashFlowForStage2(PolicyDetail policyDetail, DateTime calculationOn)
        {
            IList<CashInOutRecord> cashFlow = new List<CashInOutRecord>();
            int age = TalsaRo.Core.Helpers.Helper.Age(false, policyDetail.Doc, calculationOn);
            // Sizes the benefit at the diagnosis date. The lump sum and the monthly income both
            // use it, so under the increasing option both grow with the years since Doc.
            var applicableSA = ApplicableSA(policyDetail.CancerCoverOption, policyDetail.Sa, policyDetail.Doc, calculationOn);

            // ageAfter10Years is a date: calculationOn plus ten years. It is the last date on
            // which an income month may start.
            var ageAfter10Years = calculationOn.AddYears(10);
            // Sets the row count to at least the term, and longer when the ten-year income runs
            // past the term. With a 10-year term and Helper.Age giving 12 up to the end date, size
            // starts at 12.
            int size = Math.Max(policyDetail.Term, TalsaRo.Core.Helpers.Helper.Age(false, policyDetail.Doc, ageAfter10Years));
            // Adds one row when Doc plus size years is still on or before the end date, so the
            // months between that anniversary and the end date have a row. In the example above,
            // Doc plus 12 years comes before the end date, so size becomes 13, and row 12 holds
            // the last income months.
            if (policyDetail.Doc.AddYears(size) <= ageAfter10Years) size++;

            // Uses the same taxed, annualised premium as the Stage1 schedule, so the two stages
            // agree on pre-diagnosis premiums.
            var annualPremium = (decimal) TalsaRo.Core.Helpers.Helper.AnnualPremium(policyDetail.Plan.PremiumWithServiceTax(policyDetail, policyDetail.Doc, policyDetail.Doc, decimal.Zero), policyDetail.Mode);
            for (var i = 0; i < size; i++)
            {
                decimal premium = decimal.Zero;
                var annualIncome = decimal.Zero;
                // Walks the twelve monthly dates of row i, each being Doc plus i years plus month
                // months. The dates only move forward, so once one is on or after calculationOn,
                // the rest are too.
                for (var month = 0; month < 12; month++)
                {
                    // A month before calculationOn sets the premium, but premium is overwritten
                    // every month. It ends as annualPremium only when the whole row, including its
                    // twelfth month, comes before calculationOn.
                    if (policyDetail.Doc.AddYears(i).AddMonths(month) < calculationOn)
                    {
                        premium = annualPremium;
                    }
                    else
                    {
                        // Any month on or after calculationOn sets premium back to zero, so the
                        // diagnosis row and every later row show no premium.
                        premium = decimal.Zero;
                        // The month whose span, from its date up to the next monthly date,
                        // contains calculationOn gets the lump sum. The long cast drops any
                        // fraction. Because this is checked first, that month does not also get
                        // the 1% income.
                        if (calculationOn >= policyDetail.Doc.AddYears(i).AddMonths(month) && calculationOn < policyDetail.Doc.AddYears(i).AddMonths(month + 1))
                        {
                            annualIncome = annualIncome + (long)applicableSA;
                        }
                        else if (policyDetail.Doc.AddYears(i).AddMonths(month) <= ageAfter10Years)
                        {
                            // Each later month starting on or before the end date adds 1% of
                            // ApplicableSA. With Doc on the first of a month and calculationOn in
                            // the middle of row 2's sixth month, row 2 gets the lump sum plus six
                            // months of income. Rows 3 to 11 get 12% each, and row 12 gets six
                            // months, for 120 income months in all.
                            annualIncome = annualIncome + (applicableSA * 0.01M);
                        }
                    }
                }

                // Adds one row per year, dated Doc plus i years. The long cast drops any fraction
                // of the year's income; for example, 6% of 1,300,000 plus a lump sum stays whole,
                // but odd sums assured can lose a fraction.
                cashFlow.Add(new CashInOutRecord()
                {
                    Date = policyDetail.Doc.AddYears(i),
                    Premium = premium,
                    Return = (long)annualIncome
                });
            }

            return cashFlow;
        }

        /// <summary>
        /// Works out the benefit base. The level option uses sa unchanged. Any other option adds
        /// 10% of sa for each year counted by Helper.Age between doc and calculationOn, up to five
        /// years. With sa of 1,000,000, a count of 3 gives 1,300,000, and a count of 7 is capped at
        /// 5, giving 1,500,000.
        /// </summary>
        private decimal ApplicableSA(CancerCoverOption cancerCoverOption, decimal sa, DateTime doc, DateTime calculationOn)
        {
            if (cancerCoverOption == CancerCoverOption.LevelSumInsured)
            {
                return sa;
            }
            else
            {
                int age = Math.Min(5, TalsaRo.Core.Helpers.Helper.Age(false, doc, calculationOn));
                // decimal(10, 0, 0, false, 2) is the integer 10 scaled by two decimal places,
                // which is 0.10. So each counted year adds one tenth of sa on top of the whole sa.
                return sa * (decimal.One + (new decimal(10, 00, 00, false, 2) * age));
            }
        }

        #endregion

        #region Premium

        /// <summary>
        /// Chooses one of four table families: male or any other gender, then the level option or
        /// any other option. Each family is split by term and then looked up by entry age. A Gender
        /// value other than Male uses the female tables, and any option other than LevelSumInsured
        /// uses the option 2 tables.
        /// </summary>
        private decimal BasicRate(int age, int term, Gender gender, CancerCoverOption option, int policyYear)
        {
            var rate = decimal.Zero;
            if (gender == Gender.Male)
            {
                if (option == CancerCoverOption.LevelSumInsured)
                {
                    rate = BasicRateOption1Male(age, term);
                }
                else
                {
                    rate = BasicRateOption2Male(age, term);
                }
            }
            else
            {
                if (option == CancerCoverOption.LevelSumInsured)
                {
                    rate = BasicRateOption1Female(age, term);
                }
                else
                {
                    rate = BasicRateOption2Female(age, term);
                }
            }

            return rate;
        }

        /// <summary>
        /// Gives level-option male rates by term, calling the table for the matching term. A term
        /// outside 10 to 30 falls through to zero, and PremiumRate then returns that zero as the
        /// rate.
        /// </summary>
        private decimal BasicRateOption1Male(int age, int term)
        {
            if (term == 10) return BasicRateOption1Male10(age);
            if (term == 11) return BasicRateOption1Male11(age);
            if (term == 12) return BasicRateOption1Male12(age);
            if (term == 13) return BasicRateOption1Male13(age);
            if (term == 14) return BasicRateOption1Male14(age);
            if (term == 15) return BasicRateOption1Male15(age);
            if (term == 16) return BasicRateOption1Male16(age);
            if (term == 17) return BasicRateOption1Male17(age);
            if (term == 18) return BasicRateOption1Male18(age);
            if (term == 19) return BasicRateOption1Male19(age);
            if (term == 20) return BasicRateOption1Male20(age);
            if (term == 21) return BasicRateOption1Male21(age);
            if (term == 22) return BasicRateOption1Male22(age);
            if (term == 23) return BasicRateOption1Male23(age);
            if (term == 24) return BasicRateOption1Male24(age);
            if (term == 25) return BasicRateOption1Male25(age);
            if (term == 26) return BasicRateOption1Male26(age);
            if (term == 27) return BasicRateOption1Male27(age);
            if (term == 28) return BasicRateOption1Male28(age);
            if (term == 29) return BasicRateOption1Male29(age);
            if (term == 30) return BasicRateOption1Male30(age);
            return decimal.Zero;
        }
        /// <summary>
        /// Level option, male, 10-year term. Ages 40 to 65 are exactly the ages Term() allows with
        /// this term, because age plus 10 must lie between 50 and 75. That gives 26 rates, from
        /// 1.69 at age 40 up to 23.77 at age 65.
        /// </summary>
        private decimal BasicRateOption1Male10(int age)
        {
            switch (age)
            {
                case 40:
                    return 1.69M;
                // From age 40 to 41 the rate goes from 1.69 to 2.33, a step of 0.64. The next
                // step, from 41 to 42, is only 0.16.
                case 41:
                    return 2.33M;
                case 42:
                    return 2.49M;
                case 43:
                    return 2.67M;
                case 44:
                    return 2.88M;
                case 45:
                    return 3.12M;
                case 46:
                    return 3.39M;
                case 47:
                    return 3.72M;
                case 48:
                    return 4.09M;
                case 49:
                    return 4.53M;
                case 50:
                    return 5.04M;
                case 51:
                    return 5.62M;
                case 52:
                    return 6.28M;
                case 53:
                    return 7.02M;
                case 54:
                    return 7.86M;
                case 55:
                    return 8.81M;
                case 56:
                    return 9.84M;
                case 57:
                    return 10.97M;
                case 58:
                    return 12.19M;
                case 59:
                    return 13.51M;
                case 60:
                    return 14.94M;
                case 61:
                    return 16.48M;
                case 62:
                    return 18.13M;
                case 63:
                    return 19.9M;
                case 64:
                    return 21.78M;
                case 65:
                    return 23.77M;
                // Any age outside 40 to 65 lands here and gets a zero rate. PremiumRate passes
                // that zero on instead of raising an error.
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 11-year term. Ages run from 39 to 64, since age plus 11 must lie
        /// between 50 and 75. There are 26 rates, from 1.62 up to 22.52, and any other age gets
        /// zero.
        /// </summary>
        private decimal BasicRateOption1Male11(int age)
        {
            switch (age)
            {
                case 39:
                    return 1.62M;
                case 40:
                    return 1.74M;
                case 41:
                    return 2.39M;
                case 42:
                    return 2.57M;
                case 43:
                    return 2.76M;
                case 44:
                    return 2.98M;
                case 45:
                    return 3.24M;
                case 46:
                    return 3.54M;
                case 47:
                    return 3.89M;
                case 48:
                    return 4.3M;
                case 49:
                    return 4.77M;
                case 50:
                    return 5.31M;
                case 51:
                    return 5.92M;
                case 52:
                    return 6.61M;
                case 53:
                    return 7.39M;
                case 54:
                    return 8.26M;
                case 55:
                    return 9.24M;
                case 56:
                    return 10.31M;
                case 57:
                    return 11.47M;
                case 58:
                    return 12.72M;
                case 59:
                    return 14.09M;
                case 60:
                    return 15.55M;
                case 61:
                    return 17.13M;
                case 62:
                    return 18.82M;
                case 63:
                    return 20.62M;
                case 64:
                    return 22.52M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 12-year term. Ages run from 38 to 63, which are 50 minus 12 and 75
        /// minus 12. There are 26 rates, from 1.56 at 38 up to 21.34 at 63. Outside that range the
        /// default gives zero.
        /// </summary>
        private decimal BasicRateOption1Male12(int age)
        {
            switch (age)
            {
                case 38:
                    return 1.56M;
                case 39:
                    return 1.67M;
                case 40:
                    return 1.8M;
                case 41:
                    return 2.47M;
                case 42:
                    return 2.65M;
                case 43:
                    return 2.86M;
                case 44:
                    return 3.1M;
                case 45:
                    return 3.38M;
                case 46:
                    return 3.71M;
                case 47:
                    return 4.09M;
                case 48:
                    return 4.53M;
                case 49:
                    return 5.02M;
                case 50:
                    return 5.59M;
                case 51:
                    return 6.23M;
                case 52:
                    return 6.96M;
                case 53:
                    return 7.77M;
                case 54:
                    return 8.67M;
                case 55:
                    return 9.68M;
                case 56:
                    return 10.79M;
                case 57:
                    return 11.98M;
                case 58:
                    return 13.28M;
                case 59:
                    return 14.68M;
                case 60:
                    return 16.18M;
                case 61:
                    return 17.79M;
                case 62:
                    return 19.51M;
                case 63:
                    return 21.34M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 13-year term. Ages run from 37 to 62, with 26 rates from 1.5 up to
        /// 20.21. An age of 36 or 63 with this term hits the default and gets zero.
        /// </summary>
        private decimal BasicRateOption1Male13(int age)
        {
            switch (age)
            {
                case 37:
                    return 1.5M;
                case 38:
                    return 1.61M;
                case 39:
                    return 1.73M;
                case 40:
                    return 1.87M;
                case 41:
                    return 2.55M;
                case 42:
                    return 2.74M;
                case 43:
                    return 2.97M;
                case 44:
                    return 3.23M;
                case 45:
                    return 3.54M;
                case 46:
                    return 3.89M;
                case 47:
                    return 4.3M;
                case 48:
                    return 4.76M;
                case 49:
                    return 5.29M;
                case 50:
                    return 5.89M;
                case 51:
                    return 6.56M;
                case 52:
                    return 7.32M;
                case 53:
                    return 8.16M;
                case 54:
                    return 9.1M;
                case 55:
                    return 10.14M;
                case 56:
                    return 11.28M;
                case 57:
                    return 12.51M;
                case 58:
                    return 13.85M;
                case 59:
                    return 15.28M;
                case 60:
                    return 16.82M;
                case 61:
                    return 18.46M;
                case 62:
                    return 20.21M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 14-year term. Ages run from 36 to 61. Age 61 plus 14 reaches exactly
        /// 75, the maturity age, so 61 is the oldest age in this table. Rates range from 1.44 up to
        /// 19.13.
        /// </summary>
        private decimal BasicRateOption1Male14(int age)
        {
            switch (age)
            {
                case 36:
                    return 1.44M;
                case 37:
                    return 1.55M;
                case 38:
                    return 1.66M;
                case 39:
                    return 1.79M;
                case 40:
                    return 1.94M;
                case 41:
                    return 2.64M;
                case 42:
                    return 2.85M;
                case 43:
                    return 3.1M;
                case 44:
                    return 3.38M;
                case 45:
                    return 3.71M;
                case 46:
                    return 4.09M;
                case 47:
                    return 4.53M;
                case 48:
                    return 5.02M;
                case 49:
                    return 5.57M;
                case 50:
                    return 6.2M;
                case 51:
                    return 6.91M;
                case 52:
                    return 7.69M;
                case 53:
                    return 8.57M;
                case 54:
                    return 9.54M;
                case 55:
                    return 10.62M;
                case 56:
                    return 11.79M;
                case 57:
                    return 13.06M;
                case 58:
                    return 14.42M;
                case 59:
                    return 15.89M;
                case 60:
                    return 17.46M;
                case 61:
                    return 19.13M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 15-year term. Ages run from 35 to 60, with rates from 1.41 up to
        /// 18.4. A 60-year-old male on the level option with this term is priced at 18.4, the
        /// highest rate this table holds.
        /// </summary>
        private decimal BasicRateOption1Male15(int age)
        {
            switch (age)
            {
                case 35:
                    return 1.41M;
                case 36:
                    return 1.51M;
                case 37:
                    return 1.62M;
                case 38:
                    return 1.75M;
                case 39:
                    return 1.89M;
                case 40:
                    return 2.04M;
                case 41:
                    return 2.78M;
                case 42:
                    return 3.01M;
                case 43:
                    return 3.29M;
                case 44:
                    return 3.6M;
                case 45:
                    return 3.96M;
                case 46:
                    return 4.37M;
                case 47:
                    return 4.84M;
                case 48:
                    return 5.37M;
                case 49:
                    return 5.96M;
                case 50:
                    return 6.63M;
                case 51:
                    return 7.38M;
                case 52:
                    return 8.21M;
                case 53:
                    return 9.13M;
                case 54:
                    return 10.15M;
                case 55:
                    return 11.28M;
                case 56:
                    return 12.5M;
                case 57:
                    return 13.83M;
                case 58:
                    return 15.25M;
                case 59:
                    return 16.77M;
                case 60:
                    return 18.4M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 16-year term. Ages run from 34 to 59, with 26 rates from 1.36 up to
        /// 17.39. Ages outside that range return zero.
        /// </summary>
        private decimal BasicRateOption1Male16(int age)
        {
            switch (age)
            {
                case 34:
                    return 1.36M;
                case 35:
                    return 1.46M;
                case 36:
                    return 1.56M;
                case 37:
                    return 1.68M;
                case 38:
                    return 1.81M;
                case 39:
                    return 1.96M;
                case 40:
                    return 2.13M;
                case 41:
                    return 2.9M;
                case 42:
                    return 3.15M;
                case 43:
                    return 3.44M;
                case 44:
                    return 3.78M;
                case 45:
                    return 4.16M;
                case 46:
                    return 4.6M;
                case 47:
                    return 5.09M;
                case 48:
                    return 5.65M;
                case 49:
                    return 6.27M;
                case 50:
                    return 6.97M;
                case 51:
                    return 7.75M;
                case 52:
                    return 8.61M;
                case 53:
                    return 9.56M;
                case 54:
                    return 10.61M;
                case 55:
                    return 11.78M;
                case 56:
                    return 13.03M;
                case 57:
                    return 14.39M;
                case 58:
                    return 15.84M;
                case 59:
                    return 17.39M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 17-year term. Ages run from 33 to 58, since 33 plus 17 is 50 and 58
        /// plus 17 is 75. Rates range from 1.31 up to 16.43.
        /// </summary>
        private decimal BasicRateOption1Male17(int age)
        {
            switch (age)
            {
                case 33:
                    return 1.31M;
                case 34:
                    return 1.4M;
                case 35:
                    return 1.5M;
                case 36:
                    return 1.62M;
                case 37:
                    return 1.74M;
                case 38:
                    return 1.88M;
                case 39:
                    return 2.04M;
                case 40:
                    return 2.23M;
                case 41:
                    return 3.02M;
                case 42:
                    return 3.3M;
                case 43:
                    return 3.61M;
                case 44:
                    return 3.97M;
                case 45:
                    return 4.38M;
                case 46:
                    return 4.84M;
                case 47:
                    return 5.36M;
                case 48:
                    return 5.94M;
                case 49:
                    return 6.59M;
                case 50:
                    return 7.32M;
                case 51:
                    return 8.13M;
                case 52:
                    return 9.02M;
                case 53:
                    return 10M;
                case 54:
                    return 11.09M;
                case 55:
                    return 12.28M;
                case 56:
                    return 13.57M;
                case 57:
                    return 14.95M;
                case 58:
                    return 16.43M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 18-year term. Ages run from 32 to 57, with rates from 1.27 up to
        /// 15.51. Any age outside that range hits the default and gets zero.
        /// </summary>
        private decimal BasicRateOption1Male18(int age)
        {
            switch (age)
            {
                case 32:
                    return 1.27M;
                case 33:
                    return 1.35M;
                case 34:
                    return 1.45M;
                case 35:
                    return 1.56M;
                case 36:
                    return 1.67M;
                case 37:
                    return 1.81M;
                case 38:
                    return 1.96M;
                case 39:
                    return 2.13M;
                case 40:
                    return 2.33M;
                case 41:
                    return 3.16M;
                case 42:
                    return 3.46M;
                case 43:
                    return 3.79M;
                case 44:
                    return 4.17M;
                case 45:
                    return 4.6M;
                case 46:
                    return 5.09M;
                case 47:
                    return 5.63M;
                case 48:
                    return 6.24M;
                case 49:
                    return 6.92M;
                case 50:
                    return 7.68M;
                case 51:
                    return 8.51M;
                case 52:
                    return 9.44M;
                case 53:
                    return 10.45M;
                case 54:
                    return 11.57M;
                case 55:
                    return 12.79M;
                case 56:
                    return 14.1M;
                case 57:
                    return 15.51M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 19-year term. Ages run from 31 to 56, with 26 rates from 1.23 up to
        /// 14.64.
        /// </summary>
        private decimal BasicRateOption1Male19(int age)
        {
            switch (age)
            {
                case 31:
                    return 1.23M;
                case 32:
                    return 1.31M;
                case 33:
                    return 1.4M;
                case 34:
                    return 1.5M;
                case 35:
                    return 1.61M;
                case 36:
                    return 1.74M;
                case 37:
                    return 1.88M;
                case 38:
                    return 2.04M;
                case 39:
                    return 2.23M;
                case 40:
                    return 2.45M;
                case 41:
                    return 3.31M;
                case 42:
                    return 3.63M;
                case 43:
                    return 3.98M;
                case 44:
                    return 4.39M;
                case 45:
                    return 4.84M;
                case 46:
                    return 5.35M;
                case 47:
                    return 5.92M;
                case 48:
                    return 6.56M;
                case 49:
                    return 7.26M;
                case 50:
                    return 8.05M;
                case 51:
                    return 8.91M;
                case 52:
                    return 9.86M;
                case 53:
                    return 10.91M;
                case 54:
                    return 12.05M;
                case 55:
                    return 13.3M;
                case 56:
                    return 14.64M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 20-year term. Ages run from 30 to 55, with rates from 1.19 up to
        /// 13.81. Age 45 gives 5.09, the example used at PremiumRate.
        /// </summary>
        private decimal BasicRateOption1Male20(int age)
        {
            switch (age)
            {
                case 30:
                    return 1.19M;
                case 31:
                    return 1.26M;
                case 32:
                    return 1.35M;
                case 33:
                    return 1.44M;
                case 34:
                    return 1.55M;
                case 35:
                    return 1.67M;
                case 36:
                    return 1.81M;
                case 37:
                    return 1.96M;
                case 38:
                    return 2.14M;
                case 39:
                    return 2.34M;
                case 40:
                    return 2.58M;
                case 41:
                    return 3.47M;
                case 42:
                    return 3.81M;
                case 43:
                    return 4.18M;
                case 44:
                    return 4.61M;
                case 45:
                    return 5.09M;
                case 46:
                    return 5.62M;
                case 47:
                    return 6.21M;
                case 48:
                    return 6.88M;
                case 49:
                    return 7.61M;
                case 50:
                    return 8.42M;
                case 51:
                    return 9.32M;
                case 52:
                    return 10.3M;
                case 53:
                    return 11.37M;
                case 54:
                    return 12.54M;
                case 55:
                    return 13.81M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 21-year term. Ages run from 29 to 54, with rates from 1.15 up to
        /// 13.02. Any other age returns zero.
        /// </summary>
        private decimal BasicRateOption1Male21(int age)
        {
            switch (age)
            {
                case 29:
                    return 1.15M;
                case 30:
                    return 1.22M;
                case 31:
                    return 1.3M;
                case 32:
                    return 1.39M;
                case 33:
                    return 1.49M;
                case 34:
                    return 1.61M;
                case 35:
                    return 1.73M;
                case 36:
                    return 1.88M;
                case 37:
                    return 2.05M;
                case 38:
                    return 2.24M;
                case 39:
                    return 2.46M;
                case 40:
                    return 2.71M;
                case 41:
                    return 3.64M;
                case 42:
                    return 4M;
                case 43:
                    return 4.39M;
                case 44:
                    return 4.84M;
                case 45:
                    return 5.34M;
                case 46:
                    return 5.9M;
                case 47:
                    return 6.52M;
                case 48:
                    return 7.21M;
                case 49:
                    return 7.97M;
                case 50:
                    return 8.8M;
                case 51:
                    return 9.73M;
                case 52:
                    return 10.73M;
                case 53:
                    return 11.83M;
                case 54:
                    return 13.02M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 22-year term. Ages run from 28 to 53, with 26 rates from 1.12 up to
        /// 12.29.
        /// </summary>
        private decimal BasicRateOption1Male22(int age)
        {
            switch (age)
            {
                case 28:
                    return 1.12M;
                case 29:
                    return 1.19M;
                case 30:
                    return 1.26M;
                case 31:
                    return 1.35M;
                case 32:
                    return 1.44M;
                case 33:
                    return 1.55M;
                case 34:
                    return 1.67M;
                case 35:
                    return 1.81M;
                case 36:
                    return 1.97M;
                case 37:
                    return 2.15M;
                case 38:
                    return 2.36M;
                case 39:
                    return 2.59M;
                case 40:
                    return 2.85M;
                case 41:
                    return 3.82M;
                case 42:
                    return 4.19M;
                case 43:
                    return 4.61M;
                case 44:
                    return 5.08M;
                case 45:
                    return 5.6M;
                case 46:
                    return 6.19M;
                case 47:
                    return 6.83M;
                case 48:
                    return 7.54M;
                case 49:
                    return 8.33M;
                case 50:
                    return 9.19M;
                case 51:
                    return 10.14M;
                case 52:
                    return 11.17M;
                case 53:
                    return 12.29M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 23-year term. Ages run from 27 to 52, since 27 plus 23 is 50 and 52
        /// plus 23 is 75. Rates range from 1.09 up to 11.6.
        /// </summary>
        private decimal BasicRateOption1Male23(int age)
        {
            switch (age)
            {
                case 27:
                    return 1.09M;
                case 28:
                    return 1.15M;
                case 29:
                    return 1.22M;
                case 30:
                    return 1.3M;
                case 31:
                    return 1.39M;
                case 32:
                    return 1.49M;
                case 33:
                    return 1.61M;
                case 34:
                    return 1.74M;
                case 35:
                    return 1.89M;
                case 36:
                    return 2.06M;
                case 37:
                    return 2.25M;
                case 38:
                    return 2.47M;
                case 39:
                    return 2.72M;
                case 40:
                    return 3M;
                case 41:
                    return 4.01M;
                case 42:
                    return 4.4M;
                case 43:
                    return 4.84M;
                case 44:
                    return 5.33M;
                case 45:
                    return 5.88M;
                case 46:
                    return 6.48M;
                case 47:
                    return 7.15M;
                case 48:
                    return 7.89M;
                case 49:
                    return 8.7M;
                case 50:
                    return 9.58M;
                case 51:
                    return 10.55M;
                case 52:
                    return 11.6M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 24-year term. Ages run from 26 to 51, with rates from 1.06 up to
        /// 10.97. Ages outside that range return zero.
        /// </summary>
        private decimal BasicRateOption1Male24(int age)
        {
            switch (age)
            {
                case 26:
                    return 1.06M;
                case 27:
                    return 1.12M;
                case 28:
                    return 1.19M;
                case 29:
                    return 1.26M;
                case 30:
                    return 1.35M;
                case 31:
                    return 1.44M;
                case 32:
                    return 1.55M;
                case 33:
                    return 1.67M;
                case 34:
                    return 1.81M;
                case 35:
                    return 1.98M;
                case 36:
                    return 2.16M;
                case 37:
                    return 2.37M;
                case 38:
                    return 2.6M;
                case 39:
                    return 2.86M;
                case 40:
                    return 3.16M;
                case 41:
                    return 4.2M;
                case 42:
                    return 4.61M;
                case 43:
                    return 5.07M;
                case 44:
                    return 5.59M;
                case 45:
                    return 6.15M;
                case 46:
                    return 6.78M;
                case 47:
                    return 7.47M;
                case 48:
                    return 8.23M;
                case 49:
                    return 9.07M;
                case 50:
                    return 9.98M;
                case 51:
                    return 10.97M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 25-year term. Ages run from 25 to 50, with 26 rates from 1.03 up to
        /// 10.37.
        /// </summary>
        private decimal BasicRateOption1Male25(int age)
        {
            switch (age)
            {
                case 25:
                    return 1.03M;
                case 26:
                    return 1.09M;
                case 27:
                    return 1.15M;
                case 28:
                    return 1.22M;
                case 29:
                    return 1.3M;
                case 30:
                    return 1.39M;
                case 31:
                    return 1.49M;
                case 32:
                    return 1.61M;
                case 33:
                    return 1.74M;
                case 34:
                    return 1.9M;
                case 35:
                    return 2.07M;
                case 36:
                    return 2.26M;
                case 37:
                    return 2.48M;
                case 38:
                    return 2.73M;
                case 39:
                    return 3.01M;
                case 40:
                    return 3.32M;
                case 41:
                    return 4.4M;
                case 42:
                    return 4.84M;
                case 43:
                    return 5.32M;
                case 44:
                    return 5.85M;
                case 45:
                    return 6.44M;
                case 46:
                    return 7.09M;
                case 47:
                    return 7.8M;
                case 48:
                    return 8.58M;
                case 49:
                    return 9.44M;
                case 50:
                    return 10.37M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 26-year term. Ages run from 24 to 49, with rates from 1.01 up to
        /// 9.81. Any other age hits the default.
        /// </summary>
        private decimal BasicRateOption1Male26(int age)
        {
            switch (age)
            {
                case 24:
                    return 1.01M;
                case 25:
                    return 1.06M;
                case 26:
                    return 1.12M;
                case 27:
                    return 1.19M;
                case 28:
                    return 1.26M;
                case 29:
                    return 1.34M;
                case 30:
                    return 1.44M;
                case 31:
                    return 1.55M;
                case 32:
                    return 1.68M;
                case 33:
                    return 1.82M;
                case 34:
                    return 1.98M;
                case 35:
                    return 2.17M;
                case 36:
                    return 2.38M;
                case 37:
                    return 2.61M;
                case 38:
                    return 2.87M;
                case 39:
                    return 3.16M;
                case 40:
                    return 3.49M;
                case 41:
                    return 4.61M;
                case 42:
                    return 5.06M;
                case 43:
                    return 5.56M;
                case 44:
                    return 6.12M;
                case 45:
                    return 6.73M;
                case 46:
                    return 7.4M;
                case 47:
                    return 8.13M;
                case 48:
                    return 8.93M;
                case 49:
                    return 9.81M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 27-year term. Ages run from 23 to 48. The 0.98 at age 23 is the
        /// first level male rate below 1 in the tables above, and the top rate here is 9.28.
        /// </summary>
        private decimal BasicRateOption1Male27(int age)
        {
            switch (age)
            {
                case 23:
                    return 0.98M;
                case 24:
                    return 1.03M;
                case 25:
                    return 1.09M;
                case 26:
                    return 1.15M;
                case 27:
                    return 1.22M;
                case 28:
                    return 1.3M;
                case 29:
                    return 1.39M;
                case 30:
                    return 1.5M;
                case 31:
                    return 1.61M;
                case 32:
                    return 1.75M;
                case 33:
                    return 1.9M;
                case 34:
                    return 2.08M;
                case 35:
                    return 2.27M;
                case 36:
                    return 2.49M;
                case 37:
                    return 2.74M;
                case 38:
                    return 3.02M;
                case 39:
                    return 3.32M;
                case 40:
                    return 3.66M;
                case 41:
                    return 4.83M;
                case 42:
                    return 5.3M;
                case 43:
                    return 5.82M;
                case 44:
                    return 6.39M;
                case 45:
                    return 7.02M;
                case 46:
                    return 7.71M;
                case 47:
                    return 8.46M;
                case 48:
                    return 9.28M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 28-year term. Ages run from 22 to 47, with rates from 0.96 up to
        /// 8.79. An age outside that range gives zero.
        /// </summary>
        private decimal BasicRateOption1Male28(int age)
        {
            switch (age)
            {
                case 22:
                    return 0.96M;
                case 23:
                    return 1.01M;
                case 24:
                    return 1.06M;
                case 25:
                    return 1.12M;
                case 26:
                    return 1.19M;
                case 27:
                    return 1.26M;
                case 28:
                    return 1.35M;
                case 29:
                    return 1.44M;
                case 30:
                    return 1.56M;
                case 31:
                    return 1.68M;
                case 32:
                    return 1.83M;
                case 33:
                    return 1.99M;
                case 34:
                    return 2.18M;
                case 35:
                    return 2.39M;
                case 36:
                    return 2.62M;
                case 37:
                    return 2.88M;
                case 38:
                    return 3.17M;
                case 39:
                    return 3.49M;
                case 40:
                    return 3.85M;
                case 41:
                    return 5.05M;
                case 42:
                    return 5.54M;
                case 43:
                    return 6.07M;
                case 44:
                    return 6.67M;
                case 45:
                    return 7.31M;
                case 46:
                    return 8.02M;
                case 47:
                    return 8.79M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 29-year term. Ages run from 21 to 46, with 26 rates from 0.94 up to
        /// 8.34.
        /// </summary>
        private decimal BasicRateOption1Male29(int age)
        {
            switch (age)
            {
                case 21:
                    return 0.94M;
                case 22:
                    return 0.99M;
                case 23:
                    return 1.04M;
                case 24:
                    return 1.09M;
                case 25:
                    return 1.15M;
                case 26:
                    return 1.22M;
                case 27:
                    return 1.3M;
                case 28:
                    return 1.4M;
                case 29:
                    return 1.5M;
                case 30:
                    return 1.62M;
                case 31:
                    return 1.76M;
                case 32:
                    return 1.91M;
                case 33:
                    return 2.09M;
                case 34:
                    return 2.28M;
                case 35:
                    return 2.5M;
                case 36:
                    return 2.75M;
                case 37:
                    return 3.02M;
                case 38:
                    return 3.32M;
                case 39:
                    return 3.66M;
                case 40:
                    return 4.03M;
                case 41:
                    return 5.27M;
                case 42:
                    return 5.78M;
                case 43:
                    return 6.34M;
                case 44:
                    return 6.94M;
                case 45:
                    return 7.61M;
                case 46:
                    return 8.34M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, male, 30-year term. Ages run from 20 to 45, the youngest ages in any
        /// table; age 20 is also MinEntryAge. Rates range from 0.92 up to 7.91.
        /// </summary>
        private decimal BasicRateOption1Male30(int age)
        {
            switch (age)
            {
                case 20:
                    return 0.92M;
                case 21:
                    return 0.96M;
                case 22:
                    return 1.01M;
                case 23:
                    return 1.06M;
                case 24:
                    return 1.12M;
                case 25:
                    return 1.19M;
                case 26:
                    return 1.26M;
                case 27:
                    return 1.35M;
                case 28:
                    return 1.45M;
                case 29:
                    return 1.56M;
                case 30:
                    return 1.69M;
                case 31:
                    return 1.84M;
                case 32:
                    return 2M;
                case 33:
                    return 2.19M;
                case 34:
                    return 2.39M;
                case 35:
                    return 2.62M;
                case 36:
                    return 2.88M;
                case 37:
                    return 3.17M;
                case 38:
                    return 3.48M;
                case 39:
                    return 3.83M;
                case 40:
                    return 4.22M;
                case 41:
                    return 5.5M;
                case 42:
                    return 6.03M;
                case 43:
                    return 6.6M;
                case 44:
                    return 7.22M;
                case 45:
                    return 7.91M;
                default:
                    return decimal.Zero;
            }
        }
        /// <summary>
        /// Gives increasing-option male rates by term, for any option other than level. It has the
        /// same shape as the level dispatcher, and a term outside 10 to 30 again gives zero.
        /// </summary>
        private decimal BasicRateOption2Male(int age, int term)
        {
            if (term == 10) return BasicRateOption2Male10(age);
            if (term == 11) return BasicRateOption2Male11(age);
            if (term == 12) return BasicRateOption2Male12(age);
            if (term == 13) return BasicRateOption2Male13(age);
            if (term == 14) return BasicRateOption2Male14(age);
            if (term == 15) return BasicRateOption2Male15(age);
            if (term == 16) return BasicRateOption2Male16(age);
            if (term == 17) return BasicRateOption2Male17(age);
            if (term == 18) return BasicRateOption2Male18(age);
            if (term == 19) return BasicRateOption2Male19(age);
            if (term == 20) return BasicRateOption2Male20(age);
            if (term == 21) return BasicRateOption2Male21(age);
            if (term == 22) return BasicRateOption2Male22(age);
            if (term == 23) return BasicRateOption2Male23(age);
            if (term == 24) return BasicRateOption2Male24(age);
            if (term == 25) return BasicRateOption2Male25(age);
            if (term == 26) return BasicRateOption2Male26(age);
            if (term == 27) return BasicRateOption2Male27(age);
            if (term == 28) return BasicRateOption2Male28(age);
            if (term == 29) return BasicRateOption2Male29(age);
            if (term == 30) return BasicRateOption2Male30(age);
            return decimal.Zero;
        }
        /// <summary>
        /// Increasing option, male, 10-year term. Ages run from 40 to 65, the same span as the
        /// level table for this term, with 26 rates from 2.18 up to 32.06. At age 40, 2.18 compares
        /// with 1.69 for the level option.
        /// </summary>
        private decimal BasicRateOption2Male10(int age)
        {
            switch (age)
            {
                case 40:
                    return 2.18M;
                // From age 40 to 41 the rate goes from 2.18 to 2.93, a step of 0.75. The next
                // step, from 41 to 42, is 0.22.
                case 41:
                    return 2.93M;
                case 42:
                    return 3.15M;
                case 43:
                    return 3.41M;
                case 44:
                    return 3.69M;
                case 45:
                    return 4.02M;
                case 46:
                    return 4.4M;
                case 47:
                    return 4.85M;
                case 48:
                    return 5.37M;
                case 49:
                    return 5.99M;
                case 50:
                    return 6.69M;
                case 51:
                    return 7.5M;
                case 52:
                    return 8.42M;
                case 53:
                    return 9.44M;
                case 54:
                    return 10.6M;
                case 55:
                    return 11.88M;
                case 56:
                    return 13.29M;
                case 57:
                    return 14.81M;
                case 58:
                    return 16.47M;
                case 59:
                    return 18.26M;
                case 60:
                    return 20.19M;
                case 61:
                    return 22.27M;
                case 62:
                    return 24.5M;
                case 63:
                    return 26.87M;
                case 64:
                    return 29.4M;
                case 65:
                    return 32.06M;
                // Any age outside 40 to 65 lands here and returns zero, just like the level table
                // for the same term.
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 11-year term. Ages run from 39 to 64, with rates from 2.1 up to
        /// 30.71. At 64 this compares with 22.52 for the level option.
        /// </summary>
        private decimal BasicRateOption2Male11(int age)
        {
            switch (age)
            {
                case 39:
                    return 2.1M;
                case 40:
                    return 2.27M;
                case 41:
                    return 3.05M;
                case 42:
                    return 3.29M;
                case 43:
                    return 3.56M;
                case 44:
                    return 3.86M;
                case 45:
                    return 4.22M;
                case 46:
                    return 4.65M;
                case 47:
                    return 5.14M;
                case 48:
                    return 5.72M;
                case 49:
                    return 6.38M;
                case 50:
                    return 7.13M;
                case 51:
                    return 7.99M;
                case 52:
                    return 8.96M;
                case 53:
                    return 10.04M;
                case 54:
                    return 11.25M;
                case 55:
                    return 12.6M;
                case 56:
                    return 14.06M;
                case 57:
                    return 15.65M;
                case 58:
                    return 17.38M;
                case 59:
                    return 19.24M;
                case 60:
                    return 21.23M;
                case 61:
                    return 23.39M;
                case 62:
                    return 25.68M;
                case 63:
                    return 28.13M;
                case 64:
                    return 30.71M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 12-year term. Ages run from 38 to 63, with 26 rates from 2.03
        /// up to 29.36. Any other age returns zero.
        /// </summary>
        private decimal BasicRateOption2Male12(int age)
        {
            switch (age)
            {
                case 38:
                    return 2.03M;
                case 39:
                    return 2.19M;
                case 40:
                    return 2.37M;
                case 41:
                    return 3.17M;
                case 42:
                    return 3.43M;
                case 43:
                    return 3.72M;
                case 44:
                    return 4.06M;
                case 45:
                    return 4.46M;
                case 46:
                    return 4.92M;
                case 47:
                    return 5.46M;
                case 48:
                    return 6.08M;
                case 49:
                    return 6.79M;
                case 50:
                    return 7.59M;
                case 51:
                    return 8.5M;
                case 52:
                    return 9.52M;
                case 53:
                    return 10.66M;
                case 54:
                    return 11.92M;
                case 55:
                    return 13.32M;
                case 56:
                    return 14.85M;
                case 57:
                    return 16.5M;
                case 58:
                    return 18.29M;
                case 59:
                    return 20.21M;
                case 60:
                    return 22.28M;
                case 61:
                    return 24.5M;
                case 62:
                    return 26.86M;
                case 63:
                    return 29.36M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 13-year term. Ages run from 37 to 62, with rates from 1.96 up
        /// to 28.01, covering the same ages as the level 13-year table.
        /// </summary>
        private decimal BasicRateOption2Male13(int age)
        {
            switch (age)
            {
                case 37:
                    return 1.96M;
                case 38:
                    return 2.11M;
                case 39:
                    return 2.29M;
                case 40:
                    return 2.48M;
                case 41:
                    return 3.31M;
                case 42:
                    return 3.58M;
                case 43:
                    return 3.9M;
                case 44:
                    return 4.28M;
                case 45:
                    return 4.71M;
                case 46:
                    return 5.22M;
                case 47:
                    return 5.8M;
                case 48:
                    return 6.46M;
                case 49:
                    return 7.21M;
                case 50:
                    return 8.06M;
                case 51:
                    return 9.02M;
                case 52:
                    return 10.09M;
                case 53:
                    return 11.29M;
                case 54:
                    return 12.61M;
                case 55:
                    return 14.06M;
                case 56:
                    return 15.65M;
                case 57:
                    return 17.36M;
                case 58:
                    return 19.21M;
                case 59:
                    return 21.2M;
                case 60:
                    return 23.32M;
                case 61:
                    return 25.6M;
                case 62:
                    return 28.01M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 14-year term. Ages run from 36 to 61, with rates from 1.89 up
        /// to 26.68. Ages outside that range hit the default.
        /// </summary>
        private decimal BasicRateOption2Male14(int age)
        {
            switch (age)
            {
                case 36:
                    return 1.89M;
                case 37:
                    return 2.04M;
                case 38:
                    return 2.2M;
                case 39:
                    return 2.39M;
                case 40:
                    return 2.59M;
                case 41:
                    return 3.45M;
                case 42:
                    return 3.75M;
                case 43:
                    return 4.1M;
                case 44:
                    return 4.51M;
                case 45:
                    return 4.99M;
                case 46:
                    return 5.53M;
                case 47:
                    return 6.15M;
                case 48:
                    return 6.86M;
                case 49:
                    return 7.66M;
                case 50:
                    return 8.55M;
                case 51:
                    return 9.56M;
                case 52:
                    return 10.68M;
                case 53:
                    return 11.93M;
                case 54:
                    return 13.3M;
                case 55:
                    return 14.81M;
                case 56:
                    return 16.45M;
                case 57:
                    return 18.22M;
                case 58:
                    return 20.13M;
                case 59:
                    return 22.18M;
                case 60:
                    return 24.36M;
                case 61:
                    return 26.68M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 15-year term. Ages run from 35 to 60, with 26 rates from 1.86
        /// up to 25.8.
        /// </summary>
        private decimal BasicRateOption2Male15(int age)
        {
            switch (age)
            {
                case 35:
                    return 1.86M;
                case 36:
                    return 2M;
                case 37:
                    return 2.16M;
                case 38:
                    return 2.34M;
                case 39:
                    return 2.53M;
                case 40:
                    return 2.76M;
                case 41:
                    return 3.67M;
                case 42:
                    return 4M;
                case 43:
                    return 4.39M;
                case 44:
                    return 4.84M;
                case 45:
                    return 5.36M;
                case 46:
                    return 5.96M;
                case 47:
                    return 6.63M;
                case 48:
                    return 7.39M;
                case 49:
                    return 8.24M;
                case 50:
                    return 9.2M;
                case 51:
                    return 10.27M;
                case 52:
                    return 11.46M;
                case 53:
                    return 12.78M;
                case 54:
                    return 14.23M;
                case 55:
                    return 15.82M;
                case 56:
                    return 17.54M;
                case 57:
                    return 19.4M;
                case 58:
                    return 21.4M;
                case 59:
                    return 23.53M;
                case 60:
                    return 25.8M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 16-year term. Ages run from 34 to 59, with rates from 1.79 up
        /// to 24.5. Any other age gives zero.
        /// </summary>
        private decimal BasicRateOption2Male16(int age)
        {
            switch (age)
            {
                case 34:
                    return 1.79M;
                case 35:
                    return 1.93M;
                case 36:
                    return 2.08M;
                case 37:
                    return 2.25M;
                case 38:
                    return 2.44M;
                case 39:
                    return 2.65M;
                case 40:
                    return 2.89M;
                case 41:
                    return 3.84M;
                case 42:
                    return 4.21M;
                case 43:
                    return 4.64M;
                case 44:
                    return 5.12M;
                case 45:
                    return 5.68M;
                case 46:
                    return 6.31M;
                case 47:
                    return 7.02M;
                case 48:
                    return 7.82M;
                case 49:
                    return 8.72M;
                case 50:
                    return 9.73M;
                case 51:
                    return 10.85M;
                case 52:
                    return 12.08M;
                case 53:
                    return 13.45M;
                case 54:
                    return 14.95M;
                case 55:
                    return 16.59M;
                case 56:
                    return 18.37M;
                case 57:
                    return 20.28M;
                case 58:
                    return 22.32M;
                case 59:
                    return 24.5M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 17-year term. Ages run from 33 to 58, since age plus 17 must
        /// lie between 50 and 75. Rates range from 1.73 up to 23.24.
        /// </summary>
        private decimal BasicRateOption2Male17(int age)
        {
            switch (age)
            {
                case 33:
                    return 1.73M;
                case 34:
                    return 1.86M;
                case 35:
                    return 2M;
                case 36:
                    return 2.16M;
                case 37:
                    return 2.34M;
                case 38:
                    return 2.54M;
                case 39:
                    return 2.77M;
                case 40:
                    return 3.04M;
                case 41:
                    return 4.04M;
                case 42:
                    return 4.44M;
                case 43:
                    return 4.9M;
                case 44:
                    return 5.42M;
                case 45:
                    return 6.01M;
                case 46:
                    return 6.67M;
                case 47:
                    return 7.42M;
                case 48:
                    return 8.27M;
                case 49:
                    return 9.21M;
                case 50:
                    return 10.26M;
                case 51:
                    return 11.43M;
                case 52:
                    return 12.71M;
                case 53:
                    return 14.13M;
                case 54:
                    return 15.68M;
                case 55:
                    return 17.37M;
                case 56:
                    return 19.2M;
                case 57:
                    return 21.15M;
                case 58:
                    return 23.24M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 18-year term. Ages run from 32 to 57, with rates from 1.67 up
        /// to 22.02. The default covers every other age.
        /// </summary>
        private decimal BasicRateOption2Male18(int age)
        {
            switch (age)
            {
                case 32:
                    return 1.67M;
                case 33:
                    return 1.79M;
                case 34:
                    return 1.93M;
                case 35:
                    return 2.08M;
                case 36:
                    return 2.25M;
                case 37:
                    return 2.44M;
                case 38:
                    return 2.66M;
                case 39:
                    return 2.91M;
                case 40:
                    return 3.2M;
                case 41:
                    return 4.25M;
                case 42:
                    return 4.68M;
                case 43:
                    return 5.17M;
                case 44:
                    return 5.73M;
                case 45:
                    return 6.35M;
                case 46:
                    return 7.06M;
                case 47:
                    return 7.85M;
                case 48:
                    return 8.73M;
                case 49:
                    return 9.72M;
                case 50:
                    return 10.81M;
                case 51:
                    return 12.02M;
                case 52:
                    return 13.36M;
                case 53:
                    return 14.82M;
                case 54:
                    return 16.42M;
                case 55:
                    return 18.16M;
                case 56:
                    return 20.02M;
                case 57:
                    return 22.02M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 19-year term. Ages run from 31 to 56, with 26 rates from 1.61
        /// up to 20.84.
        /// </summary>
        private decimal BasicRateOption2Male19(int age)
        {
            switch (age)
            {
                case 31:
                    return 1.61M;
                case 32:
                    return 1.73M;
                case 33:
                    return 1.86M;
                case 34:
                    return 2.01M;
                case 35:
                    return 2.17M;
                case 36:
                    return 2.35M;
                case 37:
                    return 2.55M;
                case 38:
                    return 2.79M;
                case 39:
                    return 3.07M;
                case 40:
                    return 3.38M;
                case 41:
                    return 4.48M;
                case 42:
                    return 4.94M;
                case 43:
                    return 5.46M;
                case 44:
                    return 6.05M;
                case 45:
                    return 6.71M;
                case 46:
                    return 7.45M;
                case 47:
                    return 8.28M;
                case 48:
                    return 9.21M;
                case 49:
                    return 10.24M;
                case 50:
                    return 11.37M;
                case 51:
                    return 12.63M;
                case 52:
                    return 14.01M;
                case 53:
                    return 15.52M;
                case 54:
                    return 17.16M;
                case 55:
                    return 18.94M;
                case 56:
                    return 20.84M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 20-year term. Ages run from 30 to 55, with rates from 1.56 up
        /// to 19.72. At age 45 the rate is 7.08, against 5.09 for the level option.
        /// </summary>
        private decimal BasicRateOption2Male20(int age)
        {
            switch (age)
            {
                case 30:
                    return 1.56M;
                case 31:
                    return 1.67M;
                case 32:
                    return 1.79M;
                case 33:
                    return 1.93M;
                case 34:
                    return 2.09M;
                case 35:
                    return 2.26M;
                case 36:
                    return 2.45M;
                case 37:
                    return 2.68M;
                case 38:
                    return 2.94M;
                case 39:
                    return 3.24M;
                case 40:
                    return 3.58M;
                case 41:
                    return 4.73M;
                case 42:
                    return 5.21M;
                case 43:
                    return 5.77M;
                case 44:
                    return 6.39M;
                case 45:
                    return 7.08M;
                case 46:
                    return 7.86M;
                case 47:
                    return 8.73M;
                case 48:
                    return 9.7M;
                case 49:
                    return 10.77M;
                case 50:
                    return 11.95M;
                case 51:
                    return 13.25M;
                case 52:
                    return 14.67M;
                case 53:
                    return 16.22M;
                case 54:
                    return 17.9M;
                case 55:
                    return 19.72M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 21-year term. Ages run from 29 to 54, with rates from 1.51 up
        /// to 18.64. Other ages return zero.
        /// </summary>
        private decimal BasicRateOption2Male21(int age)
        {
            switch (age)
            {
                case 29:
                    return 1.51M;
                case 30:
                    return 1.61M;
                case 31:
                    return 1.73M;
                case 32:
                    return 1.86M;
                case 33:
                    return 2.01M;
                case 34:
                    return 2.17M;
                case 35:
                    return 2.36M;
                case 36:
                    return 2.57M;
                case 37:
                    return 2.82M;
                case 38:
                    return 3.1M;
                case 39:
                    return 3.42M;
                case 40:
                    return 3.78M;
                case 41:
                    return 4.98M;
                case 42:
                    return 5.5M;
                case 43:
                    return 6.08M;
                case 44:
                    return 6.74M;
                case 45:
                    return 7.47M;
                case 46:
                    return 8.29M;
                case 47:
                    return 9.19M;
                case 48:
                    return 10.2M;
                case 49:
                    return 11.31M;
                case 50:
                    return 12.53M;
                case 51:
                    return 13.87M;
                case 52:
                    return 15.33M;
                case 53:
                    return 16.92M;
                case 54:
                    return 18.64M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 22-year term. Ages run from 28 to 53, with 26 rates from 1.46
        /// up to 17.62.
        /// </summary>
        private decimal BasicRateOption2Male22(int age)
        {
            switch (age)
            {
                case 28:
                    return 1.46M;
                case 29:
                    return 1.56M;
                case 30:
                    return 1.67M;
                case 31:
                    return 1.8M;
                case 32:
                    return 1.93M;
                case 33:
                    return 2.09M;
                case 34:
                    return 2.26M;
                case 35:
                    return 2.47M;
                case 36:
                    return 2.7M;
                case 37:
                    return 2.96M;
                case 38:
                    return 3.27M;
                case 39:
                    return 3.61M;
                case 40:
                    return 3.99M;
                case 41:
                    return 5.25M;
                case 42:
                    return 5.8M;
                case 43:
                    return 6.42M;
                case 44:
                    return 7.1M;
                case 45:
                    return 7.87M;
                case 46:
                    return 8.72M;
                case 47:
                    return 9.66M;
                case 48:
                    return 10.71M;
                case 49:
                    return 11.85M;
                case 50:
                    return 13.12M;
                case 51:
                    return 14.49M;
                case 52:
                    return 15.99M;
                case 53:
                    return 17.62M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 23-year term. Ages run from 27 to 52, with rates from 1.42 up
        /// to 16.65. Any other age hits the default.
        /// </summary>
        private decimal BasicRateOption2Male23(int age)
        {
            switch (age)
            {
                case 27:
                    return 1.42M;
                case 28:
                    return 1.51M;
                case 29:
                    return 1.62M;
                case 30:
                    return 1.73M;
                case 31:
                    return 1.86M;
                case 32:
                    return 2.01M;
                case 33:
                    return 2.18M;
                case 34:
                    return 2.37M;
                case 35:
                    return 2.59M;
                case 36:
                    return 2.84M;
                case 37:
                    return 3.12M;
                case 38:
                    return 3.45M;
                case 39:
                    return 3.81M;
                case 40:
                    return 4.22M;
                case 41:
                    return 5.53M;
                case 42:
                    return 6.11M;
                case 43:
                    return 6.76M;
                case 44:
                    return 7.48M;
                case 45:
                    return 8.28M;
                case 46:
                    return 9.16M;
                case 47:
                    return 10.14M;
                case 48:
                    return 11.22M;
                case 49:
                    return 12.41M;
                case 50:
                    return 13.71M;
                case 51:
                    return 15.12M;
                case 52:
                    return 16.65M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 24-year term. Ages run from 26 to 51, with rates from 1.38 up
        /// to 15.74.
        /// </summary>
        private decimal BasicRateOption2Male24(int age)
        {
            switch (age)
            {
                case 26:
                    return 1.38M;
                case 27:
                    return 1.47M;
                case 28:
                    return 1.56M;
                case 29:
                    return 1.67M;
                case 30:
                    return 1.8M;
                case 31:
                    return 1.94M;
                case 32:
                    return 2.09M;
                case 33:
                    return 2.28M;
                case 34:
                    return 2.48M;
                case 35:
                    return 2.72M;
                case 36:
                    return 2.99M;
                case 37:
                    return 3.29M;
                case 38:
                    return 3.64M;
                case 39:
                    return 4.02M;
                case 40:
                    return 4.45M;
                case 41:
                    return 5.83M;
                case 42:
                    return 6.43M;
                case 43:
                    return 7.11M;
                case 44:
                    return 7.86M;
                case 45:
                    return 8.7M;
                case 46:
                    return 9.62M;
                case 47:
                    return 10.63M;
                case 48:
                    return 11.75M;
                case 49:
                    return 12.97M;
                case 50:
                    return 14.3M;
                case 51:
                    return 15.74M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 25-year term. Ages run from 25 to 50, with 26 rates from 1.34
        /// up to 14.89. Ages outside that range give zero.
        /// </summary>
        private decimal BasicRateOption2Male25(int age)
        {
            switch (age)
            {
                case 25:
                    return 1.34M;
                case 26:
                    return 1.42M;
                case 27:
                    return 1.51M;
                case 28:
                    return 1.62M;
                case 29:
                    return 1.73M;
                case 30:
                    return 1.87M;
                case 31:
                    return 2.01M;
                case 32:
                    return 2.19M;
                case 33:
                    return 2.38M;
                case 34:
                    return 2.61M;
                case 35:
                    return 2.86M;
                case 36:
                    return 3.15M;
                case 37:
                    return 3.47M;
                case 38:
                    return 3.84M;
                case 39:
                    return 4.24M;
                case 40:
                    return 4.7M;
                case 41:
                    return 6.13M;
                case 42:
                    return 6.77M;
                case 43:
                    return 7.47M;
                case 44:
                    return 8.26M;
                case 45:
                    return 9.12M;
                case 46:
                    return 10.08M;
                case 47:
                    return 11.13M;
                case 48:
                    return 12.27M;
                case 49:
                    return 13.53M;
                case 50:
                    return 14.89M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 26-year term. Ages run from 24 to 49, with rates from 1.3 up to
        /// 14.08.
        /// </summary>
        private decimal BasicRateOption2Male26(int age)
        {
            switch (age)
            {
                case 24:
                    return 1.3M;
                case 25:
                    return 1.38M;
                case 26:
                    return 1.47M;
                case 27:
                    return 1.57M;
                case 28:
                    return 1.68M;
                case 29:
                    return 1.8M;
                case 30:
                    return 1.94M;
                case 31:
                    return 2.1M;
                case 32:
                    return 2.29M;
                case 33:
                    return 2.5M;
                case 34:
                    return 2.74M;
                case 35:
                    return 3.01M;
                case 36:
                    return 3.32M;
                case 37:
                    return 3.66M;
                case 38:
                    return 4.04M;
                case 39:
                    return 4.47M;
                case 40:
                    return 4.95M;
                case 41:
                    return 6.44M;
                case 42:
                    return 7.11M;
                case 43:
                    return 7.85M;
                case 44:
                    return 8.66M;
                case 45:
                    return 9.56M;
                case 46:
                    return 10.54M;
                case 47:
                    return 11.62M;
                case 48:
                    return 12.8M;
                case 49:
                    return 14.08M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 27-year term. Ages run from 23 to 48, with rates from 1.27 up
        /// to 13.33. Any other age returns zero.
        /// </summary>
        private decimal BasicRateOption2Male27(int age)
        {
            switch (age)
            {
                case 23:
                    return 1.27M;
                case 24:
                    return 1.34M;
                case 25:
                    return 1.42M;
                case 26:
                    return 1.52M;
                case 27:
                    return 1.62M;
                case 28:
                    return 1.74M;
                case 29:
                    return 1.87M;
                case 30:
                    return 2.02M;
                case 31:
                    return 2.2M;
                case 32:
                    return 2.4M;
                case 33:
                    return 2.62M;
                case 34:
                    return 2.88M;
                case 35:
                    return 3.17M;
                case 36:
                    return 3.49M;
                case 37:
                    return 3.86M;
                case 38:
                    return 4.26M;
                case 39:
                    return 4.71M;
                case 40:
                    return 5.22M;
                case 41:
                    return 6.77M;
                case 42:
                    return 7.46M;
                case 43:
                    return 8.23M;
                case 44:
                    return 9.07M;
                case 45:
                    return 10M;
                case 46:
                    return 11.01M;
                case 47:
                    return 12.12M;
                case 48:
                    return 13.33M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 28-year term. Ages run from 22 to 47, with 26 rates from 1.24
        /// up to 12.62.
        /// </summary>
        private decimal BasicRateOption2Male28(int age)
        {
            switch (age)
            {
                case 22:
                    return 1.24M;
                case 23:
                    return 1.31M;
                case 24:
                    return 1.38M;
                case 25:
                    return 1.47M;
                case 26:
                    return 1.57M;
                case 27:
                    return 1.68M;
                case 28:
                    return 1.8M;
                case 29:
                    return 1.95M;
                case 30:
                    return 2.11M;
                case 31:
                    return 2.3M;
                case 32:
                    return 2.52M;
                case 33:
                    return 2.76M;
                case 34:
                    return 3.03M;
                case 35:
                    return 3.34M;
                case 36:
                    return 3.68M;
                case 37:
                    return 4.06M;
                case 38:
                    return 4.49M;
                case 39:
                    return 4.96M;
                case 40:
                    return 5.49M;
                case 41:
                    return 7.1M;
                case 42:
                    return 7.82M;
                case 43:
                    return 8.61M;
                case 44:
                    return 9.48M;
                case 45:
                    return 10.44M;
                case 46:
                    return 11.49M;
                case 47:
                    return 12.62M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 29-year term. Ages run from 21 to 46, with rates from 1.21 up
        /// to 11.95. The default covers every other age.
        /// </summary>
        private decimal BasicRateOption2Male29(int age)
        {
            switch (age)
            {
                case 21:
                    return 1.21M;
                case 22:
                    return 1.27M;
                case 23:
                    return 1.34M;
                case 24:
                    return 1.43M;
                case 25:
                    return 1.52M;
                case 26:
                    return 1.62M;
                case 27:
                    return 1.74M;
                case 28:
                    return 1.88M;
                case 29:
                    return 2.03M;
                case 30:
                    return 2.21M;
                case 31:
                    return 2.41M;
                case 32:
                    return 2.64M;
                case 33:
                    return 2.9M;
                case 34:
                    return 3.19M;
                case 35:
                    return 3.51M;
                case 36:
                    return 3.87M;
                case 37:
                    return 4.27M;
                case 38:
                    return 4.72M;
                case 39:
                    return 5.22M;
                case 40:
                    return 5.77M;
                case 41:
                    return 7.43M;
                case 42:
                    return 8.18M;
                case 43:
                    return 9M;
                case 44:
                    return 9.9M;
                case 45:
                    return 10.88M;
                case 46:
                    return 11.95M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, male, 30-year term. Ages run from 20 to 45, with rates from 1.18 up
        /// to 11.33. Age 20 here compares with 0.92 in the level 30-year table.
        /// </summary>
        private decimal BasicRateOption2Male30(int age)
        {
            switch (age)
            {
                case 20:
                    return 1.18M;
                case 21:
                    return 1.24M;
                case 22:
                    return 1.31M;
                case 23:
                    return 1.39M;
                case 24:
                    return 1.47M;
                case 25:
                    return 1.57M;
                case 26:
                    return 1.68M;
                case 27:
                    return 1.81M;
                case 28:
                    return 1.96M;
                case 29:
                    return 2.12M;
                case 30:
                    return 2.32M;
                case 31:
                    return 2.53M;
                case 32:
                    return 2.77M;
                case 33:
                    return 3.05M;
                case 34:
                    return 3.35M;
                case 35:
                    return 3.69M;
                case 36:
                    return 4.07M;
                case 37:
                    return 4.49M;
                case 38:
                    return 4.96M;
                case 39:
                    return 5.48M;
                case 40:
                    return 6.05M;
                case 41:
                    return 7.78M;
                case 42:
                    return 8.55M;
                case 43:
                    return 9.4M;
                case 44:
                    return 10.32M;
                case 45:
                    return 11.33M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Gives level-option rates by term for any gender other than male. A term outside 10 to 30
        /// falls through to zero, as in the male dispatchers.
        /// </summary>
        private decimal BasicRateOption1Female(int age, int term)
        {
            if (term == 10) return BasicRateOption1Female10(age);
            if (term == 11) return BasicRateOption1Female11(age);
            if (term == 12) return BasicRateOption1Female12(age);
            if (term == 13) return BasicRateOption1Female13(age);
            if (term == 14) return BasicRateOption1Female14(age);
            if (term == 15) return BasicRateOption1Female15(age);
            if (term == 16) return BasicRateOption1Female16(age);
            if (term == 17) return BasicRateOption1Female17(age);
            if (term == 18) return BasicRateOption1Female18(age);
            if (term == 19) return BasicRateOption1Female19(age);
            if (term == 20) return BasicRateOption1Female20(age);
            if (term == 21) return BasicRateOption1Female21(age);
            if (term == 22) return BasicRateOption1Female22(age);
            if (term == 23) return BasicRateOption1Female23(age);
            if (term == 24) return BasicRateOption1Female24(age);
            if (term == 25) return BasicRateOption1Female25(age);
            if (term == 26) return BasicRateOption1Female26(age);
            if (term == 27) return BasicRateOption1Female27(age);
            if (term == 28) return BasicRateOption1Female28(age);
            if (term == 29) return BasicRateOption1Female29(age);
            if (term == 30) return BasicRateOption1Female30(age);
            return decimal.Zero;
        }
        /// <summary>
        /// Level option, female tables, 10-year term. Ages run from 40 to 65, with 26 rates from
        /// 3.72 up to 13.92. At age 40 this compares with 1.69 in the male table for the same term,
        /// while at 65 it is lower than the male 23.77.
        /// </summary>
        private decimal BasicRateOption1Female10(int age)
        {
            switch (age)
            {
                case 40:
                    return 3.72M;
                // From age 40 to 41 the rate goes from 3.72 to 4.31, a step of 0.59. The next
                // step, from 41 to 42, is 0.26.
                case 41:
                    return 4.31M;
                case 42:
                    return 4.57M;
                case 43:
                    return 4.84M;
                case 44:
                    return 5.11M;
                case 45:
                    return 5.39M;
                case 46:
                    return 5.68M;
                case 47:
                    return 5.98M;
                case 48:
                    return 6.29M;
                case 49:
                    return 6.6M;
                case 50:
                    return 6.93M;
                case 51:
                    return 7.28M;
                case 52:
                    return 7.63M;
                case 53:
                    return 8M;
                case 54:
                    return 8.39M;
                case 55:
                    return 8.8M;
                case 56:
                    return 9.21M;
                case 57:
                    return 9.63M;
                case 58:
                    return 10.06M;
                case 59:
                    return 10.52M;
                case 60:
                    return 10.99M;
                case 61:
                    return 11.5M;
                case 62:
                    return 12.04M;
                case 63:
                    return 12.62M;
                case 64:
                    return 13.25M;
                case 65:
                    return 13.92M;
                // Any age outside 40 to 65 lands here and returns zero.
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 11-year term. Ages run from 39 to 64, with rates from 3.57
        /// up to 13.5. Any other age gives zero.
        /// </summary>
        private decimal BasicRateOption1Female11(int age)
        {
            switch (age)
            {
                case 39:
                    return 3.57M;
                case 40:
                    return 3.81M;
                case 41:
                    return 4.4M;
                case 42:
                    return 4.66M;
                case 43:
                    return 4.92M;
                case 44:
                    return 5.2M;
                case 45:
                    return 5.48M;
                case 46:
                    return 5.78M;
                case 47:
                    return 6.08M;
                case 48:
                    return 6.39M;
                case 49:
                    return 6.72M;
                case 50:
                    return 7.05M;
                case 51:
                    return 7.39M;
                case 52:
                    return 7.75M;
                case 53:
                    return 8.13M;
                case 54:
                    return 8.51M;
                case 55:
                    return 8.92M;
                case 56:
                    return 9.34M;
                case 57:
                    return 9.77M;
                case 58:
                    return 10.21M;
                case 59:
                    return 10.67M;
                case 60:
                    return 11.17M;
                case 61:
                    return 11.69M;
                case 62:
                    return 12.25M;
                case 63:
                    return 12.85M;
                case 64:
                    return 13.5M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 12-year term. Ages run from 38 to 63, with 26 rates from
        /// 3.41 up to 13.09.
        /// </summary>
        private decimal BasicRateOption1Female12(int age)
        {
            switch (age)
            {
                case 38:
                    return 3.41M;
                case 39:
                    return 3.66M;
                case 40:
                    return 3.9M;
                case 41:
                    return 4.49M;
                case 42:
                    return 4.75M;
                case 43:
                    return 5.01M;
                case 44:
                    return 5.29M;
                case 45:
                    return 5.58M;
                case 46:
                    return 5.88M;
                case 47:
                    return 6.19M;
                case 48:
                    return 6.51M;
                case 49:
                    return 6.83M;
                case 50:
                    return 7.17M;
                case 51:
                    return 7.52M;
                case 52:
                    return 7.88M;
                case 53:
                    return 8.25M;
                case 54:
                    return 8.65M;
                case 55:
                    return 9.06M;
                case 56:
                    return 9.48M;
                case 57:
                    return 9.92M;
                case 58:
                    return 10.37M;
                case 59:
                    return 10.85M;
                case 60:
                    return 11.36M;
                case 61:
                    return 11.9M;
                case 62:
                    return 12.47M;
                case 63:
                    return 13.09M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 13-year term. Ages run from 37 to 62, since age plus 13
        /// must lie between 50 and 75. Rates range from 3.27 up to 12.71.
        /// </summary>
        private decimal BasicRateOption1Female13(int age)
        {
            switch (age)
            {
                case 37:
                    return 3.27M;
                case 38:
                    return 3.5M;
                case 39:
                    return 3.75M;
                case 40:
                    return 3.99M;
                case 41:
                    return 4.58M;
                case 42:
                    return 4.84M;
                case 43:
                    return 5.11M;
                case 44:
                    return 5.39M;
                case 45:
                    return 5.69M;
                case 46:
                    return 5.99M;
                case 47:
                    return 6.3M;
                case 48:
                    return 6.62M;
                case 49:
                    return 6.95M;
                case 50:
                    return 7.29M;
                case 51:
                    return 7.64M;
                case 52:
                    return 8.01M;
                case 53:
                    return 8.38M;
                case 54:
                    return 8.78M;
                case 55:
                    return 9.2M;
                case 56:
                    return 9.63M;
                case 57:
                    return 10.07M;
                case 58:
                    return 10.54M;
                case 59:
                    return 11.03M;
                case 60:
                    return 11.56M;
                case 61:
                    return 12.12M;
                case 62:
                    return 12.71M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 14-year term. Ages run from 36 to 61, with rates from 3.13
        /// up to 12.35. Ages outside that range hit the default.
        /// </summary>
        private decimal BasicRateOption1Female14(int age)
        {
            switch (age)
            {
                case 36:
                    return 3.13M;
                case 37:
                    return 3.36M;
                case 38:
                    return 3.59M;
                case 39:
                    return 3.83M;
                case 40:
                    return 4.08M;
                case 41:
                    return 4.67M;
                case 42:
                    return 4.93M;
                case 43:
                    return 5.21M;
                case 44:
                    return 5.5M;
                case 45:
                    return 5.79M;
                case 46:
                    return 6.1M;
                case 47:
                    return 6.42M;
                case 48:
                    return 6.74M;
                case 49:
                    return 7.07M;
                case 50:
                    return 7.41M;
                case 51:
                    return 7.77M;
                case 52:
                    return 8.14M;
                case 53:
                    return 8.52M;
                case 54:
                    return 8.92M;
                case 55:
                    return 9.35M;
                case 56:
                    return 9.78M;
                case 57:
                    return 10.24M;
                case 58:
                    return 10.72M;
                case 59:
                    return 11.23M;
                case 60:
                    return 11.77M;
                case 61:
                    return 12.35M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 15-year term. Ages run from 35 to 60, with 26 rates from
        /// 3.04 up to 12.19.
        /// </summary>
        private decimal BasicRateOption1Female15(int age)
        {
            switch (age)
            {
                case 35:
                    return 3.04M;
                case 36:
                    return 3.26M;
                case 37:
                    return 3.49M;
                case 38:
                    return 3.74M;
                case 39:
                    return 3.98M;
                case 40:
                    return 4.24M;
                case 41:
                    return 4.83M;
                case 42:
                    return 5.11M;
                case 43:
                    return 5.39M;
                case 44:
                    return 5.69M;
                case 45:
                    return 5.99M;
                case 46:
                    return 6.31M;
                case 47:
                    return 6.63M;
                case 48:
                    return 6.96M;
                case 49:
                    return 7.31M;
                case 50:
                    return 7.66M;
                case 51:
                    return 8.02M;
                case 52:
                    return 8.4M;
                case 53:
                    return 8.79M;
                case 54:
                    return 9.21M;
                case 55:
                    return 9.65M;
                case 56:
                    return 10.11M;
                case 57:
                    return 10.58M;
                case 58:
                    return 11.09M;
                case 59:
                    return 11.62M;
                case 60:
                    return 12.19M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 16-year term. Ages run from 34 to 59, with rates from 2.9
        /// up to 11.83. Any other age returns zero.
        /// </summary>
        private decimal BasicRateOption1Female16(int age)
        {
            switch (age)
            {
                case 34:
                    return 2.9M;
                case 35:
                    return 3.12M;
                case 36:
                    return 3.34M;
                case 37:
                    return 3.58M;
                case 38:
                    return 3.82M;
                case 39:
                    return 4.07M;
                case 40:
                    return 4.33M;
                case 41:
                    return 4.93M;
                case 42:
                    return 5.21M;
                case 43:
                    return 5.5M;
                case 44:
                    return 5.79M;
                case 45:
                    return 6.1M;
                case 46:
                    return 6.42M;
                case 47:
                    return 6.75M;
                case 48:
                    return 7.08M;
                case 49:
                    return 7.43M;
                case 50:
                    return 7.78M;
                case 51:
                    return 8.15M;
                case 52:
                    return 8.53M;
                case 53:
                    return 8.93M;
                case 54:
                    return 9.36M;
                case 55:
                    return 9.81M;
                case 56:
                    return 10.28M;
                case 57:
                    return 10.77M;
                case 58:
                    return 11.29M;
                case 59:
                    return 11.83M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 17-year term. Ages run from 33 to 58, with rates from 2.77
        /// up to 11.49.
        /// </summary>
        private decimal BasicRateOption1Female17(int age)
        {
            switch (age)
            {
                case 33:
                    return 2.77M;
                case 34:
                    return 2.98M;
                case 35:
                    return 3.2M;
                case 36:
                    return 3.43M;
                case 37:
                    return 3.66M;
                case 38:
                    return 3.91M;
                case 39:
                    return 4.16M;
                case 40:
                    return 4.42M;
                case 41:
                    return 5.03M;
                case 42:
                    return 5.31M;
                case 43:
                    return 5.6M;
                case 44:
                    return 5.9M;
                case 45:
                    return 6.21M;
                case 46:
                    return 6.53M;
                case 47:
                    return 6.86M;
                case 48:
                    return 7.2M;
                case 49:
                    return 7.55M;
                case 50:
                    return 7.9M;
                case 51:
                    return 8.28M;
                case 52:
                    return 8.67M;
                case 53:
                    return 9.08M;
                case 54:
                    return 9.51M;
                case 55:
                    return 9.97M;
                case 56:
                    return 10.45M;
                case 57:
                    return 10.96M;
                case 58:
                    return 11.49M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 18-year term. Ages run from 32 to 57, with 26 rates from
        /// 2.65 up to 11.15. Other ages give zero.
        /// </summary>
        private decimal BasicRateOption1Female18(int age)
        {
            switch (age)
            {
                case 32:
                    return 2.65M;
                case 33:
                    return 2.85M;
                case 34:
                    return 3.06M;
                case 35:
                    return 3.28M;
                case 36:
                    return 3.51M;
                case 37:
                    return 3.75M;
                case 38:
                    return 3.99M;
                case 39:
                    return 4.25M;
                case 40:
                    return 4.52M;
                case 41:
                    return 5.12M;
                case 42:
                    return 5.41M;
                case 43:
                    return 5.7M;
                case 44:
                    return 6.01M;
                case 45:
                    return 6.32M;
                case 46:
                    return 6.64M;
                case 47:
                    return 6.98M;
                case 48:
                    return 7.32M;
                case 49:
                    return 7.67M;
                case 50:
                    return 8.03M;
                case 51:
                    return 8.41M;
                case 52:
                    return 8.81M;
                case 53:
                    return 9.23M;
                case 54:
                    return 9.67M;
                case 55:
                    return 10.14M;
                case 56:
                    return 10.64M;
                case 57:
                    return 11.15M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 19-year term. Ages run from 31 to 56, with rates from 2.53
        /// up to 10.82.
        /// </summary>
        private decimal BasicRateOption1Female19(int age)
        {
            switch (age)
            {
                case 31:
                    return 2.53M;
                case 32:
                    return 2.73M;
                case 33:
                    return 2.93M;
                case 34:
                    return 3.14M;
                case 35:
                    return 3.36M;
                case 36:
                    return 3.59M;
                case 37:
                    return 3.83M;
                case 38:
                    return 4.08M;
                case 39:
                    return 4.34M;
                case 40:
                    return 4.61M;
                case 41:
                    return 5.22M;
                case 42:
                    return 5.51M;
                case 43:
                    return 5.81M;
                case 44:
                    return 6.11M;
                case 45:
                    return 6.43M;
                case 46:
                    return 6.76M;
                case 47:
                    return 7.09M;
                case 48:
                    return 7.44M;
                case 49:
                    return 7.79M;
                case 50:
                    return 8.16M;
                case 51:
                    return 8.55M;
                case 52:
                    return 8.95M;
                case 53:
                    return 9.38M;
                case 54:
                    return 9.84M;
                case 55:
                    return 10.32M;
                case 56:
                    return 10.82M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 20-year term. Ages run from 30 to 55, with rates from 2.42
        /// up to 10.5. At age 45 the rate is 6.54, against 5.09 in the male table for the same
        /// term.
        /// </summary>
        private decimal BasicRateOption1Female20(int age)
        {
            switch (age)
            {
                case 30:
                    return 2.42M;
                case 31:
                    return 2.61M;
                case 32:
                    return 2.8M;
                case 33:
                    return 3M;
                case 34:
                    return 3.22M;
                case 35:
                    return 3.44M;
                case 36:
                    return 3.67M;
                case 37:
                    return 3.92M;
                case 38:
                    return 4.17M;
                case 39:
                    return 4.43M;
                case 40:
                    return 4.7M;
                case 41:
                    return 5.32M;
                case 42:
                    return 5.61M;
                case 43:
                    return 5.91M;
                case 44:
                    return 6.22M;
                case 45:
                    return 6.54M;
                case 46:
                    return 6.87M;
                case 47:
                    return 7.21M;
                case 48:
                    return 7.56M;
                case 49:
                    return 7.92M;
                case 50:
                    return 8.29M;
                case 51:
                    return 8.69M;
                case 52:
                    return 9.1M;
                case 53:
                    return 9.54M;
                case 54:
                    return 10.01M;
                case 55:
                    return 10.5M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 21-year term. Ages run from 29 to 54, with 26 rates from
        /// 2.31 up to 10.18. Any other age hits the default.
        /// </summary>
        private decimal BasicRateOption1Female21(int age)
        {
            switch (age)
            {
                case 29:
                    return 2.31M;
                case 30:
                    return 2.49M;
                case 31:
                    return 2.68M;
                case 32:
                    return 2.87M;
                case 33:
                    return 3.08M;
                case 34:
                    return 3.29M;
                case 35:
                    return 3.52M;
                case 36:
                    return 3.75M;
                case 37:
                    return 4M;
                case 38:
                    return 4.26M;
                case 39:
                    return 4.52M;
                case 40:
                    return 4.8M;
                case 41:
                    return 5.42M;
                case 42:
                    return 5.71M;
                case 43:
                    return 6.01M;
                case 44:
                    return 6.33M;
                case 45:
                    return 6.65M;
                case 46:
                    return 6.98M;
                case 47:
                    return 7.32M;
                case 48:
                    return 7.68M;
                case 49:
                    return 8.04M;
                case 50:
                    return 8.43M;
                case 51:
                    return 8.83M;
                case 52:
                    return 9.26M;
                case 53:
                    return 9.7M;
                case 54:
                    return 10.18M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 22-year term. Ages run from 28 to 53, with rates from 2.21
        /// up to 9.87.
        /// </summary>
        private decimal BasicRateOption1Female22(int age)
        {
            switch (age)
            {
                case 28:
                    return 2.21M;
                case 29:
                    return 2.38M;
                case 30:
                    return 2.56M;
                case 31:
                    return 2.75M;
                case 32:
                    return 2.94M;
                case 33:
                    return 3.15M;
                case 34:
                    return 3.37M;
                case 35:
                    return 3.6M;
                case 36:
                    return 3.84M;
                case 37:
                    return 4.09M;
                case 38:
                    return 4.35M;
                case 39:
                    return 4.61M;
                case 40:
                    return 4.89M;
                case 41:
                    return 5.52M;
                case 42:
                    return 5.81M;
                case 43:
                    return 6.12M;
                case 44:
                    return 6.43M;
                case 45:
                    return 6.76M;
                case 46:
                    return 7.09M;
                case 47:
                    return 7.44M;
                case 48:
                    return 7.8M;
                case 49:
                    return 8.17M;
                case 50:
                    return 8.57M;
                case 51:
                    return 8.98M;
                case 52:
                    return 9.41M;
                case 53:
                    return 9.87M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 23-year term. Ages run from 27 to 52, with rates from 2.11
        /// up to 9.57. Ages outside that range return zero.
        /// </summary>
        private decimal BasicRateOption1Female23(int age)
        {
            switch (age)
            {
                case 27:
                    return 2.11M;
                case 28:
                    return 2.27M;
                case 29:
                    return 2.45M;
                case 30:
                    return 2.63M;
                case 31:
                    return 2.82M;
                case 32:
                    return 3.01M;
                case 33:
                    return 3.22M;
                case 34:
                    return 3.45M;
                case 35:
                    return 3.68M;
                case 36:
                    return 3.92M;
                case 37:
                    return 4.17M;
                case 38:
                    return 4.43M;
                case 39:
                    return 4.71M;
                case 40:
                    return 4.98M;
                case 41:
                    return 5.61M;
                case 42:
                    return 5.91M;
                case 43:
                    return 6.22M;
                case 44:
                    return 6.54M;
                case 45:
                    return 6.86M;
                case 46:
                    return 7.21M;
                case 47:
                    return 7.56M;
                case 48:
                    return 7.92M;
                case 49:
                    return 8.31M;
                case 50:
                    return 8.71M;
                case 51:
                    return 9.13M;
                case 52:
                    return 9.57M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 24-year term. Ages run from 26 to 51, with 26 rates from
        /// 2.01 up to 9.28.
        /// </summary>
        private decimal BasicRateOption1Female24(int age)
        {
            switch (age)
            {
                case 26:
                    return 2.01M;
                case 27:
                    return 2.17M;
                case 28:
                    return 2.34M;
                case 29:
                    return 2.51M;
                case 30:
                    return 2.69M;
                case 31:
                    return 2.88M;
                case 32:
                    return 3.09M;
                case 33:
                    return 3.3M;
                case 34:
                    return 3.52M;
                case 35:
                    return 3.76M;
                case 36:
                    return 4M;
                case 37:
                    return 4.26M;
                case 38:
                    return 4.52M;
                case 39:
                    return 4.79M;
                case 40:
                    return 5.08M;
                case 41:
                    return 5.71M;
                case 42:
                    return 6.01M;
                case 43:
                    return 6.32M;
                case 44:
                    return 6.64M;
                case 45:
                    return 6.97M;
                case 46:
                    return 7.32M;
                case 47:
                    return 7.68M;
                case 48:
                    return 8.05M;
                case 49:
                    return 8.44M;
                case 50:
                    return 8.85M;
                case 51:
                    return 9.28M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 25-year term. Ages run from 25 to 50, with rates from 1.92
        /// up to 9. Any other age gives zero.
        /// </summary>
        private decimal BasicRateOption1Female25(int age)
        {
            switch (age)
            {
                case 25:
                    return 1.92M;
                case 26:
                    return 2.07M;
                case 27:
                    return 2.23M;
                case 28:
                    return 2.4M;
                case 29:
                    return 2.57M;
                case 30:
                    return 2.76M;
                case 31:
                    return 2.95M;
                case 32:
                    return 3.16M;
                case 33:
                    return 3.37M;
                case 34:
                    return 3.6M;
                case 35:
                    return 3.84M;
                case 36:
                    return 4.08M;
                case 37:
                    return 4.34M;
                case 38:
                    return 4.61M;
                case 39:
                    return 4.88M;
                case 40:
                    return 5.17M;
                case 41:
                    return 5.8M;
                case 42:
                    return 6.11M;
                case 43:
                    return 6.42M;
                case 44:
                    return 6.75M;
                case 45:
                    return 7.08M;
                case 46:
                    return 7.44M;
                case 47:
                    return 7.8M;
                case 48:
                    return 8.18M;
                case 49:
                    return 8.58M;
                case 50:
                    return 9M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 26-year term. Ages run from 24 to 49, since age plus 26
        /// must lie between 50 and 75. Rates range from 1.84 up to 8.72.
        /// </summary>
        private decimal BasicRateOption1Female26(int age)
        {
            switch (age)
            {
                case 24:
                    return 1.84M;
                case 25:
                    return 1.98M;
                case 26:
                    return 2.13M;
                case 27:
                    return 2.29M;
                case 28:
                    return 2.46M;
                case 29:
                    return 2.64M;
                case 30:
                    return 2.82M;
                case 31:
                    return 3.02M;
                case 32:
                    return 3.23M;
                case 33:
                    return 3.45M;
                case 34:
                    return 3.68M;
                case 35:
                    return 3.92M;
                case 36:
                    return 4.17M;
                case 37:
                    return 4.43M;
                case 38:
                    return 4.69M;
                case 39:
                    return 4.97M;
                case 40:
                    return 5.26M;
                case 41:
                    return 5.9M;
                case 42:
                    return 6.21M;
                case 43:
                    return 6.52M;
                case 44:
                    return 6.85M;
                case 45:
                    return 7.2M;
                case 46:
                    return 7.56M;
                case 47:
                    return 7.93M;
                case 48:
                    return 8.32M;
                case 49:
                    return 8.72M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 27-year term. Ages run from 23 to 48, with 26 rates from
        /// 1.76 up to 8.45.
        /// </summary>
        private decimal BasicRateOption1Female27(int age)
        {
            switch (age)
            {
                case 23:
                    return 1.76M;
                case 24:
                    return 1.89M;
                case 25:
                    return 2.04M;
                case 26:
                    return 2.19M;
                case 27:
                    return 2.35M;
                case 28:
                    return 2.52M;
                case 29:
                    return 2.7M;
                case 30:
                    return 2.89M;
                case 31:
                    return 3.09M;
                case 32:
                    return 3.3M;
                case 33:
                    return 3.52M;
                case 34:
                    return 3.75M;
                case 35:
                    return 3.99M;
                case 36:
                    return 4.25M;
                case 37:
                    return 4.51M;
                case 38:
                    return 4.78M;
                case 39:
                    return 5.06M;
                case 40:
                    return 5.35M;
                case 41:
                    return 5.99M;
                case 42:
                    return 6.3M;
                case 43:
                    return 6.62M;
                case 44:
                    return 6.96M;
                case 45:
                    return 7.31M;
                case 46:
                    return 7.68M;
                case 47:
                    return 8.06M;
                case 48:
                    return 8.45M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 28-year term. Ages run from 22 to 47, with rates from 1.68
        /// up to 8.18. The default covers every other age.
        /// </summary>
        private decimal BasicRateOption1Female28(int age)
        {
            switch (age)
            {
                case 22:
                    return 1.68M;
                case 23:
                    return 1.81M;
                case 24:
                    return 1.94M;
                case 25:
                    return 2.09M;
                case 26:
                    return 2.24M;
                case 27:
                    return 2.41M;
                case 28:
                    return 2.58M;
                case 29:
                    return 2.76M;
                case 30:
                    return 2.96M;
                case 31:
                    return 3.16M;
                case 32:
                    return 3.37M;
                case 33:
                    return 3.59M;
                case 34:
                    return 3.83M;
                case 35:
                    return 4.07M;
                case 36:
                    return 4.32M;
                case 37:
                    return 4.59M;
                case 38:
                    return 4.86M;
                case 39:
                    return 5.14M;
                case 40:
                    return 5.44M;
                case 41:
                    return 6.09M;
                case 42:
                    return 6.4M;
                case 43:
                    return 6.73M;
                case 44:
                    return 7.07M;
                case 45:
                    return 7.43M;
                case 46:
                    return 7.8M;
                case 47:
                    return 8.18M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 29-year term. Ages run from 21 to 46, with rates from 1.61
        /// up to 7.92.
        /// </summary>
        private decimal BasicRateOption1Female29(int age)
        {
            switch (age)
            {
                case 21:
                    return 1.61M;
                case 22:
                    return 1.73M;
                case 23:
                    return 1.86M;
                case 24:
                    return 2M;
                case 25:
                    return 2.14M;
                case 26:
                    return 2.3M;
                case 27:
                    return 2.47M;
                case 28:
                    return 2.64M;
                case 29:
                    return 2.83M;
                case 30:
                    return 3.02M;
                case 31:
                    return 3.23M;
                case 32:
                    return 3.44M;
                case 33:
                    return 3.67M;
                case 34:
                    return 3.9M;
                case 35:
                    return 4.15M;
                case 36:
                    return 4.4M;
                case 37:
                    return 4.67M;
                case 38:
                    return 4.94M;
                case 39:
                    return 5.23M;
                case 40:
                    return 5.52M;
                case 41:
                    return 6.18M;
                case 42:
                    return 6.5M;
                case 43:
                    return 6.83M;
                case 44:
                    return 7.18M;
                case 45:
                    return 7.54M;
                case 46:
                    return 7.92M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Level option, female tables, 30-year term. Ages run from 20 to 45, with rates from 1.54
        /// up to 7.66. The youngest entry age, 20, is priced here.
        /// </summary>
        private decimal BasicRateOption1Female30(int age)
        {
            switch (age)
            {
                case 20:
                    return 1.54M;
                case 21:
                    return 1.66M;
                case 22:
                    return 1.78M;
                case 23:
                    return 1.91M;
                case 24:
                    return 2.05M;
                case 25:
                    return 2.2M;
                case 26:
                    return 2.36M;
                case 27:
                    return 2.52M;
                case 28:
                    return 2.7M;
                case 29:
                    return 2.89M;
                case 30:
                    return 3.09M;
                case 31:
                    return 3.29M;
                case 32:
                    return 3.51M;
                case 33:
                    return 3.74M;
                case 34:
                    return 3.97M;
                case 35:
                    return 4.22M;
                case 36:
                    return 4.48M;
                case 37:
                    return 4.75M;
                case 38:
                    return 5.03M;
                case 39:
                    return 5.31M;
                case 40:
                    return 5.61M;
                case 41:
                    return 6.28M;
                case 42:
                    return 6.6M;
                case 43:
                    return 6.94M;
                case 44:
                    return 7.29M;
                case 45:
                    return 7.66M;
                default:
                    return decimal.Zero;
            }
        }
        /// <summary>
        /// Gives increasing-option rates by term for any gender other than male and any option
        /// other than level. A term outside 10 to 30 gives zero.
        /// </summary>
        private decimal BasicRateOption2Female(int age, int term)
        {
            if (term == 10) return BasicRateOption2Female10(age);
            if (term == 11) return BasicRateOption2Female11(age);
            if (term == 12) return BasicRateOption2Female12(age);
            if (term == 13) return BasicRateOption2Female13(age);
            if (term == 14) return BasicRateOption2Female14(age);
            if (term == 15) return BasicRateOption2Female15(age);
            if (term == 16) return BasicRateOption2Female16(age);
            if (term == 17) return BasicRateOption2Female17(age);
            if (term == 18) return BasicRateOption2Female18(age);
            if (term == 19) return BasicRateOption2Female19(age);
            if (term == 20) return BasicRateOption2Female20(age);
            if (term == 21) return BasicRateOption2Female21(age);
            if (term == 22) return BasicRateOption2Female22(age);
            if (term == 23) return BasicRateOption2Female23(age);
            if (term == 24) return BasicRateOption2Female24(age);
            if (term == 25) return BasicRateOption2Female25(age);
            if (term == 26) return BasicRateOption2Female26(age);
            if (term == 27) return BasicRateOption2Female27(age);
            if (term == 28) return BasicRateOption2Female28(age);
            if (term == 29) return BasicRateOption2Female29(age);
            if (term == 30) return BasicRateOption2Female30(age);
            return decimal.Zero;
        }
        /// <summary>
        /// Increasing option, female tables, 10-year term. Ages run from 40 to 65, with 26 rates
        /// from 4.93 up to 18.49. At age 40 this compares with 3.72 in the female level table and
        /// 2.18 in the male increasing table.
        /// </summary>
        private decimal BasicRateOption2Female10(int age)
        {
            switch (age)
            {
                case 40:
                    return 4.93M;
                // From age 40 to 41 the rate goes from 4.93 to 5.6, a step of 0.67. The next step,
                // from 41 to 42, is 0.35.
                case 41:
                    return 5.6M;
                case 42:
                    return 5.95M;
                case 43:
                    return 6.31M;
                case 44:
                    return 6.67M;
                case 45:
                    return 7.04M;
                case 46:
                    return 7.42M;
                case 47:
                    return 7.82M;
                case 48:
                    return 8.23M;
                case 49:
                    return 8.66M;
                case 50:
                    return 9.1M;
                case 51:
                    return 9.56M;
                case 52:
                    return 10.04M;
                case 53:
                    return 10.54M;
                case 54:
                    return 11.05M;
                case 55:
                    return 11.59M;
                case 56:
                    return 12.13M;
                case 57:
                    return 12.69M;
                case 58:
                    return 13.27M;
                case 59:
                    return 13.88M;
                case 60:
                    return 14.51M;
                case 61:
                    return 15.19M;
                case 62:
                    return 15.92M;
                case 63:
                    return 16.71M;
                case 64:
                    return 17.57M;
                case 65:
                    return 18.49M;
                // Any age outside 40 to 65 lands here and returns zero.
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 11-year term. Ages run from 39 to 64, with rates from
        /// 4.77 up to 18.07. Any other age gives zero.
        /// </summary>
        private decimal BasicRateOption2Female11(int age)
        {
            switch (age)
            {
                case 39:
                    return 4.77M;
                case 40:
                    return 5.1M;
                case 41:
                    return 5.77M;
                case 42:
                    return 6.13M;
                case 43:
                    return 6.48M;
                case 44:
                    return 6.85M;
                case 45:
                    return 7.23M;
                case 46:
                    return 7.63M;
                case 47:
                    return 8.03M;
                case 48:
                    return 8.45M;
                case 49:
                    return 8.89M;
                case 50:
                    return 9.34M;
                case 51:
                    return 9.81M;
                case 52:
                    return 10.3M;
                case 53:
                    return 10.8M;
                case 54:
                    return 11.33M;
                case 55:
                    return 11.87M;
                case 56:
                    return 12.43M;
                case 57:
                    return 13M;
                case 58:
                    return 13.6M;
                case 59:
                    return 14.22M;
                case 60:
                    return 14.89M;
                case 61:
                    return 15.6M;
                case 62:
                    return 16.37M;
                case 63:
                    return 17.19M;
                case 64:
                    return 18.07M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 12-year term. Ages run from 38 to 63, with 26 rates
        /// from 4.6 up to 17.66.
        /// </summary>
        private decimal BasicRateOption2Female12(int age)
        {
            switch (age)
            {
                case 38:
                    return 4.6M;
                case 39:
                    return 4.93M;
                case 40:
                    return 5.26M;
                case 41:
                    return 5.94M;
                case 42:
                    return 6.29M;
                case 43:
                    return 6.65M;
                case 44:
                    return 7.03M;
                case 45:
                    return 7.42M;
                case 46:
                    return 7.83M;
                case 47:
                    return 8.24M;
                case 48:
                    return 8.67M;
                case 49:
                    return 9.12M;
                case 50:
                    return 9.58M;
                case 51:
                    return 10.05M;
                case 52:
                    return 10.55M;
                case 53:
                    return 11.06M;
                case 54:
                    return 11.59M;
                case 55:
                    return 12.15M;
                case 56:
                    return 12.72M;
                case 57:
                    return 13.31M;
                case 58:
                    return 13.92M;
                case 59:
                    return 14.57M;
                case 60:
                    return 15.27M;
                case 61:
                    return 16.01M;
                case 62:
                    return 16.81M;
                case 63:
                    return 17.66M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 13-year term. Ages run from 37 to 62, with rates from
        /// 4.43 up to 17.25. Ages outside that range hit the default.
        /// </summary>
        private decimal BasicRateOption2Female13(int age)
        {
            switch (age)
            {
                case 37:
                    return 4.43M;
                case 38:
                    return 4.75M;
                case 39:
                    return 5.08M;
                case 40:
                    return 5.42M;
                case 41:
                    return 6.1M;
                case 42:
                    return 6.46M;
                case 43:
                    return 6.83M;
                case 44:
                    return 7.21M;
                case 45:
                    return 7.61M;
                case 46:
                    return 8.03M;
                case 47:
                    return 8.45M;
                case 48:
                    return 8.89M;
                case 49:
                    return 9.34M;
                case 50:
                    return 9.81M;
                case 51:
                    return 10.29M;
                case 52:
                    return 10.79M;
                case 53:
                    return 11.31M;
                case 54:
                    return 11.85M;
                case 55:
                    return 12.42M;
                case 56:
                    return 13M;
                case 57:
                    return 13.61M;
                case 58:
                    return 14.25M;
                case 59:
                    return 14.93M;
                case 60:
                    return 15.65M;
                case 61:
                    return 16.42M;
                case 62:
                    return 17.25M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 14-year term. Ages run from 36 to 61, with rates from
        /// 4.26 up to 16.84.
        /// </summary>
        private decimal BasicRateOption2Female14(int age)
        {
            switch (age)
            {
                case 36:
                    return 4.26M;
                case 37:
                    return 4.58M;
                case 38:
                    return 4.9M;
                case 39:
                    return 5.24M;
                case 40:
                    return 5.58M;
                case 41:
                    return 6.26M;
                case 42:
                    return 6.62M;
                case 43:
                    return 7M;
                case 44:
                    return 7.4M;
                case 45:
                    return 7.8M;
                case 46:
                    return 8.23M;
                case 47:
                    return 8.66M;
                case 48:
                    return 9.1M;
                case 49:
                    return 9.56M;
                case 50:
                    return 10.03M;
                case 51:
                    return 10.52M;
                case 52:
                    return 11.03M;
                case 53:
                    return 11.56M;
                case 54:
                    return 12.11M;
                case 55:
                    return 12.69M;
                case 56:
                    return 13.29M;
                case 57:
                    return 13.92M;
                case 58:
                    return 14.59M;
                case 59:
                    return 15.29M;
                case 60:
                    return 16.04M;
                case 61:
                    return 16.84M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 15-year term. Ages run from 35 to 60, with 26 rates
        /// from 4.16 up to 16.69. Any other age returns zero.
        /// </summary>
        private decimal BasicRateOption2Female15(int age)
        {
            switch (age)
            {
                case 35:
                    return 4.16M;
                case 36:
                    return 4.47M;
                case 37:
                    return 4.79M;
                case 38:
                    return 5.12M;
                case 39:
                    return 5.47M;
                case 40:
                    return 5.82M;
                case 41:
                    return 6.52M;
                case 42:
                    return 6.9M;
                case 43:
                    return 7.29M;
                case 44:
                    return 7.7M;
                case 45:
                    return 8.12M;
                case 46:
                    return 8.55M;
                case 47:
                    return 9M;
                case 48:
                    return 9.45M;
                case 49:
                    return 9.93M;
                case 50:
                    return 10.41M;
                case 51:
                    return 10.92M;
                case 52:
                    return 11.44M;
                case 53:
                    return 11.99M;
                case 54:
                    return 12.57M;
                case 55:
                    return 13.17M;
                case 56:
                    return 13.8M;
                case 57:
                    return 14.46M;
                case 58:
                    return 15.16M;
                case 59:
                    return 15.9M;
                case 60:
                    return 16.69M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 16-year term. Ages run from 34 to 59, with rates from
        /// 3.99 up to 16.26.
        /// </summary>
        private decimal BasicRateOption2Female16(int age)
        {
            switch (age)
            {
                case 34:
                    return 3.99M;
                case 35:
                    return 4.29M;
                case 36:
                    return 4.6M;
                case 37:
                    return 4.93M;
                case 38:
                    return 5.27M;
                case 39:
                    return 5.61M;
                case 40:
                    return 5.97M;
                case 41:
                    return 6.67M;
                case 42:
                    return 7.06M;
                case 43:
                    return 7.46M;
                case 44:
                    return 7.87M;
                case 45:
                    return 8.3M;
                case 46:
                    return 8.74M;
                case 47:
                    return 9.19M;
                case 48:
                    return 9.66M;
                case 49:
                    return 10.13M;
                case 50:
                    return 10.63M;
                case 51:
                    return 11.14M;
                case 52:
                    return 11.68M;
                case 53:
                    return 12.23M;
                case 54:
                    return 12.82M;
                case 55:
                    return 13.44M;
                case 56:
                    return 14.09M;
                case 57:
                    return 14.78M;
                case 58:
                    return 15.5M;
                case 59:
                    return 16.26M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 17-year term. Ages run from 33 to 58, since age plus
        /// 17 must lie between 50 and 75. Rates range from 3.82 up to 15.84.
        /// </summary>
        private decimal BasicRateOption2Female17(int age)
        {
            switch (age)
            {
                case 33:
                    return 3.82M;
                case 34:
                    return 4.11M;
                case 35:
                    return 4.42M;
                case 36:
                    return 4.74M;
                case 37:
                    return 5.06M;
                case 38:
                    return 5.4M;
                case 39:
                    return 5.76M;
                case 40:
                    return 6.12M;
                case 41:
                    return 6.83M;
                case 42:
                    return 7.23M;
                case 43:
                    return 7.63M;
                case 44:
                    return 8.05M;
                case 45:
                    return 8.48M;
                case 46:
                    return 8.93M;
                case 47:
                    return 9.38M;
                case 48:
                    return 9.85M;
                case 49:
                    return 10.34M;
                case 50:
                    return 10.84M;
                case 51:
                    return 11.36M;
                case 52:
                    return 11.91M;
                case 53:
                    return 12.48M;
                case 54:
                    return 13.08M;
                case 55:
                    return 13.72M;
                case 56:
                    return 14.39M;
                case 57:
                    return 15.1M;
                case 58:
                    return 15.84M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 18-year term. Ages run from 32 to 57, with rates from
        /// 3.66 up to 15.42. Other ages give zero.
        /// </summary>
        private decimal BasicRateOption2Female18(int age)
        {
            switch (age)
            {
                case 32:
                    return 3.66M;
                case 33:
                    return 3.94M;
                case 34:
                    return 4.24M;
                case 35:
                    return 4.54M;
                case 36:
                    return 4.87M;
                case 37:
                    return 5.2M;
                case 38:
                    return 5.54M;
                case 39:
                    return 5.9M;
                case 40:
                    return 6.27M;
                case 41:
                    return 6.99M;
                case 42:
                    return 7.39M;
                case 43:
                    return 7.8M;
                case 44:
                    return 8.23M;
                case 45:
                    return 8.66M;
                case 46:
                    return 9.11M;
                case 47:
                    return 9.57M;
                case 48:
                    return 10.05M;
                case 49:
                    return 10.54M;
                case 50:
                    return 11.05M;
                case 51:
                    return 11.58M;
                case 52:
                    return 12.14M;
                case 53:
                    return 12.73M;
                case 54:
                    return 13.35M;
                case 55:
                    return 14.01M;
                case 56:
                    return 14.7M;
                case 57:
                    return 15.42M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 19-year term. Ages run from 31 to 56, with 26 rates
        /// from 3.5 up to 15.
        /// </summary>
        private decimal BasicRateOption2Female19(int age)
        {
            switch (age)
            {
                case 31:
                    return 3.5M;
                case 32:
                    return 3.77M;
                case 33:
                    return 4.06M;
                case 34:
                    return 4.36M;
                case 35:
                    return 4.67M;
                case 36:
                    return 4.99M;
                case 37:
                    return 5.33M;
                case 38:
                    return 5.68M;
                case 39:
                    return 6.05M;
                case 40:
                    return 6.43M;
                case 41:
                    return 7.15M;
                case 42:
                    return 7.55M;
                case 43:
                    return 7.97M;
                case 44:
                    return 8.4M;
                case 45:
                    return 8.84M;
                case 46:
                    return 9.3M;
                case 47:
                    return 9.76M;
                case 48:
                    return 10.24M;
                case 49:
                    return 10.74M;
                case 50:
                    return 11.26M;
                case 51:
                    return 11.81M;
                case 52:
                    return 12.38M;
                case 53:
                    return 12.98M;
                case 54:
                    return 13.62M;
                case 55:
                    return 14.3M;
                case 56:
                    return 15M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 20-year term. Ages run from 30 to 55, with rates from
        /// 3.35 up to 14.59. At age 45 the rate is 9.01, the highest of the four families at that
        /// age and term.
        /// </summary>
        private decimal BasicRateOption2Female20(int age)
        {
            switch (age)
            {
                case 30:
                    return 3.35M;
                case 31:
                    return 3.61M;
                case 32:
                    return 3.89M;
                case 33:
                    return 4.18M;
                case 34:
                    return 4.48M;
                case 35:
                    return 4.79M;
                case 36:
                    return 5.12M;
                case 37:
                    return 5.47M;
                case 38:
                    return 5.82M;
                case 39:
                    return 6.19M;
                case 40:
                    return 6.57M;
                case 41:
                    return 7.31M;
                case 42:
                    return 7.71M;
                case 43:
                    return 8.13M;
                case 44:
                    return 8.57M;
                case 45:
                    return 9.01M;
                case 46:
                    return 9.47M;
                case 47:
                    return 9.95M;
                case 48:
                    return 10.44M;
                case 49:
                    return 10.95M;
                case 50:
                    return 11.48M;
                case 51:
                    return 12.03M;
                case 52:
                    return 12.62M;
                case 53:
                    return 13.24M;
                case 54:
                    return 13.9M;
                case 55:
                    return 14.59M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 21-year term. Ages run from 29 to 54, with rates from
        /// 3.2 up to 14.17. Any other age hits the default.
        /// </summary>
        private decimal BasicRateOption2Female21(int age)
        {
            switch (age)
            {
                case 29:
                    return 3.2M;
                case 30:
                    return 3.45M;
                case 31:
                    return 3.72M;
                case 32:
                    return 4M;
                case 33:
                    return 4.29M;
                case 34:
                    return 4.6M;
                case 35:
                    return 4.92M;
                case 36:
                    return 5.25M;
                case 37:
                    return 5.6M;
                case 38:
                    return 5.96M;
                case 39:
                    return 6.34M;
                case 40:
                    return 6.72M;
                case 41:
                    return 7.46M;
                case 42:
                    return 7.87M;
                case 43:
                    return 8.3M;
                case 44:
                    return 8.73M;
                case 45:
                    return 9.19M;
                case 46:
                    return 9.65M;
                case 47:
                    return 10.14M;
                case 48:
                    return 10.63M;
                case 49:
                    return 11.15M;
                case 50:
                    return 11.69M;
                case 51:
                    return 12.27M;
                case 52:
                    return 12.87M;
                case 53:
                    return 13.5M;
                case 54:
                    return 14.17M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 22-year term. Ages run from 28 to 53, with 26 rates
        /// from 3.06 up to 13.77.
        /// </summary>
        private decimal BasicRateOption2Female22(int age)
        {
            switch (age)
            {
                case 28:
                    return 3.06M;
                case 29:
                    return 3.3M;
                case 30:
                    return 3.56M;
                case 31:
                    return 3.83M;
                case 32:
                    return 4.11M;
                case 33:
                    return 4.4M;
                case 34:
                    return 4.71M;
                case 35:
                    return 5.04M;
                case 36:
                    return 5.38M;
                case 37:
                    return 5.73M;
                case 38:
                    return 6.1M;
                case 39:
                    return 6.48M;
                case 40:
                    return 6.87M;
                case 41:
                    return 7.61M;
                case 42:
                    return 8.03M;
                case 43:
                    return 8.46M;
                case 44:
                    return 8.9M;
                case 45:
                    return 9.36M;
                case 46:
                    return 9.83M;
                case 47:
                    return 10.32M;
                case 48:
                    return 10.83M;
                case 49:
                    return 11.36M;
                case 50:
                    return 11.92M;
                case 51:
                    return 12.5M;
                case 52:
                    return 13.12M;
                case 53:
                    return 13.77M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 23-year term. Ages run from 27 to 52, with rates from
        /// 2.92 up to 13.37. Ages outside that range return zero.
        /// </summary>
        private decimal BasicRateOption2Female23(int age)
        {
            switch (age)
            {
                case 27:
                    return 2.92M;
                case 28:
                    return 3.15M;
                case 29:
                    return 3.4M;
                case 30:
                    return 3.66M;
                case 31:
                    return 3.93M;
                case 32:
                    return 4.22M;
                case 33:
                    return 4.52M;
                case 34:
                    return 4.83M;
                case 35:
                    return 5.16M;
                case 36:
                    return 5.51M;
                case 37:
                    return 5.87M;
                case 38:
                    return 6.24M;
                case 39:
                    return 6.62M;
                case 40:
                    return 7.01M;
                case 41:
                    return 7.76M;
                case 42:
                    return 8.18M;
                case 43:
                    return 8.62M;
                case 44:
                    return 9.07M;
                case 45:
                    return 9.53M;
                case 46:
                    return 10.01M;
                case 47:
                    return 10.51M;
                case 48:
                    return 11.03M;
                case 49:
                    return 11.57M;
                case 50:
                    return 12.14M;
                case 51:
                    return 12.74M;
                case 52:
                    return 13.37M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 24-year term. Ages run from 26 to 51, with rates from
        /// 2.78 up to 12.98.
        /// </summary>
        private decimal BasicRateOption2Female24(int age)
        {
            switch (age)
            {
                case 26:
                    return 2.78M;
                case 27:
                    return 3.01M;
                case 28:
                    return 3.25M;
                case 29:
                    return 3.5M;
                case 30:
                    return 3.76M;
                case 31:
                    return 4.04M;
                case 32:
                    return 4.33M;
                case 33:
                    return 4.63M;
                case 34:
                    return 4.95M;
                case 35:
                    return 5.29M;
                case 36:
                    return 5.63M;
                case 37:
                    return 6M;
                case 38:
                    return 6.37M;
                case 39:
                    return 6.76M;
                case 40:
                    return 7.16M;
                case 41:
                    return 7.91M;
                case 42:
                    return 8.34M;
                case 43:
                    return 8.77M;
                case 44:
                    return 9.23M;
                case 45:
                    return 9.7M;
                case 46:
                    return 10.19M;
                case 47:
                    return 10.7M;
                case 48:
                    return 11.23M;
                case 49:
                    return 11.78M;
                case 50:
                    return 12.37M;
                case 51:
                    return 12.98M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 25-year term. Ages run from 25 to 50, with 26 rates
        /// from 2.66 up to 12.59. Any other age gives zero.
        /// </summary>
        private decimal BasicRateOption2Female25(int age)
        {
            switch (age)
            {
                case 25:
                    return 2.66M;
                case 26:
                    return 2.87M;
                case 27:
                    return 3.1M;
                case 28:
                    return 3.34M;
                case 29:
                    return 3.6M;
                case 30:
                    return 3.86M;
                case 31:
                    return 4.14M;
                case 32:
                    return 4.44M;
                case 33:
                    return 4.74M;
                case 34:
                    return 5.07M;
                case 35:
                    return 5.41M;
                case 36:
                    return 5.76M;
                case 37:
                    return 6.13M;
                case 38:
                    return 6.5M;
                case 39:
                    return 6.89M;
                case 40:
                    return 7.3M;
                case 41:
                    return 8.06M;
                case 42:
                    return 8.49M;
                case 43:
                    return 8.93M;
                case 44:
                    return 9.39M;
                case 45:
                    return 9.87M;
                case 46:
                    return 10.37M;
                case 47:
                    return 10.89M;
                case 48:
                    return 11.43M;
                case 49:
                    return 12M;
                case 50:
                    return 12.59M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 26-year term. Ages run from 24 to 49, with rates from
        /// 2.54 up to 12.22.
        /// </summary>
        private decimal BasicRateOption2Female26(int age)
        {
            switch (age)
            {
                case 24:
                    return 2.54M;
                case 25:
                    return 2.74M;
                case 26:
                    return 2.96M;
                case 27:
                    return 3.19M;
                case 28:
                    return 3.44M;
                case 29:
                    return 3.69M;
                case 30:
                    return 3.96M;
                case 31:
                    return 4.25M;
                case 32:
                    return 4.54M;
                case 33:
                    return 4.86M;
                case 34:
                    return 5.19M;
                case 35:
                    return 5.53M;
                case 36:
                    return 5.88M;
                case 37:
                    return 6.25M;
                case 38:
                    return 6.63M;
                case 39:
                    return 7.03M;
                case 40:
                    return 7.44M;
                case 41:
                    return 8.2M;
                case 42:
                    return 8.64M;
                case 43:
                    return 9.09M;
                case 44:
                    return 9.56M;
                case 45:
                    return 10.04M;
                case 46:
                    return 10.55M;
                case 47:
                    return 11.08M;
                case 48:
                    return 11.64M;
                case 49:
                    return 12.22M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 27-year term. Ages run from 23 to 48, with rates from
        /// 2.42 up to 11.84. The default covers every other age.
        /// </summary>
        private decimal BasicRateOption2Female27(int age)
        {
            switch (age)
            {
                case 23:
                    return 2.42M;
                case 24:
                    return 2.62M;
                case 25:
                    return 2.82M;
                case 26:
                    return 3.05M;
                case 27:
                    return 3.28M;
                case 28:
                    return 3.53M;
                case 29:
                    return 3.79M;
                case 30:
                    return 4.06M;
                case 31:
                    return 4.35M;
                case 32:
                    return 4.65M;
                case 33:
                    return 4.97M;
                case 34:
                    return 5.3M;
                case 35:
                    return 5.65M;
                case 36:
                    return 6.01M;
                case 37:
                    return 6.38M;
                case 38:
                    return 6.76M;
                case 39:
                    return 7.16M;
                case 40:
                    return 7.57M;
                case 41:
                    return 8.35M;
                case 42:
                    return 8.79M;
                case 43:
                    return 9.25M;
                case 44:
                    return 9.72M;
                case 45:
                    return 10.22M;
                case 46:
                    return 10.74M;
                case 47:
                    return 11.28M;
                case 48:
                    return 11.84M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 28-year term. Ages run from 22 to 47, with 26 rates
        /// from 2.31 up to 11.48.
        /// </summary>
        private decimal BasicRateOption2Female28(int age)
        {
            switch (age)
            {
                case 22:
                    return 2.31M;
                case 23:
                    return 2.5M;
                case 24:
                    return 2.69M;
                case 25:
                    return 2.91M;
                case 26:
                    return 3.13M;
                case 27:
                    return 3.37M;
                case 28:
                    return 3.62M;
                case 29:
                    return 3.88M;
                case 30:
                    return 4.16M;
                case 31:
                    return 4.45M;
                case 32:
                    return 4.76M;
                case 33:
                    return 5.08M;
                case 34:
                    return 5.41M;
                case 35:
                    return 5.76M;
                case 36:
                    return 6.13M;
                case 37:
                    return 6.5M;
                case 38:
                    return 6.89M;
                case 39:
                    return 7.29M;
                case 40:
                    return 7.71M;
                case 41:
                    return 8.49M;
                case 42:
                    return 8.94M;
                case 43:
                    return 9.4M;
                case 44:
                    return 9.89M;
                case 45:
                    return 10.4M;
                case 46:
                    return 10.93M;
                case 47:
                    return 11.48M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 29-year term. Ages run from 21 to 46, with rates from
        /// 2.21 up to 11.11. Other ages return zero.
        /// </summary>
        private decimal BasicRateOption2Female29(int age)
        {
            switch (age)
            {
                case 21:
                    return 2.21M;
                case 22:
                    return 2.38M;
                case 23:
                    return 2.57M;
                case 24:
                    return 2.77M;
                case 25:
                    return 2.99M;
                case 26:
                    return 3.21M;
                case 27:
                    return 3.45M;
                case 28:
                    return 3.71M;
                case 29:
                    return 3.98M;
                case 30:
                    return 4.26M;
                case 31:
                    return 4.55M;
                case 32:
                    return 4.86M;
                case 33:
                    return 5.19M;
                case 34:
                    return 5.53M;
                case 35:
                    return 5.88M;
                case 36:
                    return 6.24M;
                case 37:
                    return 6.62M;
                case 38:
                    return 7.02M;
                case 39:
                    return 7.42M;
                case 40:
                    return 7.85M;
                case 41:
                    return 8.63M;
                case 42:
                    return 9.09M;
                case 43:
                    return 9.56M;
                case 44:
                    return 10.06M;
                case 45:
                    return 10.58M;
                case 46:
                    return 11.11M;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// Increasing option, female tables, 30-year term. Ages run from 20 to 45, with rates from
        /// 2.11 up to 10.76. This is the last of the 84 tables BasicRate can reach, and any age
        /// outside its range gives zero.
        /// </summary>
        private decimal BasicRateOption2Female30(int age)
        {
            switch (age)
            {
                case 20:
                    return 2.11M;
                case 21:
                    return 2.28M;
                case 22:
                    return 2.45M;
                case 23:
                    return 2.65M;
                case 24:
                    return 2.85M;
                case 25:
                    return 3.07M;
                case 26:
                    return 3.3M;
                case 27:
                    return 3.54M;
                case 28:
                    return 3.8M;
                case 29:
                    return 4.07M;
                case 30:
                    return 4.36M;
                case 31:
                    return 4.66M;
                case 32:
                    return 4.97M;
                case 33:
                    return 5.3M;
                case 34:
                    return 5.64M;
                case 35:
                    return 5.99M;
                case 36:
                    return 6.36M;
                case 37:
                    return 6.75M;
                case 38:
                    return 7.14M;
                case 39:
                    return 7.55M;
                case 40:
                    return 7.98M;
                case 41:
                    return 8.78M;
                case 42:
                    return 9.24M;
                case 43:
                    return 9.73M;
                case 44:
                    return 10.23M;
                case 45:
                    return 10.76M;
                default:
                    return decimal.Zero;
            }
        }
        #endregion
    }
}
