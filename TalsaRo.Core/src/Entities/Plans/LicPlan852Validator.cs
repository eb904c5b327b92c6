/*
 * Registers named validation rules for a policy under one plan. Each rule pairs a predicate over a
 * PolicyDetail with an error message and the field it concerns. The constructor adds them through
 * the base class's AddValidation, which decides how and in what order they run. Most rules read
 * their limits from the policy's Plan, and the premium multiple comes from a private helper chosen
 * by mode.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan852Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan852Validator()
        {
            // A Doc equal to DateTime.MinValue fails here just as a null one does.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                "Empty Doc", "Doc"));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => (x.Doc >= x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date", "Plan"));

            // The difference is a TimeSpan, and Days counts whole days. For example, a birth on 1
            // Jan and a Doc on 31 Mar of a non-leap year gives 89 days, so the rule fails.
            AddValidation("AgeMoreThan90Days", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => (x.Doc - x.Holder.Dob).Days >= 90),
                "Minimum Age must be >= 90 days", "HolederDob"));

            // The lower bound checks AgeLastBirthday but the upper bound checks Age, so the two
            // limits use different age properties.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 90 days completed and 65 years near birthday", "HolederDob"));

            // For example, Age 60 with Term 25 sums to 85 and passes.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 85),
                "Max Maturity Age must be 85 years (near birthday)", "Term"));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term >= 10 && x.Term <= 25),
                "Term must be between 10 and 25 years", "Term"));

            // The lowest Term allowed by the range rule is 10, so an AgeLastBirthday of 0 needs a
            // Term of at least 18.
            AddValidation("TermWithValidMaturityAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday + x.Term >= 18),
                "Min Maturity Age must be Age 18 (Last Birthday)", "Term"));

            // Since Ppt must equal Term, the mode lookup below is in effect keyed by term.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Ppt == x.Term),
                "PPT and Term must be same", "Ppt"));

            // Mode.All passes whatever list the plan returns for this Ppt.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => (x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x))),
                "Sum Assured should be 10 times of the annual premium (For Age below 55 yrs), 7 times of annual premium(For Age 55 yrs & above)",
                 "Sa"));

            // The divisor comes from the plan, unlike the premium rule, which uses the local
            // helper.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => (x.Sa % x.Plan.SaMultipleOf(x) == 0)),
                "Premium must be multiple of 1,000 in case of Yly, Hly, Qly & 250 in case of Mly ECS",
                 "Sa"));

            AddValidation("PremiumWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => (x.Premium >= x.Plan.MinPremium(x.Mode, x.Doc))),
                "Premium less than Min Premium(Yly-40000, Hly-22000, Qly-12000, MlyEcs-4000)",
                "Premium"));

            // The int cast drops any fraction first, so a premium of 40000.5 counts as a multiple
            // of 1000.
            AddValidation("PremiumMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => ((int)x.Premium % PremiumMultipleOf(x)) == 0),
                "Premium must be multiple of 1,000 in case of Yly, Hly, Qly & 250 in case of Mly ECS", "Premium"));
        }

        /// <summary>
        /// Returns 250 for MlyECS and 1000 for every other mode, Mode.All included.
        /// </summary>
        private int PremiumMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Mode == Mode.MlyECS)
                return 250;
            return 1000;
        }
    }
}
