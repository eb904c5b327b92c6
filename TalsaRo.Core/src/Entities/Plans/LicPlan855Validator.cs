/*
 * Registers the plan's entry rules as named specifications, each with a message and the field it
 * reports against. Most checks read limits back through x.Plan, so MinTerm, MaxTerm, Mode, MinSa
 * and SaMultipleOf in the plan class drive the outcome. The ppt check uses its own IsValidPPT. The
 * rules are added in the constructor, so each new validator carries the full set.
 */
using System;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan855Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan855Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Doc"));
            AddValidation("SurvivalBenefitOptionMust", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.SurvivalBenefitOption >= SurvivalBenefitOption.Option1 && x.SurvivalBenefitOption <= SurvivalBenefitOption.Option4), "Option Must be selected", "Option"));
            AddValidation("AgeMoreThan17LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18), "Age must be 18 years last birthday", "HolederDob"));
            // The lower bound uses Age and the upper bound uses AgeLastBirthday, against the
            // plan's MinEntryAge 18 and MaxEntryAge 65.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.AgeLastBirthday <= x.Plan.MaxEntryAge), "Age must be between 18 last birthday and 65 last birthday", "HolederDob"));
            // MaxTerm returns 0 above age 65 last birthday, so this rule fails for such holders.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)), "Term must be between 10 and 40", "Term"));
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 80), "Max Maturity Age must be 80 years (last birthday)", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => IsValidPPT(x)), "PPT and Term must be same or (Term-5) years when Term is between 10 to 40 years or (Term-10) years when term is between 15 to 40 years", "Ppt"));
            // Mode.All passes regardless of ppt.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x)), string.Format("Sum Assured should be >= {0}", 2500000), "Sa"));
            // Sa 35,00,000 passes with a step of 1,00,000. Sa 45,00,000 fails because above
            // 40,00,000 the step is 10,00,000.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0L), string.Format("Sa must be multiple of {0} (SA 25,00,000 and 40,00,000) & 10,00,000 (above 40,00,000)", "1,00,000"), "Sa"));
        }

        /// <summary>
        /// Accepts regular pay and single pay. For terms 15 to 40 it also accepts term − 10 or term
        /// − 5, and for terms 10 to 14 it accepts term − 5. These match the combinations the plan's
        /// Ppt offers for those terms, apart from its maturity-age limit. Example: term 12 accepts
        /// 1, 7 and 12 but not 2.
        /// </summary>
        private bool IsValidPPT(PolicyDetail policyDetail)
        {
            var result = false;

            if (policyDetail.Term == policyDetail.Ppt)
            {
                result = true;
            }
            else if (policyDetail.Ppt == 1)
            {
                result = true;
            }
            else if (policyDetail.Term >= 15 && policyDetail.Term <= 40)
            {
                if (policyDetail.Ppt == policyDetail.Term - 10)
                {
                    result = true;
                }
                else if (policyDetail.Ppt == policyDetail.Term - 5)
                {
                    result = true;
                }
            }
            else if (policyDetail.Term >= 10 && policyDetail.Term <= 40)
            {
                if (policyDetail.Ppt == policyDetail.Term - 5)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Single pay needs a premium of at least 30,000 and other ppts need at least 3,000, the
        /// same amounts MinPremium returns.
        /// </summary>
        private bool IsPremiumValid(PolicyDetail policyDetail)
        {
            var result = false;

            if (policyDetail.Ppt == 1)
            {
                if (policyDetail.Premium >= 30000)
                    result = true;
            }
            else
            {
                if (policyDetail.Premium >= 3000)
                    result = true;
            }

            return result;
        }
    }
}
