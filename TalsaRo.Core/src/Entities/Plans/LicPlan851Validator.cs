/*
 * Registers keyed checks for plan 851 policies. Each check pairs a predicate with a message and a
 * field. Most limits are read from the policy's Plan members, such as entry ages, term range,
 * modes, Sa bounds and Sa multiple. The maturity age of 70 is written into the check itself.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan851Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan851Validator()
            : base()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Plan"));
            AddValidation("AgeMoreThan18LB", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.AgeLastBirthday >= 18), "Minimum Age must be >= 18 years last birthday", "HolederDob"));
            // This check uses Age, while the preceding check uses AgeLastBirthday, so both age
            // measures must meet their limits.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 18 years completed and 55 near birthday", "HolederDob"));
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Term + x.Age <= 70), "Max Maturity Age must be 70 years (near birthday)", "Term"));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)), "Term must be between 10 and 15", "Term"));
            // Premiums must be paid for the whole term.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Ppt == x.Term), "PPT and Term must be same", "Ppt"));
            // Mode.All is accepted in addition to the modes the plan lists for the given Ppt.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be between {Constants.SumAssured50000} and {Constants.SumAssured200000}", "Sa"));
            // Sa must divide evenly by the plan's multiple. With 5,000, an Sa of 52,500 leaves
            // 2,500 and fails.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new PolicySpecification(x => (x.Sa % x.Plan.SaMultipleOf(x)) == 0), $"Sa must be multiple of {Constants.SumAssured5000Multiple}", "Sa"));
        }
    }
}
