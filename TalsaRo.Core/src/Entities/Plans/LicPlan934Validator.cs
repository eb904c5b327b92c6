/*
 * Builds the validation rules for a PolicyDetail under one plan. The constructor registers each
 * rule with the base class through AddValidation under a string key, together with an error
 * message and the name of the property it concerns. Most rules are inline predicates over the
 * policy's dates, ages, term, premium paying term, mode and sum assured, and several ask the
 * policy's Plan for limits. The last rule calls MaturityInstallmentValid, which compares the
 * survival amount per maturity installment against a minimum for each installment mode.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan934Validator: EntityValidatorBase<PolicyDetail>
    {
        public LicPlan934Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => pd.Doc != null && pd.Doc > DateTime.MinValue), "Empty Doc", nameof(PolicyDetail.Doc)));
            // The earliest allowed Doc is the financial year start that Helper derives from the
            // plan's StartDate, not StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => pd.Doc >= Helper.FinancialYearStartDate(pd.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", nameof(PolicyDetail.Plan)));
            // Subtracting the dates gives a TimeSpan whose Days counts whole days, so a holder
            // born 89 days before Doc fails and one born 90 days before passes.
            AddValidation("AgeMoreThan13LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => (pd.Doc - pd.Holder.Dob).Days >= 90), "Minimum Age must be >= 90 days", nameof(PolicyDetail.HolederDob)));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => pd.AgeLastBirthday >= pd.Plan.MinEntryAge && pd.AgeLastBirthday <= pd.Plan.MaxEntryAge), "Age must be between 90 days completed and 12 years completed", nameof(PolicyDetail.HolederDob)));
            // Term and Age must sum to exactly 25, so Age 8 requires Term 17.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => pd.Term + pd.Age == 25), "Maturity Age must be 25 years (last birthday)", nameof(PolicyDetail.Term)));
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => pd.Term >= 13 && pd.Term <= 25), "Term must be between 13 and 25 years", nameof(PolicyDetail.Term)));
            // With Term 17, Ppt must be 12.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => pd.Ppt == pd.Term - 5), "PPT must be (Term - 5)", nameof(PolicyDetail.Ppt)));
            // The plan supplies the allowed modes for the given Ppt, and Mode.All is accepted
            // whatever that list holds.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => pd.Plan.Mode(pd.Ppt).IndexOf(pd.Mode) >= 0 || pd.Mode == Mode.All), "Selected Mode not allowed under this plan", nameof(PolicyDetail.Mode)));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => pd.Sa >= pd.Plan.MinSa(pd) && pd.Sa <= pd.Plan.MaxSa(pd)), $"Sum Assured should be >= {75000}", nameof(PolicyDetail.Sa)));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => pd.Sa % pd.Plan.SaMultipleOf(pd) == 0), "Sa must be multiple of 5,000 when sa is <= 1,00,000 & 10,000 in other cases", nameof(PolicyDetail.Sa)));
            AddValidation("MinInstallmentAmount", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(pd => MaturityInstallmentValid(pd)), "Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)", nameof(PolicyDetail.Sa)));
        }

        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            var valid = true;
            // With one installment or fewer, no minimum applies and the policy stays valid.
            if (policyDetail.Installment > 1)
            {
                // The amount is the one paid per installment from the policy's MaturityDate.
                var surivalAmount = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                // Only the branch for the policy's installment mode is tested, and a mode not
                // listed leaves valid true.
                if (policyDetail.InstallmentMode == Mode.Yly && surivalAmount < 50000)
                {
                    valid = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Hly && surivalAmount < 25000)
                {
                    valid = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Qly && surivalAmount < 15000)
                {
                    valid = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Mly && surivalAmount < 5000)
                {
                    valid = false;
                }
            }
            return valid;
        }
    }
}
