/*
 * Builds the named entry rules for this plan in its constructor; each rule is a predicate over
 * PolicyDetail with a message and the field key it reports against. Most predicates read their
 * limits through x.Plan, so Plan must be set on the policy. The maturity-age, minimum-maturity and
 * installment thresholds are written here as numbers.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan860Validator : EntityValidatorBase<PolicyDetail>
    {

        public LicPlan860Validator() : base()
        {
            #region DOC

            // Doc must be later than DateTime.MinValue, the default for an unset date.
            this.AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            // Compared with the start of the financial year that holds the plan start date, not
            // with the start date itself.
            this.AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helpers.Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));

            #region Holder

            // Counts whole days from Dob to Doc, so a life born 89 days before Doc fails.
            this.AddValidation("AgeMoreThan90Days", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Doc - x.Holder.Dob).Days >= 90), "Minimum Age must be >= 90 days", "HolederDob"));
            // The lower bound uses AgeLastBirthday and the upper bound uses Age, so age 60 is the
            // last that passes.
            this.AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 90 days completed and 60 years near birthday", "HolederDob"));
            // Same limit as MaturityAge, written here as 75, so age 56 allows a term of at most
            // 19.
            this.AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Term + x.Age) <= 75), "Max Maturity Age must be 75 years (near birthday)", "Term"));
            #endregion

            #endregion

            #region TERM

            this.AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)), "Term must be between 15 and 20", "Term"));
            // Age 2 with term 15 gives 17 and fails, while age 3 or more always passes at the
            // minimum term of 15.
            this.AddValidation("MinMaturityAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.AgeLastBirthday >= 18), "Min Maturity Age must be 18 Yrs Completed", "Term"));

            #endregion

            #region PPT

            // A term of 18 requires a Ppt of 13.
            this.AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == (x.Term - 5)), "PPT must be (Term minus 5)", "Ppt"));
            
            #endregion

            #region Mode

            this.AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All)), "Selected Mode not allowed under this plan", "Mode"));

            #endregion

            #region SA

            // MaxSa is int.MaxValue, so only the minimum restricts here.
            this.AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {100000}", "Sa"));
            this.AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {25000}", "Sa"));
            #endregion

            this.AddValidation("MinInstallmentAmount", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)), "Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)", "Sa"));
        }

        /// <summary>
        /// Passes unless maturity is paid in more than one installment. In that case the amount per
        /// installment at MaturityDate must reach the threshold for InstallmentMode: Yly at 40000
        /// fails, and any mode not listed passes.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            var result = true;
            if (policyDetail.Installment > 1)
            {
                var amount = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                if (policyDetail.InstallmentMode == Mode.Yly && amount < 50000)
                    result = false;
                else if (policyDetail.InstallmentMode == Mode.Hly && amount < 25000)
                    result = false;
                else if (policyDetail.InstallmentMode == Mode.Qly && amount < 15000)
                    result = false;
                else if (policyDetail.InstallmentMode == Mode.Mly && amount < 5000)
                    result = false;
            }
            return result;
        }
    }
}
