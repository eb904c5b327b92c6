/*
 * Validates a plan 859 policy. The constructor registers named rules that pair a predicate with a
 * message and the field the message is reported against. Most limits are read back from the plan
 * through p.Plan: MinEntryAge, MaxEntryAge, MinTerm, MaxTerm, Mode, MinSa, MaxSa and SaMultipleOf.
 * The minimum age of 18 and the maturity age of 70 are repeated as literals, and the premium-term
 * check lives in the private IsValidPPT helper.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan859Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan859Validator()
        {
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Doc != null && p.Doc > System.DateTime.MinValue), "Empty Doc", nameof(PolicyDetail.Doc)));

            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Doc >= p.Plan.StartDate), "Doc must be greater than Plan Applicable Date", nameof(PolicyDetail.Doc)));

            AddValidation("AgeMoreThan17LB",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.AgeLastBirthday >= 18), "Age must be 18 years last birthday", nameof(PolicyDetail.HolederDob)));

            // The lower bound tests Age, while the upper bound tests AgeLastBirthday.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Age >= p.Plan.MinEntryAge && p.AgeLastBirthday <= p.Plan.MaxEntryAge), "Age must be between 18 last birthday and 65 last birthday", nameof(PolicyDetail.HolederDob)));

            // Plan 859's MaxTerm returns 0 above age 65 last birthday, so this rule fails for
            // those entrants whatever term is entered.
            AddValidation("TermWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Term >= p.Plan.MinTerm() && p.Term <= p.Plan.MaxTerm(p)), "Term must be between 5 and 40", nameof(PolicyDetail.Term)));

            // The literal 70 is the same value that plan 859 returns from MaturityAge, but here it
            // is written out instead of read from the plan.
            AddValidation("MaturityUptoAge",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => (p.Term + p.Age) <= 70), "Max Maturity Age must be 70 years (last birthday)", nameof(PolicyDetail.Term)));

            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => IsValidPPT(p)), "PPT and Term must be same or 1,5,10", nameof(PolicyDetail.Ppt)));

            // Mode.All is accepted even though it is not in any list that the plan's Mode(ppt)
            // returns.
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Plan.Mode(p.Ppt).IndexOf(p.Mode) >= 0 || p.Mode == Mode.All), "Selected Mode not allowed under this plan", nameof(PolicyDetail.Mode)));

            // The limit tested comes from MinSa, but the 500,000 in the message is fixed when the
            // rule is built.
            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Sa >= p.Plan.MinSa(p)), $"Sum Assured should be >= {500000}", nameof(PolicyDetail.Sa)));

            AddValidation("MaxSA",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => (p.Sa <= p.Plan.MaxSa(p))), "Sa should be <= 25,00,000", nameof(PolicyDetail.Sa)));

            // For example, with a step of 50,000, a sum assured of 550,000 passes and 525,000
            // fails.
            AddValidation("SAMultipleOf",
    new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => (p.Sa % p.Plan.SaMultipleOf(p) == 0)), "Sa must be multiple of 50,000", nameof(PolicyDetail.Sa)));
        }

        /// <summary>
        /// Accepts a premium term equal to the term, or one of 1, 5 or 10; for example, with term
        /// 20 a premium term of 20 or 10 passes and 15 fails.
        /// </summary>
        private bool IsValidPPT(PolicyDetail policyDetail)
        {
            bool valid = false;

            if (policyDetail.Term == policyDetail.Ppt || policyDetail.Ppt==5 || policyDetail.Ppt==10)
            {
                valid = true;
            }
            else if (policyDetail.Ppt == 1)
            {
                valid = true;
            }

            return valid;
        }
    }
}
