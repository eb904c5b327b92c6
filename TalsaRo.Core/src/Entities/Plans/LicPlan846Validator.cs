/*
 * Builds the named entry rules for a plan-846 policy, each a predicate on PolicyDetail with a
 * message and the field it is reported against. Unlike the plan-845 rules, these also bound Doc by
 * the plan's end date, check the holder's age last birthday and check the term against the plan's
 * term list. The sum-assured minimum and the maturity age of 59 are written into the rules rather
 * than read from the plan, while the multiple-of step still comes from the plan's SaMultipleOf.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan846Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan846Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date", "Plan"));
            // Doc is accepted up to and including the plan's EndDate.
            AddValidation("DocMoreThanPlanEndDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc <= x.Plan.EndDate), "Doc must be less than Plan End Date", "Plan"));
            // This rule checks age last birthday, while the next rule checks Age against the
            // plan's MinEntryAge of 6 and MaxEntryAge of 47.
            AddValidation("AgeLessThan6LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 6), "Minimum Age must be >= 6 years last birthday", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 6 years completed and 47 near birthday", "HolederDob"));
            // Age plus term must not exceed 59; for example, an age of 47 with the 12-year term
            // gives exactly 59 and passes.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 59), "Max Maturity Age must be 59 years (near birthday)", "Term"));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be 12", "Term"));
            // Valid terms and premium-paying terms come from the plan's lists, so a value passes
            // only when it appears in that list.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be 1", "Ppt"));
            // Mode.All passes regardless of the plan's mode list.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            AddValidation("MSAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= 75000), "SA should be >= 75,000", "Sa"));
            // The step changes at 300000: an Sa of 295000 passes as a multiple of 5000, while
            // 310000 fails because it is not a multiple of 20000.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {5000} when SA is below 3,00,000 and multiple of {20000} when SA is 3,00,000 and above", "Sa"));
        }
    }
}
