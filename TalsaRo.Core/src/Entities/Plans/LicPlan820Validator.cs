/*
 * Builds the validation rules for plan 820 entries. Each AddValidation registers a named predicate
 * on PolicyDetail, with its message and the field the error belongs to. Term 20, PPT 15, age 13
 * last birthday and maturity age 70 are fixed in the predicates. Entry ages, modes and sum assured
 * limits are read from x.Plan.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System.Linq;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan820Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan820Validator ()
		{
            AddValidation ("DocNullAndEmpty", new ValidationRule<PolicyDetail> (
                new Specification<PolicyDetail> (x => (x.Doc != null && x.Doc > DateTime.MinValue)),
                "Empty Doc", "Doc"));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("AgeMoreThan13LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 13),
                "Minimum Age must be >= 13 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 13 years completed and 50 near birthday", "HolederDob"));

            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 70),
                "Max Maturity Age must be 70 years (near birthday)", "Term"));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term == 20),
                "Term must be 20", "Term"));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Ppt == 15),
                "PPT must be 15", "Ppt"));

            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                string.Format("Sum Assured should be >= {0}", 100000),
                "Sa"));

            // The divisor comes from the plan's SaMultipleOf, so Sa 105000 passes with 5000 and
            // 107000 fails.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                string.Format("Sa must be multiple of {0}", 5000),
                "Sa"));
        }
    }
}
