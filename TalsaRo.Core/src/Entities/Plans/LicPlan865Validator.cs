/*
 * Validates a PolicyDetail against plan 865's rules by registering named ValidationRules in the
 * constructor, each pairing a predicate with a message and the field it reports against. Most
 * limits depend on SurvivalBenefitOption and Term. Option1 and Option2 allow terms 10 or 15, with
 * a premium paying term no longer than the term. Option3 and Option4 allow terms 5, 10 or 15 with
 * a single payment. The premium checks convert sum assured to annual premium through LicPlan865,
 * so the policy's plan must be a LicPlan865 or the cast throws InvalidCastException.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan865Validator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Rule keys let a derived validator replace a single rule by calling RemoveValidation and
        /// then AddValidation.
        /// </summary>
        public LicPlan865Validator()
        {
            // Rejects both a missing Doc and the DateTime.MinValue placeholder.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > System.DateTime.MinValue), "Empty Doc", "Doc"));
            // The lower bound is whatever FinancialYearStartDate returns for the plan's start
            // date, not the start date itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()), "Doc must be greater than Plan Applicable Date", "Plan"));
            AddValidation("MinEntryAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsMinEntryAgeValid(x)), "Minimum Age(Last Birthday) must be >= 3 Yrs (Term 15), 8 Yrs (Term 10), 13 Yrs (Term 5)", "HolederDob"));
            AddValidation("MaxEntryAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsMaxEntryAgeValid(x)), "Max Age must be <= 50 Yrs (Option A & B), 65 Yrs (Option C), 40 Yrs (Option D)", "HolederDob"));
            // Uses age last birthday, unlike the max maturity rule, which uses Age. Example: age 3
            // with term 15 gives 18 and passes.
            AddValidation("MinMaturityAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday + x.Term >= 18), "Min Maturity Age must be 18 years (completed)", "Term"));
            AddValidation("MaxMaturityAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsMaxMaturityAge(x)), "Max Maturity Age (Near Birthday) must be 65 Yrs(Option A & B),  80 Yrs(Option C), 55(Option D)", "Term"));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsTermValid(x)), "Under Option A & B Term must be 10 or 15 & Under Option C & D, term must be 5,10,15", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsPptValid(x)), "PPT must be 5,10 for Term 10 & 5,10,15 for Term 15 under option A & B", "Ppt"));
            // Passes when the chosen mode appears in the plan's list for this Ppt, or when
            // Mode.All is selected.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All)), "Selected Mode not allowed under this plan", "Mode"));
            AddValidation("ValidPremium", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsValidPremium(x)), "Min Annual Premium Must be 30,000(Option A,B) or 2,00,000(Opton C & D)", "Premium"));
            // Checks the annual premium derived from Sa for a multiple of 1000, a condition
            // ValidPremium also applies.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsValidMultipleOf(x)), "Annual Premium must be multiple of 1,000", "Premium"));
        }

        /// <summary>
        /// The minimum age last birthday falls as the term grows: 13 for term 5, 8 for term 10, 3
        /// for term 15, and 13 for any other term. Example: age 7 fails with term 10 but passes
        /// with term 15.
        /// </summary>
        private bool IsMinEntryAgeValid(PolicyDetail policyDetail)
        {
            int minAge = 13;
            if (policyDetail.Term == 5)
            {
                minAge = 13;
            }
            else if (policyDetail.Term == 10)
            {
                minAge = 8;
            }
            else if (policyDetail.Term == 15)
            {
                minAge = 3;
            }

            return policyDetail.AgeLastBirthday >= minAge;
        }

        /// <summary>
        /// Caps Age at 50 for Option1 and Option2, 65 for Option3, and 40 for Option4 or any other
        /// option. This check uses Age, while the minimum check uses AgeLastBirthday.
        /// </summary>
        private bool IsMaxEntryAgeValid(PolicyDetail policyDetail)
        {
            int maxAge = 40;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                maxAge = 50;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                maxAge = 65;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                maxAge = 40;
            }

            return policyDetail.Age <= maxAge;
        }

        /// <summary>
        /// Maturity age is Age plus Term, capped at 65 for Option1 and Option2, 80 for Option3, and
        /// 55 for any other option. Example: Option3 at age 65 with term 15 gives 80 and passes,
        /// while Option1 at age 51 with term 15 gives 66 and fails.
        /// </summary>
        private bool IsMaxMaturityAge(PolicyDetail policyDetail)
        {
            int maxAge = 55;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                maxAge = 65;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                maxAge = 80;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                maxAge = 55;
            }
            return policyDetail.Age + policyDetail.Term <= maxAge;
        }

        /// <summary>
        /// Returns true only for the listed term and option pairs, so an unrecognised option always
        /// fails.
        /// </summary>
        private bool IsTermValid(PolicyDetail policyDetail)
        {
            bool result = false;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if (policyDetail.Term == 10 || policyDetail.Term == 15)
                {
                    result = true;
                }
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                if (policyDetail.Term == 5 || policyDetail.Term == 10 || policyDetail.Term == 15)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Under Option1 and Option2 the payment term may be 5 or 10 for term 10, and 5, 10 or 15
        /// for term 15; any other term fails. Option3 and Option4 accept only Ppt 1, and any other
        /// option fails.
        /// </summary>
        private bool IsPptValid(PolicyDetail policyDetail)
        {
            bool result = false;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if (policyDetail.Term == 10)
                {
                    if (policyDetail.Ppt == 5 || policyDetail.Ppt == 10)
                    {
                        result = true;
                    }
                }
                else if (policyDetail.Term == 15)
                {
                    if (policyDetail.Ppt == 5 || policyDetail.Ppt == 10 || policyDetail.Ppt == 15)
                    {
                        result = true;
                    }
                }
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                if (policyDetail.Ppt == 1)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Needs an annual premium of at least 200000 for Option3 and Option4, or 30000 for any
        /// other option, and a multiple of 1000 in both cases. Example: 30500 is above 30000 but
        /// leaves 500 over a multiple of 1000, so it fails.
        /// </summary>
        private bool IsValidPremium(PolicyDetail policyDetail)
        {
            bool result = false;

            // Throws InvalidCastException if the policy's plan is not a LicPlan865.
            var basicPremium = ((LicPlan865)policyDetail.Plan).SaToAnnualPremium(policyDetail.Sa, policyDetail.SurvivalBenefitOption);

            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3 || policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                if (basicPremium >= 200000 && basicPremium % 1000 == 0)
                {
                    result = true;
                }
            }
            else
            {
                if (basicPremium >= 30000 && basicPremium % 1000 == 0)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks only the multiple-of-1000 part of IsValidPremium, so a premium of 25000 under
        /// Option1 passes here but fails ValidPremium.
        /// </summary>
        private bool IsValidMultipleOf(PolicyDetail policyDetail)
        {
            bool result = false;
            var basicPremium = ((LicPlan865)policyDetail.Plan).SaToAnnualPremium(policyDetail.Sa, policyDetail.SurvivalBenefitOption);
            if (basicPremium % 1000 == 0)
            {
                result = true;
            }

            return result;
        }
    }
}
