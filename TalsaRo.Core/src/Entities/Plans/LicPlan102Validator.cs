/*
 * Builds the rules that a PolicyDetail for this plan must satisfy, each stored under a key
 * together with a failure message and the field it concerns. Most rules ask x.Plan for their
 * limits (entry ages, generated terms and PPTs, modes, sum assured bounds and multiple), so they
 * follow whatever plan the policy carries. The maturity-age rule instead writes out the allowed
 * ages directly.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan102Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan102Validator():base()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(x => x.Doc != null && x.Doc > System.DateTime.MinValue, "Empty Doc", "Doc"));
            // The Doc may fall in the same financial year as the plan start, even before the exact
            // start date.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(x => x.Doc >= TalsaRo.Core.Helpers.Helper.FinancialYearStartDate(x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Plan"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge, $"Age must be between {0} and {12}", "HolederDob"));
            // Term must be one of the values the plan's Term(x) generates for this policy's age.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0, $"Term must be between 15 and 35", "Term"));
            // For example, age 12 with term 23 gives 35 and passes, while term 22 gives 34 and
            // fails.
            AddValidation("MaturityAgeWithinValidRange", new ValidationRule<PolicyDetail>(x => (x.Term + x.Age >= 20 && x.Term + x.Age <= 30) || x.Term + x.Age == 35 || x.Term + x.Age == 40 || x.Term + x.Age == 45, "Maturity Age must be between 20 and 30 or At 35, 40, 45", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0, "PPT must be between 15 and 35 or Single Premium", "Ppt"));
            // Mode.All passes whatever the plan's mode list contains.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All , $"Selected Mode not allowed under this plan", "Mode"));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x), $"Sum Assured should be equal to or more than {50000}", "Sa"));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>((x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {5000}", "Sa"));
        }
    }
}
