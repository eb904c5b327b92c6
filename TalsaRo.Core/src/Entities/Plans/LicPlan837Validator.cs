/*
 * Sets up named rules that check a `PolicyDetail` against this plan's limits: commencement date
 * window, entry age, maturity age, term, premium paying term, mode and the MSA floor and step.
 * Each rule pairs a condition with a message and the field it reports on. Most conditions read
 * `x.Plan`, so the plan must be set before validation runs.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan837Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan837Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => (x.Doc != null && x.Doc > DateTime.MinValue)),
                "Empty Doc", "Doc"));

            // The lower bound is the start of the financial year containing the plan's start date,
            // so earlier dates in that financial year pass.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()),
                "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("DocMoreThanPlanEndDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc <= x.Plan.EndDate),
                "Doc must be less than Plan End Date", "Plan"));

            // The minimum is checked on age last birthday, while the range rule below uses `Age`
            // against the plan's own limits.
            AddValidation("AgeLessThan6LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 6),
                "Minimum Age must be >= 6 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 6 years completed and 45 near birthday", "HolederDob"));

            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 60),
                "Max Maturity Age must be 60 years (near birthday)", "Term"));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0),
                "Term must be 15", "Term"));

            // `Ppt` gives only 1, and an empty list when term or maturity age are out of range, so
            // this rule then fails as well.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
                "PPT must be 1", "Ppt"));

            // `Mode.All` is accepted alongside the single-premium mode.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("MSAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Msa(x) >= 100000),
                "MSA should be >= 1,00,000", "Sa"));

            // `Msa` rounds to 20000 only when the result is more than 1000 above 100000. An MSA
            // such as 100800 therefore passes the floor rule but fails this one, while 100000
            // itself is a multiple.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Msa(x) % 20000 == 0),
                string.Format("MSA must be multiple of {0}", 20000), "Sa"));
        }
    }
}
