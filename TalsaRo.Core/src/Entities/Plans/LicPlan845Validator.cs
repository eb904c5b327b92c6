/*
 * Registers the entry checks for a plan-845 policy as named rules, each pairing a predicate on
 * PolicyDetail with a message and the field it is reported against. The checks cover the
 * commencement date, the holder's age, maturity age, premium-paying term, payment mode and sum
 * assured. Most bounds come from the plan object on the policy, but the entry-age cap comes from
 * MaxEntryAge, which depends on the chosen term.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan845Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan845Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc" ));
            // Doc is compared with the financial-year start of the plan's start date rather than
            // the start date itself, so earlier dates in that financial year still pass.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date", "Plan"));
            // The holder must be at least 90 days old on Doc: Dob plus 90 days has to fall on or
            // before Doc.
            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Holder.Dob.AddDays(90) <= x.Doc), "Minimum Age must be >= 90 days", "HolederDob"));
            // The upper bound comes from MaxEntryAge(x), not from the plan, so the allowed age
            // depends on the policy's Ppt.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= MaxEntryAge(x)), "Maximum Age at entry allowed is 55(PPT-15), 50(PPT-20), 45(PPT-25) & 40(PPT-30) years near birthday", "HolederDob"));
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 100 ), "Max Maturity Age must be 100 years (near birthday)", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "Allowed PPT : 15, 20, 25, 30", "Ppt"));
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {200000}", "Sa"));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {25000}", "Sa"));
        }

        /// <summary>
        /// Maps each allowed premium-paying term to its highest entry age: 15 gives 55, 20 gives
        /// 50, 25 gives 45 and 30 gives 40. Any other term returns 0, so the age rule then fails
        /// for every age above zero.
        /// </summary>
        private int MaxEntryAge(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 15)
            {
                return 55;
            }
            if (policyDetail.Ppt == 20)
            {
                return 50;
            }
            if (policyDetail.Ppt == 25)
            {
                return 45;
            }
            if (policyDetail.Ppt == 30)
            {
                return 40;
            }
            return 0;
        }
    }
}
