/*
 * Builds a named set of validation rules for a policy detail under this plan. Each rule pairs a
 * predicate over PolicyDetail with a failure message and the name of the field the failure is
 * reported against. All rules are registered in the constructor through the base class's
 * AddValidation. Limits come partly from the attached plan and partly from literals. The premium
 * multiple depends on the payment mode and is worked out by a private helper.
 */
using System;
using System.Linq.Expressions;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan835Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan835Validator()
        {
            // Passes only when Doc is set and later than DateTime.MinValue, so a
            // default-initialised date fails.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Plan"));

            // Days of the TimeSpan between Doc and the holder's Dob. For example, a Dob 89 days
            // before Doc fails and one 90 days before passes.
            AddValidation("AgeMoreThan90Days", new ValidationRule<PolicyDetail>
                    (new Specification<PolicyDetail>(x => (x.Doc - x.Holder.Dob).Days >= 90), "Minimum Age must be >= 90 days", "HolederDob"));

            // The lower bound uses AgeLastBirthday and the upper bound uses Age, each read from
            // the plan's entry-age limits.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 90 days completed and 50 years near birthday", "HolederDob"));

            // Term plus Age must not pass 60. Age 45 with term 15 gives 60 and passes; term 16
            // gives 61 and fails.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 60), "Max Maturity Age must be 60 years (near birthday)", "Term"));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term >= 10 && x.Term <= 20), "Term must be between 10 and 20 years", "Term"));

            // AgeLastBirthday plus Term must reach 18. A holder with AgeLastBirthday 0 needs a
            // term of at least 18, while the rule above allows terms up to 20.
            AddValidation("TermWithValidMaturityAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday + x.Term >= 18), "Min Maturity Age must be Age 18 (Last Birthday)", "Term"));

            // Premium paying term must equal the policy term.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == x.Term), "PPT and Term must be same", "Ppt"));

            // The mode must appear in the plan's list for this PPT, or be Mode.All, which is
            // accepted outright.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), "Sum Assured should be 10 times of the annual premium", "Sa"));

            // The remainder against the plan's SaMultipleOf must be zero.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), "Premium must be multiple of 1,000 in case of Yly, Hly, Qly & 250 in case of Mly ECS", "Sa"));

            // The minimum premium is read from the plan by mode and Doc.
            AddValidation("PremiumWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Premium >= x.Plan.MinPremium(x.Mode, x.Doc)), "Premium less than Min Premium(Yly-20000, Hly-13000, Qly-8000, MlyEcs-3000)", "Premium"));

            // Premium is cast to int before the modulo, so fractions are dropped: 3250.75 under
            // MlyECS becomes 3250, which is a multiple of 250 and passes.
            AddValidation("PremiumMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (int)x.Premium % PremiumMultipleOf(x) == 0), "Premium must be multiple of 1,000 in case of Yly, Hly, Qly & 250 in case of Mly ECS", "Premium"));

        }

        #region Private Method
        /// <summary>
        /// Returns 250 for MlyECS and 1000 for every other mode.
        /// </summary>
        private int PremiumMultipleOf(PolicyDetail policyDetail)
        {
            if (policyDetail.Mode == Mode.MlyECS)
            {
                return 250;
            }
            return 1000;
        }
        #endregion
    }
}
