/*
 * Registers, in the constructor, a fixed set of named rules that a PolicyDetail must pass for this
 * annuity plan. Each rule pairs a predicate with a message and the field it is reported against.
 * Most predicates are inline lambdas over the policy and its Plan. Three of them call private
 * helpers: one for the entry-age ceiling, one for joint-life presence and one for the minimum
 * annuity per payout mode. The predicates dereference p.Plan, so the policy's plan must be set
 * before validation runs.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using System;
using System.Linq.Expressions;
using System.Linq;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
   
{
    public class LicPlan857Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan857Validator()
        {
            // A default DateTime.MinValue counts as empty and fails this rule.
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(
                    new Core.Entities.Specifications.Specification<PolicyDetail>(p => p.Doc != null && p.Doc > DateTime.MinValue),
                    "Empty Doc","Doc"));
            AddValidation("DocLessThanPlanStartDate",
				new ValidationRule<PolicyDetail>(
				new Core.Entities.Specifications.Specification<PolicyDetail>(p => p.Doc >= p.Plan.StartDate),
				"Doc must be greater than Plan Applicable Date","Doc"));
            // The fixed floor of 30 applies here regardless of the plan; the next rule separately
            // checks the plan's own MinEntryAge.
            AddValidation("AgeMoreThan30Years",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => (p.AgeLastBirthday >= 30)),
                    "Minimum Age must be 30 years last birthday","HolederDob"));
            // The upper bound comes from the private MaxEntryAge helper, which depends on the
            // annuity option, not from the plan's MaxEntryAge property.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => p.AgeLastBirthday >= p.Plan.MinEntryAge && p.AgeLastBirthday <= MaxEntryAge(p)),
                    "Max Entry age must be 100 years under Immediate Annuity Option F & 85 years under Immediate Annuity Other Options","HolederDob"));
            AddValidation("TermMustBeZero",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => p.Term == 0),
                    "Term must be 0","Term"));
            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => p.Ppt == 1),
                    "PPT must be 1", "Ppt"));
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => p.Mode == Mode.Single),
                    "Selected Mode not allowed under this plan","Mode"));
            // The predicate tests p.Sa against 100000, while the failure is reported against the
            // Premium field.
            AddValidation("PremiumWithinRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => p.Sa >= 100000L),
                    string.Format("Premium / NCO without S.Tax should be >= {0}", 100000),"Premium"));
            // IndexOf returns -1 for an option missing from the plan's list, so an unset or
            // unoffered option fails.
            AddValidation("AnnuityOptionMustBeEntered",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => p.Plan.AnnuityOptions.IndexOf(p.AnnuityOption) >= 0),
                    "AnnuityOption must be enetered","AnnuityOption"));
            AddValidation("JointLifeMustBeEnteredForJointAnnuity",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => IsJointLifeEntered(p)),
                    "Joint Holder Details must be entered for the selected annuity option","JointHolder"));
            AddValidation("AnnuityModeMustBeEntered",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => p.Plan.AnnuityModes.IndexOf(p.AnnuityMode) >= 0),
                    "AnnuityMode must be enetered","AnnuityMode"));
            // This rule runs the plan's full annuity calculation through MinimumAnnuity, not just
            // a field check.
            AddValidation("MinAnnuityMustBeEntered",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(p => MinimumAnnuity(p)),
                    "Minimum Annuity must be 12,000 (Yly), 6,000(Hly), 3,000(Qly) & 1,000(Mly)", "Annuity"));

        }

        /// <summary>
        /// Returns 100 for ReturnOfPurchasePrice and 85 for every other option; the else branch
        /// only re-assigns the default.
        /// </summary>
        private int MaxEntryAge(PolicyDetail p)
        {
            var maxEntryAge = 85;
            if (p.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
            {
				maxEntryAge = 100;
            }
            else
            {
                maxEntryAge = 85;
            }
            return maxEntryAge;
        }

        /// <summary>
        /// Only the three spouse options need a joint holder, and for them a JointHolderAge of 0 or
        /// less counts as not entered. Every other option passes.
        /// </summary>
        private bool IsJointLifeEntered(PolicyDetail p)
        {
            if (p.AnnuityOption == AnnuityOption.ToSpouse50 || p.AnnuityOption == AnnuityOption.ToSpouse100 || p.AnnuityOption == AnnuityOption.ToSpouseRPP)
            {
                if (p.JointHolderAge > 0)
                    return true;
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Computes the annuity at the plan's annuity start date and compares it with a floor per
        /// mode: 12000 for Yly, 6000 for Hly, 3000 for Qly and 1000 for Mly. Any other mode passes.
        /// The test is strictly less-than, so an Mly annuity of 1000 passes and 999 fails.
        /// </summary>
        private bool MinimumAnnuity(PolicyDetail p)
        {
            var minimumPurchase = true;
            var annuity = p.Plan.Annuity(p, p.Plan.AnnuityStartDate(p), false);

            if(p.AnnuityMode == Mode.Yly)
            {
                if (annuity < 12000m) 
                {
                    minimumPurchase= false;
                }
            }
			if (p.AnnuityMode == Mode.Hly)
			{
				if (annuity < 6000m)
				{
					minimumPurchase = false;
				}
			}
			if (p.AnnuityMode == Mode.Qly)
			{
				if (annuity < 3000m)
				{
					minimumPurchase = false;
				}
			}
			if (p.AnnuityMode == Mode.Mly)
			{
				if (annuity < 1000m)
				{
					minimumPurchase = false;
				}
			}
            return minimumPurchase;
        }

	}
}
