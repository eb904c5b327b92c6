/*
 * Registers the validation rules for this plan's policy details, each with a key, a predicate, a
 * message and the field it reports. Start date, entry ages, term range, sum assured limits and the
 * sum assured multiple are read from the plan. The maturity age limit of 70 and the rule that Ppt
 * equals Term are written inline.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan951Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan951Validator()
        {
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc",
                    "Doc"));

            // Doc is compared directly with the plan StartDate, with no financial-year adjustment.
            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate),
                    "Doc must be greater than Plan Applicable Date", "Plan"));

            // This rule checks AgeLastBirthday, while the next rule checks Age against the plan's
            // MinEntryAge and MaxEntryAge; both must pass.
            AddValidation("AgeMoreThan18LB",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18),
                    $"Minimum Age must be >= 18 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                    "Age must be between 18 years completed and 55 near birthday",
                    "HolederDob"));

            // Age plus term must not exceed 70. For example, age 58 with term 15 gives 73 and
            // fails.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 70),
                $"Max Maturity Age must be {70} years (near birthday)", "Term"));

            // The plan's MinTerm and MaxTerm give an inclusive range of 10 to 15.
            AddValidation("TermWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)),
                    $"Term must be between {10} and {15}", "Term"));

            // This matches the plan's Ppt, which only ever offers the term itself.
            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Ppt == x.Term),
                    $"PPT and Term must be same",
                    "Ppt"));

            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                    $"Sum Assured should be between {50000} and {200000}", "Sa"));

            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                $"Sa must be multiple of {5000}", "Sa"));
        }
    }
}
