/*
 * Builds the rule set for plan 807 policies: each rule pairs a predicate on a PolicyDetail with an
 * error message and the field it is reported against, and registers it under a key through
 * AddValidation. Some limits are fixed numbers inside the predicates, while entry age, allowed
 * premium-paying terms, modes and sum-assured limits are read back from the policy's own Plan, so
 * every rule that touches x.Plan needs it set.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
	public class LicPlan807Validator : EntityValidatorBase<PolicyDetail>
	{
		public LicPlan807Validator()
		{
			AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
			// The earliest allowed Doc is the start of the financial year that contains the plan's
			// StartDate, not the StartDate itself.
			AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));
			AddValidation("ChildAgeMoreThan0to17", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.ChildAge >= 0 && x.ChildAge <= 17), "Child Age must be between 0 - 17 years", "ChildAge"));
			AddValidation("AgeMoreThan17LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18), "Age must be 18 years last birthday", "HolederDob"));
			AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), $"Age must be between {18} last birthday and {50} near birthday", "HolederDob"));
			// Together with the maximum-term rule below, the allowed term window follows the
			// child's age: age 5 gives 13 to 20, age 12 gives 8 to 13, and age 17 leaves only 8.
			AddValidation("MinTerm", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term >= Math.Max(8, 18 - x.ChildAge)), "Term must be higher of 18-Age of child or 8", "Term"));
			AddValidation("MaxTerm", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term <= 25 - x.ChildAge), "Term must be <= (25 - Age of child)", "Term"));
			AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be same as term or single premium", "Ppt"));
			// Mode.All passes whatever the plan lists for the chosen PPT.
			AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
			AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {100000}", "Sa"));
			AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {5000}", "Sa"));
		}
	}
}
