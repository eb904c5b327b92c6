/*
 * Builds the validation rules for a PolicyDetail under one plan: the constructor registers eight
 * named rules through the base class's AddValidation. Each rule pairs a predicate over the policy
 * and its Plan with a message and the name of the field that the message is reported against.
 * Running the rules is left to the base class.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.Helpers;
using System;
using System.Linq;

namespace TalsaRo.Core.Entities
{
	public class LICPlan2Validator : EntityValidatorBase<PolicyDetail>
	{
		public LICPlan2Validator()
		{
			AddValidation("DocNullAndEmpty",
			new ValidationRule<PolicyDetail>(
			new Specification<PolicyDetail>(x => ((DateTime?)x.Doc != null) && (x.Doc > DateTime.MinValue)),
			"Empty Doc",
			nameof(PolicyDetail.Doc)));

			// The Doc date is compared with the financial-year start that Helper derives from
			// Plan.StartDate, not with the raw start date.
			AddValidation("DocLessThanPlanStartDate",
			new ValidationRule<PolicyDetail>(
			new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate( x.Plan.StartDate)),
			"Doc must be greater than Plan Applicable Date",
			nameof(PolicyDetail.Plan)));

			AddValidation("AgeBetweenMinAgeAndMaxAge",
			new ValidationRule<PolicyDetail>(
			new Specification<PolicyDetail>(x => (x.Age >= x.Plan.MinEntryAge) && (x.Age <= x.Plan.MaxEntryAge)),
			("Age must be between {0} and {1}".FormatWith(15, 60)),
			"HolederDob"));

			// Term passes only if it appears in the list that Plan.Term builds for this policy;
			// IndexOf returns -1 for a term that is not listed.
			AddValidation("TermWithinValidRange",
			new ValidationRule<PolicyDetail>(
			new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0),
			("Term must be between 40 and (100 - AgeAtEntry) whichever is more"),
			"Term"));

			AddValidation("PptWithinValidRange",
			new ValidationRule<PolicyDetail>(
			new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
			("PPT must be between 35 and (80 - AgeAtEntry) whichever is more"),
			"Ppt"));

			// The allowed modes depend on the chosen Ppt, so Ppt should be set first; Mode.All
			// passes whatever Ppt is.
			AddValidation("PptWithinValidModeRange",
			new ValidationRule<PolicyDetail>(
			new Specification<PolicyDetail>(x => (x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0) ||
			(x.Mode == Mode.All)),
			("Selected Mode not allowed under this plan"),
			"Mode"));

			AddValidation("SAWithinRange",
			new ValidationRule<PolicyDetail>(
			new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
			$"Sum Assured should be more than {50000}",
			"Sa"));

			// For example, Sa 75000 with a multiple of 5000 leaves remainder 0 and passes, while
			// 72000 leaves 2000 and fails.
			AddValidation("SAMultipleOf",
			new ValidationRule<PolicyDetail>(
			new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
			$"Sa must be multiple of {5000}",
			"Sa"));
		}
	}
}
