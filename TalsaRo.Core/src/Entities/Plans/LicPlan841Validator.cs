/*
 * Defines the validation rules for a PolicyDetail under plan 841. The constructor registers named
 * rules, and each rule pairs a predicate over the policy with an error message and the name of the
 * field it reports against. Most limits are not fixed here but read through x.Plan, so entry ages,
 * allowed terms, premium-paying terms, modes and sum-assured bounds come from the plan object the
 * policy carries.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan841Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan841Validator()
        {
            this.AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Doc != null) && (x.Doc > DateTime.MinValue)), "Empty Doc", "Doc"));
            // The earliest allowed Doc is the start of the financial year that contains the plan's
            // start date, as computed by Helper, not the plan start date itself.
            this.AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= (Helper.FinancialYearStartDate(x.Plan.StartDate))), "Doc must be greater than Plan Applicable Date", "Plan"));
            this.AddValidation("AgeMoreThan14LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 14), "Minimum Age must be >= 14 years last birthday", "HolederDob"));
            this.AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 14 years completed and 50 near birthday", "HolederDob"));
            this.AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => this.ValidMaturityAge(x)), "Maturity Age must be 66 years for Term 16 & 65 years for other terms", "Term"));
            // Term passes only if it appears in the list the plan builds for this policy; the Ppt
            // rule below works the same way with the plan's Ppt list.
            this.AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be 16,20 or 24", "Term"));
            this.AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be 10 for term 16, 12 for Term 20 & 15 for Term 24", "Ppt"));
            // Mode.All passes even when it is absent from the plan's list of modes for this Ppt.
            this.AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            this.AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), String.Format("Sum Assured should between {0} and {1}", 100000, 500000), "Sa"));
            this.AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), String.Format("Sa must be multiple of {0}", 20000), "Sa"));
        }

        /// <summary>
        /// Caps entry age plus term at 66 for term 16 and at 65 for every other term; for example,
        /// age 50 with term 16 gives 66 and passes, while age 46 with term 20 gives 66 and fails.
        /// </summary>
        bool ValidMaturityAge(PolicyDetail policyDetail)
        {
            if (policyDetail.Term == 16)
            {
                return policyDetail.Age + policyDetail.Term <= 66;
            }
            else
            {
                return policyDetail.Age + policyDetail.Term <= 65;
            }
        }
    }
}
