/*
 * Builds the rule set for plan 159 policy details in the constructor: each AddValidation call keys
 * a predicate to a failure message and the field it is reported against. Ages, terms, PPTs, modes
 * and sum-assured limits are read from the policy's Plan, and maturity at exactly age 26 is fixed
 * here.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan159Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan159Validator()
        {
            //DOC TESTING
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date", "Plan"));

            // Entry ages come from the plan, which gives 0 to 10 for plan 159.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), $"Age must be between {0} and {10}", "HolederDob"));

            // The plan's term list holds a single value, 26 minus age, so an entrant aged 6 passes
            // only with term 20.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), $"Term must be between {16} and {26}", "Term"));

            AddValidation("MaturityAgeWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age == 26), $"Maturity Age must be {26}", "Term"));

            // The PPT passes only if it is in the list the plan supplies for this policy.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be upto age 18 or Single Premium", "Ppt"));

            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), $"Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be equal to or more than {100000}", "Sa"));

            // With a multiple of 25000, an Sa of 110000 leaves 10000 and fails.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {25000}", "Sa"));
        }
    }
}
