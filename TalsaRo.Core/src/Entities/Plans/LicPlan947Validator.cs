/*
 * Sets the entry rules for plan 947 policies. The constructor registers named rules, each pairing
 * a predicate on a PolicyDetail with a message and the field it concerns. Term, PPT, mode and
 * sum-assured limits come from the policy's Plan, while the maximum entry age comes from
 * MaxEntryAge.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan947Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan947Validator()
        {
            // Rejects both a null Doc and DateTime.MinValue, so a default date counts as empty.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));

            // Doc is compared with the financial-year start that Helper derives from the plan's
            // start date, not with that date itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("AgeMoreThan18LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18), "Minimum Age must be >= 18 years last birthday", "HolederDob"));

            // The upper bound follows the term: with Term 18 and Age 49 the bound is 48, so the
            // rule fails. Any term outside 14, 16, 18 and 20 gives a bound of 0, so this rule
            // fails along with TermWithinValidRange.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= MaxEntryAge(x)), "Maximum Age at entry allowed is 55(Term-14), 51(Term-16), 48(Term-18) & 45(Term-20) years near birthday", "HolederDob"));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be 14, 16, 18 or 20", "Term"));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be Term less 4 years", "Ppt"));

            // The allowed modes depend on the chosen PPT, and Mode.All passes whatever that list
            // holds.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), string.Format("Sum Assured should be >= {0}", 10000000), "Sa"));

            // Sa must divide evenly by the plan's multiple for this policy.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), string.Format("Sa must be multiple of {0}", 500000), "Sa"));
        }

        /// <summary>
        /// Maps each allowed term to its maximum entry age and returns 0 for any other term.
        /// </summary>
        private int MaxEntryAge(PolicyDetail policyDetail)
        {
            if (policyDetail.Term == 14)
            {
                return 55;
            }
            else if (policyDetail.Term == 16)
            {
                return 51;
            }
            else if (policyDetail.Term == 18)
            {
                return 48;
            }
            else if (policyDetail.Term == 20)
            {
                return 45;
            }
            else
            {
                return 0;
            }
        }
    }
}
