/*
 * Registers the entry checks for plan 830, each a predicate with a message and a target field.
 * They restate the plan's own data as rules: age caps per term and PPT, the allowed terms and
 * PPTs, the mode list, the sum assured limits and the step size. All of these are read through
 * x.Plan, so the policy's Plan must be set.
 */
using System;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan830Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan830Validator()
        {
            // Rejects a Doc that is null or equal to DateTime.MinValue.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                "Empty Doc",
                "Doc"
                ));

            // The lower bound is whatever Helper.FinancialYearStartDate returns for the plan's
            // StartDate, not StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date",
                "Plan"
                ));

            // Checks AgeLastBirthday, while the next two rules check Age. A policy must pass all
            // three.
            AddValidation("AgeMoreThan18LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18),
                "Minimum Age must be >= 18 years last birthday",
                "HolederDob"
                ));

            // Inclusive bounds taken from the plan, 18 to 62.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 18 years completed and 62 near birthday",
                "HolederDob"
                ));
            // Repeats the caps from LicPlan830.Term and Ppt. Term 12 depends on PPT (58 fails with
            // PPT 8 but passes with PPT 9); terms 16 and 21 ignore PPT. Any other term also fails
            // here, so a bad term is reported by this rule as well as by the term rule below.
            AddValidation("AgeBetweenMinAgeAndMaxAge1", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && (
                (x.Term == 12 && x.Ppt == 8 && x.Age <= 57) ||
                (x.Term == 12 && x.Ppt == 9 && x.Age <= 62) ||
                (x.Term == 16 && x.Age <= 59) ||
                (x.Term == 21 && x.Age <= 54))),
                "Max Age At entry allowed is 62 (Term 12 & PPT 9), 57 (Term 12 & PPT 8), 59 (Term 16) & 54(Term 21)",
                "HolederDob"
                ));

            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term == 12 || x.Term == 16 || x.Term == 21),
                "Allowed Term is 12, 16, 21",
                "Term"
            ));

            // PPT 8 and 9 are accepted for every term. The age link between them is checked by the
            // combined rule above.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Ppt == 8 || x.Ppt == 9),
                "Allowed PPT 8, 9",
                "Ppt"
                ));

            // Mode.All passes even though the plan's Mode list does not include it.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan",
                "Mode"
                ));

            // One rule checks both bounds. The message names only the minimum, since the plan's
            // MaxSa is int.MaxValue.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                string.Format("Sum Assured should be >= {0}", 300000),
                "Sa"
                ));
            // The step comes from the plan, 10000, so 350000 % 10000 == 0 passes.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                string.Format("Sa must be multiple of {0}", 10000),
                "Sa"
                ));

        }
    }
}
