/*
 * Validation rules for a policy's commencement date, entry age, term, premium paying term, mode,
 * sum assured and premium. Each rule is registered under a string key and pairs a predicate on
 * PolicyDetail with a message and the name of the field it reports against. Most limits come from
 * the plan that x.Plan returns, and a few are fixed numbers here. The premium step size comes from
 * this class's private PremiumMultipleOf.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan935Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan935Validator()
        {
            // Both a null Doc and a default DateTime.MinValue fail this rule, so one message
            // covers an unset commencement date.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", nameof(PolicyDetail.Doc)));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", nameof(PolicyDetail.Plan)));

            // TimeSpan.Days counts only whole days. A holder born 89 days and some hours before
            // Doc fails, and one born 90 full days before passes.
            AddValidation("AgeMoreThan90Days", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Doc - x.Holder.Dob).Days >= 90), "Minimum Age must be >= 90 days", "HolederDob"));
            // The lower bound uses AgeLastBirthday and the upper bound uses Age, so the two ends
            // are measured on different age bases.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 90 days completed and 50 years near birthday", "HolederDob"));

            // The maturity age is computed as Age plus Term. For example, Age 45 with Term 15
            // gives 60 and passes, while Age 46 with Term 15 fails.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 60), "Max Maturity Age must be 60 years (near birthday)", nameof(PolicyDetail.Term)));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term >= 10 && x.Term <= 20), "Term must be between 10 and 20 years", nameof(PolicyDetail.Term)));
            // This bound uses AgeLastBirthday. A holder aged 5 last birthday needs a term of at
            // least 13, and with the 10-year minimum term above only ages of 8 and over are
            // unaffected.
            AddValidation("TermWithValidMaturityAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday + x.Term >= 18), "Min Maturity Age must be Age 18 (Last Birthday)", nameof(PolicyDetail.Term)));


            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == x.Term), "PPT and Term must be same", nameof(PolicyDetail.Ppt)));
            // The mode must appear in the list the plan returns for this Ppt. Mode.All passes
            // whatever that list holds.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Plan.Mode(x.Ppt)).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", nameof(PolicyDetail.Mode)));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), "Sum Assured should be 10 times of the annual premium", nameof(PolicyDetail.Sa)));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), "Premium must be multiple of 1,000 in case of Yly, Hly, Qly & 250 in case of Mly ECS", nameof(PolicyDetail.Sa)));
            AddValidation("PremiumWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Premium >= x.Plan.MinPremium(x.Mode, x.Doc)), "Premium less than Min Premium(Yly-20000, Hly-13000, Qly-8000, MlyEcs-3000)", nameof(PolicyDetail.Premium)));
            // The cast to int drops any fraction before the modulo. A premium of 20000.40 is
            // tested as 20000 and passes in yearly mode.
            AddValidation("PremiumMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (int)x.Premium % PremiumMultipleOf(x) == 0), "Premium must be multiple of 1,000 in case of Yly, Hly, Qly & 250 in case of Mly ECS", nameof(PolicyDetail.Premium)));
        }

        private int PremiumMultipleOf(PolicyDetail policyDetail)
        {
            // Only MlyECS gets the 250 step. Every other mode, including plain monthly, uses 1000.
            return policyDetail.Mode == Mode.MlyECS ? 250 : 1000;
        }
    }
}
