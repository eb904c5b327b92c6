/*
 * Registers named validation rules that a PolicyDetail must pass for this single-premium plan.
 * Each rule pairs a key with a predicate, a message and the field the message is attached to. Most
 * predicates ask the policy's own plan, through x.Plan, for its limits on term, payment term, mode
 * and sum assured, so those limits are not repeated here. The age and maturity checks use fixed
 * numbers instead.
 */
namespace TalsaRo.Core.Entities.Plans
{
    using System;
    using TalsaRo.Core.Entities.Rules;
    using TalsaRo.Core.Entities.Specifications;
    using TalsaRo.Core.Helpers;

    /// <summary>
    /// Entity validator for New Bima Bachat (Plan No. 816).
    /// </summary>
    /// <seealso cref="TalsaRo.Core.Entities.Rules.EntityValidatorBase{TalsaRo.Core.Entities.Plans.PolicyDetail}" />
    public class LicPlan816Validator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicPlan816Validator"/> class.
        /// </summary>
        public LicPlan816Validator()
        {
            // An unset Doc holds DateTime.MinValue, and this rule rejects that value.
            this.AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                "Empty Doc",
                "Doc"));

            // Doc is compared with the date that FinancialYearStartDate returns for the plan's
            // start date, not with the start date itself.
            this.AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()),
                "Doc must be greater than Plan Applicable Date",
                "Plan"));

            this.AddValidation("AgeMoreThan15LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 15),
                "Minimum Age must be >= 15 years last birthday",
                "HolederDob"));

            this.AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 15 years completed and 66 near birthday",
                "HolederDob"));

            // The sum is age plus term. Age 60 allows term 15 (75), but age 64 with term 15 gives
            // 79 and fails.
            this.AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 75),
                "Max Maturity Age must be 75 years (near birthday)",
                "Term"));

            // The allowed terms come from the plan's Term list, so a term that is missing from
            // that list fails.
            this.AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0),
                "Term must be 9, 12 or 15",
                "Term"));

            this.AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
                "PPT must be 1",
                "Ppt"));

            // Mode.All passes even when the plan's mode list does not contain it.
            this.AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Core.Mode.All),
                "Selected Mode not allowed under this plan",
                "Mode"));

            // For term 12 and Sa 45000, the plan's MinSa returns 50000, so the rule fails.
            this.AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                "Sum Assured should be >= 35,000 for term 9, 50,000 for term 12 and 70000 for term 15",
                "Sa"));

            // The divisor comes from the plan. With 5000, Sa 72500 leaves 2500 and fails, while
            // 75000 passes.
            this.AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                $"Sa must be multiple of {5000}",
                "Sa"));
        }
    }
}
