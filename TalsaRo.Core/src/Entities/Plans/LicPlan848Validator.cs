/*
 * Sets up the entry checks for one plan's policy details. The constructor adds named rules, and
 * each rule pairs a predicate over a PolicyDetail with an error message and the field it concerns.
 * The ranges for term, premium paying term, mode and sum assured come from the policy's Plan. The
 * maximum entry age is looked up here, by term.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
	public class LicPlan848Validator : EntityValidatorBase<PolicyDetail>
	{
		public LicPlan848Validator()
		{
			AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
			AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));
			AddValidation("AgeMoreThan18LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 8), "Minimum Age must be >= 8 years last birthday", "HolederDob"));
			AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= MaxEntryAge(x)), "Maximum Age at entry allowed is 55(Term-14), 51(Term-16), 48(Term-18) & 45(Term-20) years near birthday", "HolederDob"));
			// IndexOf returns -1 when the policy's term is not in the list the plan builds for
			// this policy, so the rule fails.
			AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be 14, 16, 18 or 20", "Term"));
			AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be Term less 4 years", "Ppt"));
			// Mode.All passes even when it is missing from the plan's list for this Ppt.
			AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
			AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {1000000}", "Sa"));
			// For example, with a multiple of 100000, an Sa of 1500000 passes and 1550000 fails.
			AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {100000}", "Sa"));
		}

		/// <summary>
		/// A term of 14 gives 55, 16 gives 51, 18 gives 48 and 20 gives 45. Any other term returns
		/// 0, so the age rule then passes only for an age of 0 or less that is still at least
		/// MinEntryAge.
		/// </summary>
		private int MaxEntryAge(PolicyDetail policyDetail)
		{
			if (policyDetail.Term == 14)
				return 55;
			if (policyDetail.Term == 16)
				return 51;
			if (policyDetail.Term == 18)
				return 48;
			if (policyDetail.Term == 20)
				return 45;
			return 0;
		}
	}
}
