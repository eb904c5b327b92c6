/*
 * Validates a policy against plan 858's entry rules. The constructor registers named rules, and
 * each rule pairs a predicate on PolicyDetail with an error message and the field that the message
 * is reported against. Three private helpers hold the checks that need branching. Many rules read
 * limits or computed values through p.Plan, such as StartDate, MinEntryAge, Term(p),
 * AnnuityOptions, AnnuityModes and Annuity, so every policy passed in must have its Plan set.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan858Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan858Validator()
        {
            // DateTime.MinValue is the default of an unset DateTime, so a Doc equal to it is
            // treated as empty.
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Doc != null && p.Doc > System.DateTime.MinValue), "Empty Doc", nameof(PolicyDetail.Doc)));

            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Doc >= p.Plan.StartDate), "Doc must be greater than Plan Applicable Date", nameof(PolicyDetail.Doc)));

            // The floor of 30 is a literal and does not come from Plan.MinEntryAge; the error is
            // attached to the birth-date field.
            AddValidation("AgeMoreThan30Years",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.AgeLastBirthday >= 30), "Minimum Age must be 30 years last birthday", nameof(PolicyDetail.HolederDob)));

            // Only the lower bound comes from the plan; the upper bound is the fixed 79 in the
            // message, not Plan.MaxEntryAge.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.AgeLastBirthday >= p.Plan.MinEntryAge && p.AgeLastBirthday <= 79), "Maximum age at entry should be 79 years last birthday", nameof(PolicyDetail.HolederDob)));

            // Passes only when the entered Term appears in the list that Plan.Term(p) builds for
            // this policy, so the allowed terms can vary per policy.
            AddValidation("TermMustBeZero",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Plan.Term(p).IndexOf(p.Term) > -1), "Deferment Period must be between 1 - 12 & vesting age should not be more than 80 years", nameof(PolicyDetail.Term)));

            AddValidation("CorrectVestingAge",
            new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => IsMaturityAgeValid(p)), "Vesting Age Must be between 31 & 80 years last birthday", nameof(PolicyDetail.Term)));

            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Ppt == 1), "PPT must be 1", nameof(PolicyDetail.Ppt)));

            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Mode == TalsaRo.Core.Mode.Single), "Selected Mode not allowed under this plan", nameof(PolicyDetail.Mode)));

            // The threshold is tested against Sa, while the error is reported on the Premium
            // field.
            AddValidation("PremiumWithinRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Sa >= 150000), $"Premium / NCO without S.Tax should be >= {150000}", nameof(PolicyDetail.Premium)));

            // IndexOf returns -1 when the chosen option is not in the plan's list, so an option
            // the plan does not offer fails this rule.
            AddValidation("AnnuityOptionMustBeEntered",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Plan.AnnuityOptions.IndexOf(p.AnnuityOption) >= 0), "AnnuityOption must be enetered", nameof(PolicyDetail.AnnuityOption)));

            AddValidation("JointLifeMustBeEnteredForJointAnnuity",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => IsJointLifeEntered(p)), "Joint Holder Details must be entered for the selected annuity option", nameof(PolicyDetail.JointHolder)));

            AddValidation("AnnuityModeMustBeEntered",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Plan.AnnuityModes.IndexOf(p.AnnuityMode) >= 0), "AnnuityMode must be enetered", nameof(PolicyDetail.AnnuityMode)));

            AddValidation("MinAnnuityMustBeEntered",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => MinimumAnnuity(p)), "Minimum Annuity must be 12,000 (Yly), 6,000(Hly), 3,000(Qly) & 1,000(Yly)", nameof(PolicyDetail.Annuity)));
        }

        /// <summary>
        /// Adds Term to Age (not AgeLastBirthday) and accepts totals from 31 to 80 inclusive; for
        /// example, age 45 with term 10 gives 55 and passes, and age 75 with term 10 gives 85 and
        /// fails.
        /// </summary>
        private bool IsMaturityAgeValid(PolicyDetail p)
        {
            bool valid = false;

            if (p.Term + p.Age >= 31 && p.Term + p.Age <= 80)
            {
                valid = true;
            }

            return valid;
        }

        /// <summary>
        /// Only the ToSpouseRPP option needs a joint life, and a JointHolderAge above zero counts
        /// as entered; every other option passes.
        /// </summary>
        private bool IsJointLifeEntered(PolicyDetail p)
        {
            if (p.AnnuityOption == AnnuityOption.ToSpouseRPP)
            {
                if (p.JointHolderAge > 0)
                {
                    return true;
                }
                return false;
            }

            return true;
        }


        /// <summary>
        /// Computes the annuity through the plan, starting at Plan.AnnuityStartDate(p), then
        /// compares it with a floor for each payout mode: 12,000 yearly, 6,000 half-yearly, 3,000
        /// quarterly and 1,000 monthly. A mode outside these four passes. For example, a quarterly
        /// annuity of 2,999 fails and one of 3,000 passes.
        /// </summary>
        private bool MinimumAnnuity(PolicyDetail p)
        {
            decimal annuity = p.Plan.Annuity(p, p.Plan.AnnuityStartDate(p), false);

            if (p.AnnuityMode == Mode.Yly)
            {
                if (annuity < 12000)
                {
                    return false;
                }
            }
            else if (p.AnnuityMode == Mode.Hly)
            {
                if (annuity < 6000)
                {
                    return false;
                }
            }
            else if (p.AnnuityMode == Mode.Qly)
            {
                if (annuity < 3000)
                {
                    return false;
                }
            }
            else if (p.AnnuityMode == Mode.Mly)
            {
                if (annuity < 1000)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
