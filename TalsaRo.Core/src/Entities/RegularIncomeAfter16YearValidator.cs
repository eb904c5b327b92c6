/*
 * Checks a Combination before it is calculated: the constructor registers named rules, each
 * pairing a predicate over the combination with a message and the input field it concerns. The
 * rules cover a calculation date, holder, plan, minimum age, the first pension start age and at
 * least one detail entry.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;

namespace TalsaRo.Core.Entities
{
    public class RegularIncomeAfter16YearValidator : EntityValidatorBase<Combination>
    {
        public RegularIncomeAfter16YearValidator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<Combination>(new Specification<Combination>(x => x.Doc != null && x.Doc >= DateTime.MinValue),
                                   "Empty Doc", "CalculationDate"));

            // Requires Doc, and compares it with the plan's ApplicableFrom only when a plan is
            // set; a missing plan is reported by the CombinationPlanNullAndEmpty rule instead.
            AddValidation("DocMoreThanApplicableDate", new ValidationRule<Combination>(new Specification<Combination>(x => x.Doc != null && (x.CombinationPlan == null || x.Doc >= x.CombinationPlan.ApplicableFrom)),
                                   "Doc less than applicable Date", "CalculationDate"));

            AddValidation("HolderNullAndEmpty", new ValidationRule<Combination>(new Specification<Combination>(x => x.Holder != null),
                                   "Holder not entered", "HolderName"));

            AddValidation("CombinationPlanNullAndEmpty", new ValidationRule<Combination>(new Specification<Combination>(x => x.CombinationPlan != null),
                                   "Combination not entered", "CombinationPlan"));
            AddValidation("InvalidAgeAtEntry", new ValidationRule<Combination>(new Specification<Combination>(x => x.AgeLastBirthday >= 14),
                                   "Minimum Age must be >= 14 years last birthday", "HolderName"));

            // StartAge gives 0 when there are no details, so this rule passes then, and the
            // missing amount is reported by InvalidInvestmentAmount.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<Combination>(new Specification<Combination>(x => StartAge(x) <= 70),
                                   "Max Maturity Age must be <= 70", "HolderDob"));
            AddValidation("InvalidInvestmentAmount", new ValidationRule<Combination>(new Specification<Combination>(x => x.CombinationDetails.Count > 0),
                                   "Investment Amount must be entered", "HolederDob"));
        }
        /// <summary>
        /// Reads StartAge from the first detail only, falling back to 0 when the combination or its
        /// details are null or empty.
        /// </summary>
        private int StartAge(Combination combination)
        {
            var startAge = 0;
            if (combination != null && combination.CombinationDetails != null && combination.CombinationDetails.Count > 0)
            {
                startAge = combination.CombinationDetails[0].StartAge;
            }
            return startAge;
        }
    }
}
