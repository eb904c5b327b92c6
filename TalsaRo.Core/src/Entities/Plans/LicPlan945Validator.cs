/*
 * Checks a policy against one plan's entry rules: commencement date, entry age by premium paying
 * term, maturity age, PPT, mode, sum assured range and multiple, and the minimum maturity
 * installment. The constructor registers each rule under a key, as a predicate with a message and
 * the field it reports on. Plan-specific limits come from the policy's Plan. Two private helpers
 * supply the PPT-based maximum age and the installment check.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan945Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan945Validator()
        {

            //Docment Null Validation
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new
                Specification<PolicyDetail>(x => x.Doc != null && x.Doc > System.DateTime.MinValue), "Empty Doc", "Doc"));

            // Doc is compared with the start of the financial year that contains the plan start
            // date, so a Doc earlier in that same financial year still passes.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new
                Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));

            // Checks that the holder is at least 90 days old on Doc.
            AddValidation("AgeMoreThan12LB",
            new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Holder.Dob.AddDays(90) <= x.Doc), 
            "Minimum Age must be >= 90 days", "HolederDob"));

            // The upper bound depends on PPT, so PPT 20 with Age 50 passes and Age 51 fails. For
            // any other PPT the bound is 0, and the rule fails unless Age is 0.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
            new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= MaxEntryAge(x)),
            "Maximum Age at entry allowed is 55(PPT-15), 50(PPT-20), 45(PPT-25) & 40(PPT-30) years near birthday", "HolederDob"));


            // Age 40 with Term 60 reaches exactly 100 and passes; Term 61 fails.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Term + x.Age) <= 100),
            "Max Maturity Age must be 100 years (near birthday)", "Term"));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(
              x => (x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0)), "Allowed PPT : 15, 20, 25, 30", "Ppt"));


            // Mode.All passes whatever modes the plan lists for the PPT.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(
              x => (x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All)), "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(
               x => (x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x))), $"Sum Assured should be >= {200000}", "Sa"));

            // The required multiple comes from the plan for each policy, while the message shows a
            // fixed figure.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(
               x =>( x.Sa % x.Plan.SaMultipleOf(x))== 0), $"Sa must be multiple of {25000}", "Sa"));

            AddValidation("MinInstallmentAmount", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(
              x => MaturityInstallmentValid(x)), "Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)", "Sa"));

        }

        /// <summary>
        /// Each extra 5 years of PPT lowers the maximum entry age by 5 years.
        /// </summary>
        private int MaxEntryAge(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 15)
                return 55;
            else if (policyDetail.Ppt == 20)
                return 50;
            else if (policyDetail.Ppt == 25)
                return 45;
            else if (policyDetail.Ppt == 30)
                return 40;
            return 0;
        }

        /// <summary>
        /// A single installment (Installment of 1 or less) is always valid. Otherwise the
        /// per-installment survival amount at maturity must meet the floor for its mode. For
        /// example, Qly fails at 14,000 and passes at 15,000. Any other mode is left valid.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            bool isValid = true;
            if (policyDetail.Installment > 1)
            {
                var amt = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                if (policyDetail.InstallmentMode == Mode.Yly && amt < 50000) isValid = false;
                else if (policyDetail.InstallmentMode == Mode.Hly && amt < 25000) isValid = false;
                else if (policyDetail.InstallmentMode == Mode.Qly && amt < 15000) isValid = false;
                else if (policyDetail.InstallmentMode == Mode.Mly && amt < 5000) isValid = false;
            }
            return isValid;
        }
    }
}
