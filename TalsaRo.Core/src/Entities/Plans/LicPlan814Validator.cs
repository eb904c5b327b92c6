/*
 * Collects the checks a plan 814 policy must pass, each a predicate with its message and the field
 * it is reported against. Entry age, term range, modes and sum-assured limits are read from the
 * policy's Plan, while the maturity age of 75 and the rule that PPT equals term are written into
 * the predicates themselves.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
	public class LicPlan814Validator : EntityValidatorBase<PolicyDetail>
	{
		public LicPlan814Validator()
		{
			AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
			AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));
			// This tests age last birthday, while the next rule tests Age against the plan's entry
			// range, so both must hold.
			AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 8), "Minimum Age must be >= 8 years last birthday", "HolederDob"));
			AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 8 years completed and 55 near birthday", "HolederDob"));
			// This cap can be tighter than the 12 to 35 term range: an entrant aged 50 may take at
			// most 25 years, and one aged 64 cannot meet the 12-year minimum at all.
			AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 75), "Max Maturity Age must be 75 years (near birthday)", "Term"));
			AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)), "Term must be between 12 and 35", "Term"));
			// Only regular premiums over the full term pass, which matches the single value the
			// plan's Ppt list offers.
			AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == x.Term), "PPT and Term must be same", "Ppt"));
			AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
			AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {100000}", "Sa"));
			AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {5000}", "Sa"));
		}
	}
}
