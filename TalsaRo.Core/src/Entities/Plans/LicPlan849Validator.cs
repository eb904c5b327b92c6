/*
 * Checks one single-premium plan's policy details against its entry rules. The constructor
 * registers named rules on the base class. Each rule pairs a PolicyDetail predicate with an error
 * message and the property it concerns. Age, maturity age and sum-assured limits depend on
 * SurvivalBenefitOption, so those rules call private helpers. The helpers return false for any
 * option other than Option1 or Option2.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan849Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan849Validator() : base()
        {
            // Rejects a commencement date left at DateTime.MinValue, the default of an unset
            // DateTime.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Plan"));
            // TimeSpan.Days counts whole days, so a holder born 89 days before Doc fails and one
            // born 90 days before passes.
            AddValidation("AgeMoreThan90Days", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Doc - x.Holder.Dob).Days >= 90), "Minimum Age must be >= 90 days", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsAgeValid(x)), "Age must be between 90 days completed and 70 years(Option1), 35 years(option2) near birthday", "HolederDob"));
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsMaturityAgeValid(x)), "Max Maturity Age must be <= 85(Option 1) or <= 50(Option2)", nameof(PolicyDetail.Term)));
            // The allowed terms come from the plan and can vary with the whole policy, such as
            // option and age; a term passes only if that list contains it.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) > -1), "Term must be between 10-25(Option 1), 10-25(Option 2 Upto Age 25), 10-20(Option 2 Between Age 26-30), 10(Option 2 Between Age 31-35)", nameof(PolicyDetail.Term)));
            // Uses age last birthday, not Age: age 5 with term 10 gives 15, below 18, so it fails.
            AddValidation("TermWithValidMaturityAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.AgeLastBirthday + x.Term) >= 18), "Min Maturity Age must be Age 18 (Last Birthday)", nameof(PolicyDetail.Term)));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == 1), "PPT must be Single Premium", nameof(PolicyDetail.Ppt)));
            // Mode.All passes even when the plan's mode list for this Ppt lacks it.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", nameof(PolicyDetail.Mode)));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsSaValid(x)), "SA should be 1.25 times (Option 1), 10 times (Option 2) of premium", nameof(PolicyDetail.Sa)));
            AddValidation("PremiumWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Premium >= x.Plan.MinPremium(x.Mode, x.Doc)), "Premium less than Min Premium 1,00,000", "Premium"));
            // A premium of 105000 leaves 5000, so it fails; 110000 passes.
            AddValidation("PremiumMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Premium % 10000) == 0), "Premium must be multiple of 10,000", nameof(PolicyDetail.Premium)));
        }
        /// <summary>
        /// Repeats the 90-day minimum, then caps Age at 70 for Option1 or 35 for Option2.
        /// </summary>
        private bool IsAgeValid(PolicyDetail policyDetail)
        {
            bool isValid = false;
            if(policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                if ((policyDetail.Doc - policyDetail.Holder.Dob).Days >= 90 && policyDetail.Age <= 70)
                {
                    isValid = true;
                }
            }
            else if(policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if ((policyDetail.Doc - policyDetail.Holder.Dob).Days >= 90 && policyDetail.Age <= 35)
                {
                    isValid = true;
                }
            }
            
            return isValid;
        }
        /// <summary>
        /// Maturity age is Age plus Term: Option2 with age 30 and term 25 gives 55, above 50, so it
        /// fails.
        /// </summary>
        private bool IsMaturityAgeValid(PolicyDetail policyDetail)
        {
            bool isValid = false;

            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                if (policyDetail.Term + policyDetail.Age <= 85)
                {
                    isValid = true;
                }
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if (policyDetail.Term + policyDetail.Age <= 50)
                {
                    isValid = true;
                }
            }

            return isValid;
        }
        /// <summary>
        /// Option1 needs Sa equal to 1.25 times the premium; Option2 needs exactly 10 times.
        /// </summary>
        private bool IsSaValid(PolicyDetail policyDetail)
        {
            bool isValid = false;

            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                // The cast drops any fraction: a premium of 100001 gives 125001.25, so Sa must be
                // 125001.
                if ((long)(policyDetail.Premium * 1.25m) == policyDetail.Sa)
                {
                    isValid = true;
                }
            }
            else if(policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if ((policyDetail.Premium * 10m) == policyDetail.Sa)
                {
                    isValid = true;
                }
            }
            return isValid;
        }
    }
}
