/*
 * Validation rules for plan 936 policies. They check the commencement date against the financial
 * year of the plan start, entry age overall and per term, the allowed term and premium paying term
 * pairs, mode, sum assured range and step, and the size of maturity installments. Each rule is a
 * keyed predicate with a message and field name. Limits are read through x.Plan where the plan
 * exposes them and written as literals elsewhere, so the term and age pairs here must stay in step
 * with LicPlan936.Term and Ppt.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan936Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan936Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", nameof(PolicyDetail.Doc)));
            // Doc is compared with the financial-year start date that Helper derives from the
            // plan's StartDate, not with StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", nameof(PolicyDetail.Plan)));

            // This rule tests the age last birthday against a literal 8, separately from the
            // Age-based range check that follows.
            AddValidation("AgeMoreThan18LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 8), "Minimum Age must be >= 8 years last birthday", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 8 years completed and 59 near birthday", "HolederDob"));
            // The age cap depends on the term. Age 52 passes with term 21 but fails with term 25,
            // and a term outside 16, 21 and 25 fails this rule as well as the next.
            AddValidation("AgeBetweenMinAgeAndMaxAge1", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && ((x.Term == 16 && x.Age <= 59) || (x.Term == 21 && x.Age <= 54) || (x.Term == 25 && x.Age <= 50))), "Max Age At entry allowed is 50(Term 25), 54(Term 21) & 59(Term 16)", "HolederDob"));

            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Term == 16 || x.Term == 21 || x.Term == 25)), "Allowed Term is 16, 21, 25", nameof(PolicyDetail.Term)));
            // These pairs match the term-to-PPT mapping in LicPlan936.Ppt. Term 16 must have PPT
            // 10, 21 must have 15, and 25 must have 16.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => ((x.Term == 16 && x.Ppt == 10) || (x.Term == 21 && x.Ppt == 15) || (x.Term == 25 && x.Ppt == 16))), "Allowed PPT 10(Term 16), 15(Term 21), 16(Term 25)", nameof(PolicyDetail.Ppt)));
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Plan.Mode(x.Ppt)).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", nameof(PolicyDetail.Mode)));
            // The message embeds the literal 200000 rather than MinSa, so a change to the plan's
            // minimum leaves the message text unchanged.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {(int)2e5}", nameof(PolicyDetail.Sa)));
            // The message likewise embeds 10000 rather than the plan's SaMultipleOf value.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {(int)1e4}", nameof(PolicyDetail.Sa)));

            AddValidation("MinInstallmentAmount", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)), $"Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)", nameof(PolicyDetail.Sa)));
        }

        /// <summary>
        /// A policy with one installment or none always passes. Otherwise the plan's
        /// per-installment amount at MaturityDate is compared with a minimum for the installment
        /// mode: 50000 yearly, 25000 half-yearly, 15000 quarterly and 5000 monthly. A yearly
        /// installment of 48000 fails, and modes not listed are not checked.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            var ret = true;

            if (policyDetail.Installment > 1)
            {
                var maturityAmountAsPerInstallment = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                if (policyDetail.InstallmentMode == Mode.Yly && maturityAmountAsPerInstallment < 50000)
                    ret = false;
                else if (policyDetail.InstallmentMode == Mode.Hly && maturityAmountAsPerInstallment < 25000)
                    ret = false;
                else if (policyDetail.InstallmentMode == Mode.Qly && maturityAmountAsPerInstallment < 15000)
                    ret = false;
                else if (policyDetail.InstallmentMode == Mode.Mly && maturityAmountAsPerInstallment < 5000)
                    ret = false;
            }

            return ret;
        }
    }
}
