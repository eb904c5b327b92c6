/*
 * Describes a single-premium endowment plan as a set of overrides on LicPlanNew, with a validator
 * class for new policies. Most overrides return fixed plan limits or pass work to the shared
 * helper classes. The hand-written logic is in four places: the loan factor table, which is keyed
 * by policy year and term band; the risk-cover phases; the delayed risk start for young entrants;
 * and the term filter, which enforces a minimum maturity age. The validator reads the plan's
 * MinEntryAge, MaxEntryAge, Term, MinSa, MaxSa and SaMultipleOf, but it hard-codes the maturity
 * age of 75 and the limits in its messages, so changes must be made in both places.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan817 : LicPlanNew, IEndowment
    {
        public LicPlan817(IBasicPremiumService basicPremiumService, IBonusService bonusService, IFabService fabService,
            ISurrenderService surrenderService,
            IRiderService riderService,
            ILoyaltyService loyaltyService, ISurrenderGsvService surrenderGsvService,
            ISurrenderGsvBonusService surrenderGsvBonusService)
            : base(basicPremiumService, bonusService, fabService, surrenderService, riderService, loyaltyService, surrenderGsvService, surrenderGsvBonusService)
        {
        }

        /// <summary>
        /// The Id also serves as PremiumRateType, so changing it also changes the premium rate
        /// type.
        /// </summary>
        public override int Id => 817;

        public override string No => "817";

        public override string Name => "Single Premium Endowment Plan";

        public override DateTime StartDate => new DateTime(2014, 01, 01);

        #region Plans Selection

        public override int MinEntryAge => 0;

        /// <summary>
        /// The validator's AgeBetweenMinAgeAndMaxAge rule reads these entry ages against
        /// PolicyDetail.Age.
        /// </summary>
        public override int MaxEntryAge => 65;

        public override int MinTerm()
        {
            return 10;
        }

        public override int MaxTerm(PolicyDetail policyDetail)
        {
            return 25;
        }

        public override int MinSa(PolicyDetail policyDetail)
        {
            return 50000;
        }

        public override int MaxSa(PolicyDetail policyDetail)
        {
            return int.MaxValue;
        }
        /// <summary>
        /// Ppt reads this maturity age, but the validator's MaturityUptoAge rule has its own
        /// literal 75, so both must change together.
        /// </summary>
        public override int MaturityAge()
        {
            return 75;
        }

        protected override string BonusType => "817";

        protected override string FabType => "ENP";

        protected override int RiskCoverTimesOfAnnualPremium => 10;

        public override int PremiumRateType => Id;

        /// <summary>
        /// Returns the single term of 1 only when the term is at least MinTerm and age plus term
        /// does not exceed MaturityAge; otherwise it returns an empty list. For example, age 55
        /// with term 25 gives 80, which is over 75, so the list is empty. MaxTerm is not checked
        /// here, and accumulationTerm and survivalBenefitOption are ignored.
        /// </summary>
        protected override IList<int> Ppt(int age, int term, int accumulationTerm, SurvivalBenefitOption survivalBenefitOption)
        {
            var result = new List<int>();

            if (MinTerm() <= term && (age + term <= MaturityAge()))
            {
                result.Add(1);
            }

            return result;
        }

        /// <summary>
        /// Ignores ppt and always offers only the Single mode; the validator rejects any other
        /// mode.
        /// </summary>
        public override IList<Mode> Mode(int ppt)
        {
            return new List<Mode>() { Core.Mode.Single };
        }

        protected override decimal ServiceTaxRate(PolicyDetail policyDetail, DateTime dueDate, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.ServiceTax.General(policyDetail, dueDate, calculationOn);
        }

        /// <summary>
        /// Returns no mode rebate, because the only mode is Single.
        /// </summary>
        public override decimal ModeRebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        protected override decimal SARebate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.SaRebate.NewSinglePremiumEndowment(policyDetail, calculationOn);
        }

        /// <summary>
        /// The validator's SAMultipleOf rule uses this value, but its message repeats 5000 as a
        /// literal.
        /// </summary>
        public override int SaMultipleOf(PolicyDetail policyDetail)
        {
            return 5000;
        }
        #endregion

        #region Surrender

        protected override string SurrenderTable => "1";

        protected override int GsvType => 0;

        protected override int GsvBonusType => 817;

        #endregion

        #region Loan

        /// <summary>
        /// A loan is allowed once at least one full policy year has been completed, which is why
        /// LoanFactor never needs a value for year 1.
        /// </summary>
        protected override bool LoanAllowed(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return policyDetail.YearsCompleted(calculationOn) >= 1;
        }

        /// <summary>
        /// Looks up the loan factor from the policy year (completed years plus one) and the term
        /// band: up to 15, 16 to 20, or above 20. For example, 4 completed years and a term of 18
        /// give policy year 5, which selects 0.55. From year 13 on, the factor is 0.9 for every
        /// term. Any year below 2 leaves the result at zero.
        /// </summary>
        protected override decimal LoanFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var result = decimal.Zero;
            var policyYear = policyDetail.YearsCompleted(calculationOn) + 1;

            // The term bands are tested in ascending order, so the final else in each year covers
            // every term above 20.
            if (policyYear == 2)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.55m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.4m;
                }
                else
                {
                    result = 0.3m;
                }
            }
            else if (policyYear == 3)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.6m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.45m;
                }
                else
                {
                    result = 0.3m;
                }
            }
            else if (policyYear == 4)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.65m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.5m;
                }
                else
                {
                    result = 0.35m;
                }
            }
            else if (policyYear == 5)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.75m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.55m;
                }
                else
                {
                    result = 0.4m;
                }
            }
            else if (policyYear == 6)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.8m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.6m;
                }
                else
                {
                    result = 0.45m;
                }
            }
            else if (policyYear == 7)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.9m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.65m;
                }
                else
                {
                    result = 0.5m;
                }
            }
            else if (policyYear == 8)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.9m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.75m;
                }
                else
                {
                    result = 0.55m;
                }
            }
            else if (policyYear == 9)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.9m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.8m;
                }
                else
                {
                    result = 0.6m;
                }
            }

            else if (policyYear == 10)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.9m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.9m;
                }
                else
                {
                    result = 0.65m;
                }
            }
            else if (policyYear == 11)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.9m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.9m;
                }
                else
                {
                    result = 0.7m;
                }
            }
            else if (policyYear == 12)
            {
                if (policyDetail.Term <= 15)
                {
                    result = 0.9m;
                }
                else if (policyDetail.Term >= 16 && policyDetail.Term <= 20)
                {
                    result = 0.9m;
                }
                else
                {
                    result = 0.8m;
                }
            }
            else if (policyYear >= 13)
            {
                result = 0.9m;
            }

            return result;
        }
        #endregion

        protected override IList<RiderApplicable> GetRiders()
        {
            return new List<RiderApplicable>();
        }

        /// <summary>
        /// Each read of this property creates a new validator instance.
        /// </summary>
        public override EntityValidatorBase<PolicyDetail> Validator => new LicPlan817Validator();

        public override IList<MaturityBreakupRecord> MaturityBreakup(PolicyDetail policyDetail)
        {
            return TalsaRo.Core.Helpers.MaturityBreakup.Endowment(this, policyDetail);
        }

        protected override int SsvApplicableFromYear(PolicyDetail policyDetail)
        {
            return 0;
        }

        /// <summary>
        /// Only Holder, Term and Sa are required, because the premium paying term and the mode are
        /// fixed by Ppt and Mode.
        /// </summary>
        protected override IList<RequiredFieldRecord> GetRequiredFields()
        {
            return new List<RequiredFieldRecord>() { new RequiredFieldRecord() { Field = Field.Holder, Required = true },
            new RequiredFieldRecord() { Field = Field.Term, Required = true }, new RequiredFieldRecord() { Field = Field.Sa, Required = true }
            };
        }

        /// <summary>
        /// Guaranteed surrender value is allowed only strictly before the policy expiry date; on
        /// the expiry date itself it is refused.
        /// </summary>
        protected override bool AllowGsv(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return calculationOn < PolicyExpiryDate(policyDetail);
        }

        /// <summary>
        /// The policy year is Helper.Age from Doc to calculationOn plus one. Year 1 gives 0.7 and
        /// every later year gives 0.9, matching the 70% and 90% in GetHighlights. This uses a
        /// different year count than LoanFactor, which uses YearsCompleted.
        /// </summary>
        protected override decimal GsvFactor(PolicyDetail policyDetail, DateTime calculationOn)
        {
            var policyYear = Helper.Age(false, policyDetail.Doc, calculationOn) + 1;
            if (policyYear == 1)
            {
                return 0.7m;
            }

            return 0.9m;
        }

        public override decimal CommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.Commission.SinglePremium(policyDetail, calculationOn);
        }

        public override decimal BonusCommissionRate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return 0;
        }

        /// <summary>
        /// Subtracts from the sum assured the single premium without rider, as computed at Doc. For
        /// example, a sum assured of 100000 and a premium of 55000 give 45000.
        /// </summary>
        protected override decimal SucAmount(PolicyDetail policyDetail)
        {
            return policyDetail.Sa - policyDetail.Plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
        }

        public override DateTime SuggestBackDate(PolicyDetail policyDetail)
        {
            return BackDating.SuggestedDateOthers(policyDetail);
        }

        public override int BackDateMonth(DateTime newDoc, DateTime oldDoc)
        {
            return BackDating.BackDateMonthImmediate(newDoc, oldDoc);
        }

        /// <summary>
        /// Chooses the cover by phase: zero before Doc, the premium-based cover between Doc and
        /// RiskStartDate, RiskCoverAfterMaturity from the maturity date on, and otherwise the sum
        /// assured with accrued bonus and FAB.
        /// </summary>
        public override long RiskCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            long result = 0;
            if (calculationOn < policyDetail.Doc)
            {
                return 0;
            }

            if (calculationOn >= policyDetail.Doc && calculationOn < RiskStartDate(policyDetail))
            {
                return RiskCoverBeforeRiskDate(policyDetail, calculationOn);
            }

            if (calculationOn >= policyDetail.MaturityDate)
            {
                return RiskCoverAfterMaturity(policyDetail, calculationOn);
            }

            // Keeps the caller's date so that DeathMultiplier is evaluated at the real calculation
            // date, while bonus and FAB use the moved date.
            var originalCalculatinDate = calculationOn;
            try
            {
                var completedYear = policyDetail.YearsCompleted(calculationOn);
                // When the anniversary for the completed years falls on or before the date, the
                // date moves to the next anniversary. For example, with Doc 2015-03-10 and
                // calculationOn 2017-07-01, two years are completed, so bonus and FAB are taken at
                // 2018-03-10. A date exactly on an anniversary also moves to the following one.
                if (policyDetail.Doc.AddYears(completedYear) <= calculationOn)
                {
                    calculationOn = policyDetail.Doc.AddYears(completedYear + 1);
                }                

                var bonus = BonusAmount(policyDetail, calculationOn);
                var fab = FabAmount(policyDetail, calculationOn);

                // Math.Round on a decimal with zero places uses banker's rounding, so a value
                // ending in .5 goes to the nearest even whole number before the cast to long.
                result = (long)Math.Round(result + (policyDetail.Sa * DeathMultiplier(policyDetail, originalCalculatinDate) + bonus + fab), 0);
            }
            finally
            {
                calculationOn = originalCalculatinDate;
            }

            return result;
        }

        /// <summary>
        /// During the deferred-risk period, the cover is the single premium without rider at Doc,
        /// cast to long, which drops any fraction. Before Doc it is zero, as in RiskCover.
        /// </summary>
        public long RiskCoverBeforeRiskDate(PolicyDetail policyDetail, DateTime calculationOn)
        {
            if (calculationOn < policyDetail.Doc)
            {
                return 0;
            }

            return (long)PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
        }

        /// <summary>
        /// Delays the start of risk for young entrants based on age at Doc. Ages 0 to 6 get Doc
        /// plus two years. Age 7 gets Doc plus 8 minus 7, which is one year. Age 8 and over are
        /// covered from Doc. For example, an entrant aged 5 is covered from two years after Doc.
        /// </summary>
        public override DateTime RiskStartDate(PolicyDetail policyDetail)
        {
            var age = Age(policyDetail, policyDetail.Doc);
            if (age >= 0 && age <= 6)
            {
                return policyDetail.Doc.AddYears(2);
            }
            else if (age >= 7 && age < 8)
            {
                return policyDetail.Doc.AddYears(8 - age);
            }
            return policyDetail.Doc;
        }

        /// <summary>
        /// These highlight texts are fixed, and their surrender percentages must be kept in line
        /// with GsvFactor.
        /// </summary>
        protected override IList<string> GetHighlights()
        {
            return new List<string>()
            {
                "Single premium life insurance scheme that provides safety, liquidity, attractive returns and tax benefits.",
                "No Limit for Maximum Sum Assured.",
                "High Surrender Value - 70% in first year & 90% in the second year (excluding taxes & extra premium).",
                "Loan available after one year."
            };
        }

        public override string HighlightsImage => "familystate.png";

        public override IList<CashInOutRecord> EarlyDeath(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return Core.Helpers.EarlyDeath.General(policyDetail, calculationOn);
        }

        public override IList<CashInOutRecord> PermanentDisabilityCashFlow(PolicyDetail policyDetail, DateTime calculationOn)
        {
            return TalsaRo.Core.Helpers.PermanentDisability.General(policyDetail, calculationOn);
        }

        /// <summary>
        /// Removes every term that would leave the age last birthday plus term below 18. It walks
        /// backwards so that RemoveAt does not shift entries that have not been visited yet. For
        /// example, with an age last birthday of 5 and base terms 10 to 25, terms 10, 11 and 12 are
        /// removed and 13 onward stay.
        /// </summary>
        public override IList<int> Term(PolicyDetail policyDetail)
        {
            var result = base.Term(policyDetail);
            var ageLastBirthday = AgeLastBirthday(policyDetail, policyDetail.Doc);
            for (var i = result.Count - 1; i >= 0; i--)
            {
                if (result[i] + ageLastBirthday < 18)
                {
                    result.RemoveAt(i);
                }
            }
            return result;
        }

        public override DateTime EndDate => new DateTime(2020, 01, 31);
    }

    /// <summary>
    /// Registers named rules, each made of a predicate on PolicyDetail, a message and the field key
    /// the message is reported against.
    /// </summary>
    public class LicPlan817Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan817Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            // Doc must not be earlier than the date Helper.FinancialYearStartDate returns for the
            // plan's StartDate.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));
            // The holder must be at least 90 days old on Doc, because a minimum entry age of 0
            // alone would allow a newborn.
            AddValidation("AgeMoreThan90Days", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Holder.Dob.AddDays(90) <= x.Doc), "Minimum Age must be 90 days last birthday", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 90 days completed and 65 near birthday", "HolederDob"));
            // Repeats the maturity age of 75 as a literal instead of calling MaturityAge, and uses
            // Age rather than AgeLastBirthday.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 75), "Max Maturity Age must be 75 years (near birthday)", "Term"));
            // Uses the same age last birthday rule as the Term override, so a term filtered out
            // there also fails here.
            AddValidation("MinMaturityAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.AgeLastBirthday >= 18), "Min Maturity Age must be 18 years (last birthday)", "Term"));
            // Checks membership in the plan's filtered Term list rather than a numeric range, so
            // the base list and the minimum maturity age filter both apply despite the message.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be between 10 and 25", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == 1), "PPT must be 1", "Ppt"));
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Mode == Mode.Single), "Selected Mode not allowed under this plan", "Mode"));
            // The message mentions only the minimum, even though MaxSa is also checked.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), string.Format("Sum Assured should be >= {0}", 50000), "Sa"));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), string.Format("Sa must be multiple of {0}", 5000), "Sa"));
        }
    }
}
