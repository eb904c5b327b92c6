/*
 * Builds the rule set that a PolicyDetail must meet for plan 832. Each AddValidation call
 * registers a named Specification predicate, the message for a failure and the field the failure
 * is reported against. Several predicates read x.Plan, so Plan must be set before validation runs.
 * Taken together, the age, term and Ppt rules limit input to what the plan's Term() and Ppt() can
 * produce.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan832Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan832Validator()
        {
            AddValidation("DocNullAndEmpty",
                 new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                        "Empty Doc", "Doc"));
            // Doc must fall on or after the plan's StartDate.
            AddValidation("DocLessThanPlanStartDate",
                 new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate),
                        "Doc must be greater than Plan Applicable Date", "Plan"));
            AddValidation("AgeMoreThan13LB",
                 new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 0),
                        "Minimum Age must be >= 0 years last birthday", "HolederDob"));
            // Reads MinEntryAge and MaxEntryAge from the plan, which is 0 to 12 here. The message
            // states that range as fixed text.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                 new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.AgeLastBirthday >= x.Plan.MinEntryAge
                            && x.AgeLastBirthday <= x.Plan.MaxEntryAge),
                        "Age must be between 0 years completed and 12 completed", "HolederDob"));
            // Checks Age + Term <= 25. For example, Age 12 with Term 13 passes, and Age 12 with
            // Term 14 fails. This rule uses Age, while the rules above use AgeLastBirthday.
            AddValidation("MaturityUptoAge",
                 new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => (x.Term + x.Age) <= 25),
                        "Max Maturity Age must be 25 years (last birthday)", "Term"));
            // Checks the same limits as MinTerm and MaxTerm, written here as literals.
            AddValidation("TermWithinValidRange",
                 new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.Term >= 13 && x.Term <= 25),
                        "Term must be between 13 and 25 years", "Term"));
            // Ppt must equal Term, the only value that the plan's Ppt() offers.
            AddValidation("PptWithinValidRange",
                    new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.Ppt == x.Term),
                        "PPT and Term must be same", "Ppt"));
            // Accepts the Mode when it appears in Plan.Mode(Ppt), or when it is Mode.All.
            AddValidation("PptWithinValidModeRange",
                 new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                        "Selected Mode not allowed under this plan", "Mode"));
            // The bounds come from the plan, but the number in the message is a literal and does
            // not follow MinSa.
            AddValidation("SAWithinRange",
                 new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                        $"Sum Assured should be >= {100000}", "Sa"));
            // Checks that Sa divides evenly by the plan's SaMultipleOf, 10000. For example, 130000
            // passes and 125000 fails.
            AddValidation("SAMultipleOf",
                 new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                        $"Sa must be multiple of {10000}", "Sa"));
        }
    }
}
