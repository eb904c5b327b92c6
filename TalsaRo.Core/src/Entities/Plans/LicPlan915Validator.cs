/*
 * Builds the rules that LicPlan915 returns from its Validator property. They are registered in the
 * constructor and run by EntityValidatorBase. Most limits are read from x.Plan, so Plan must be
 * set on the detail. Term and Ppt are checked by membership in lists the plan returns rather than
 * by a range. Only the age 18 floor, the maturity age 75 and the installment floors are written
 * here as literals.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using MvvmCross;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan915Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan915Validator()
        {
            // An unset DateTime equals DateTime.MinValue, so a detail without a commencement date
            // fails here.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"
            ));
            // Doc is allowed from the start of the financial year that holds StartDate, not only
            // from StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date",
                "Plan"
            ));
            // Age last birthday 17 fails and 18 passes.
            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18),
                "Minimum Age must be >= 18 years last birthday",
                "HolederDob"
            ));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 18 years completed and 50 near birthday",
                "HolederDob"
            ));
            // Age 50 with term 25 gives 75 and passes; term 26 gives 76 and fails.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 75),
                "Max Maturity Age must be 75 years (near birthday)",
                "Term"
            ));
            // The allowed terms are whatever Plan.Term(x) returns, so the message text does not
            // drive the check.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0),
                "Term must be between 15 and 35",
                "Term"
            ));
            // Ppt must appear in the list from Plan.Ppt(x).
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
                "PPT must be between 15 and 35",
                "Ppt"
            ));
            // A mode passes if it is in the plan's list for the chosen Ppt, or if it is Mode.All.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan",
                "Mode"
            ));
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                $"Sum Assured should be >= {1 * Constants.OneLakh}",
                "Sa"
            ));
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                $"Sa must be multiple of {5000}",
                "Sa"
            ));
            AddValidation("MinInstallmentAmount", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)),
                $"Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)",
                "Sa"
            ));
        }

        /// <summary>
        /// Returns false only for a multi-installment maturity whose per-installment amount at
        /// MaturityDate is under its mode's floor. The floors are 50,000 yearly, 25,000
        /// half-yearly, 15,000 quarterly and 5,000 monthly.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            bool status = true;
            // Installment of one or less passes without computing anything.
            if (policyDetail.Installment > 1)
            {
                // Worked out once. An installment mode other than the four listed leaves status
                // true.
                long maturityInstallmentAmount = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                if (policyDetail.InstallmentMode == Mode.Yly)
                {
                    if (maturityInstallmentAmount < 50000) status = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Hly)
                {
                    if (maturityInstallmentAmount < 25000) status = false;
                }
                if (policyDetail.InstallmentMode == Mode.Qly)
                {
                    if (maturityInstallmentAmount < 15000) status = false;
                }
                if (policyDetail.InstallmentMode == Mode.Mly)
                {
                    if (maturityInstallmentAmount < 5000) status = false;
                }
            }
            return status;
        }
    }
}
