/*
 * Builds the rule set that a PolicyDetail must pass for this plan: the constructor registers named
 * rules, each pairing a predicate with the message reported when it is false and the field that
 * message is attached to. Some limits are written straight into the predicates, such as age 18
 * last birthday and maturity age 70. The rest come from the policy's own Plan: entry ages, the
 * term and PPT lists, the modes, and the sum-assured bounds and step.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using System;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan133Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan133Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));

            // The comparison is against the start of the financial year that holds Plan.StartDate,
            // so a Doc earlier in that same financial year still passes.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("AgeMoreThan17LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18), $"Age must be 18 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), $"Age must be between {18} last birthday and {50} near birthday", "HolederDob"));

            // Age plus term, both near birthday: age 45 with term 25 gives 70 and passes, while
            // term 26 fails.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 70), $"Max Maturity Age must be 70 years (near birthday)", "Term"));

            // This is a membership test: the term passes only if it appears in the list the plan
            // builds for this policy.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), $"Term must be between 15 and 30", "Term"));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), $"PPT must be between 15 and 30 and should be same as term", "Ppt"));

            // Mode.All passes even when it is not in the plan's mode list.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
               new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), $"Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be more than {50000}", "Sa"));

            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
               new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {5000}", "Sa"));
        }
    }
}
