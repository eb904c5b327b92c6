/*
 * Builds the rule set for plan 14 policy details in the constructor: each AddValidation call keys
 * a predicate to a failure message and the field name the failure is reported under. Entry ages,
 * allowed terms, modes, sum-assured limits and the sum-assured multiple are read from the policy's
 * Plan. The minimum age of 12 last birthday, the maturity cap of 75 and the rule that PPT equals
 * term are fixed here.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan14Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan14Validator()
        {
            //DOC TESTING
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));

            // Doc is compared with the date FinancialYearStartDate derives from the plan's
            // StartDate, not with StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 12), "Minimum Age must be >= 12 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new  ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <=   x.Plan.MaxEntryAge), $"Age must be between {12} and {65}", "HolederDob"));

            // Term plus age may be at most 75, so an entrant aged 40 can choose a term of up to
            // 35.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 75), "Max Maturity Age must be 75 years (near birthday)", "Term"));

            // The chosen term passes only if it appears in the list the plan returns for this
            // policy. Lying between the plan's bounds is not enough.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), $"Term must be between {5} and {55}", "Term"));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == x.Term), "PPT and Term must be same", "Ppt"));

            // Mode.All passes whatever list the plan returns for the chosen PPT.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), $"Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {50000}", "Sa"));

            // This is a remainder test: if the plan's multiple is 5000, an Sa of 52000 leaves 2000
            // and fails.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {5000}", "Sa"));
        }
    }
}
