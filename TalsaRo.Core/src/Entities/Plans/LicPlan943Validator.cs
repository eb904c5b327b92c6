/*
 * Registers, in the constructor, a named rule for each entry condition of the plan above. Each
 * rule pairs a Specification predicate over a PolicyDetail with an error message and the key of
 * the field it reports against. Most predicates read their limits back through x.Plan, so a policy
 * must have its Plan set before validation. The maturity age and the minimum age last birthday are
 * hardcoded instead. The last rule checks maturity installment amounts through a private helper.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan943Validator : EntityValidatorBase<PolicyDetail>
    {

        public LicPlan943Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                "Empty Doc",
                "Doc"
            ));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date",
                "Plan"
            ));

            AddValidation("GemderMustBeMale", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Holder.Gender == Gender.Male),
                "Plan Allowed to Male Only",
                "HolederDob"
            ));

            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 8),
                "Minimum Age must be >= 8 years last birthday",
                "HolederDob"
            ));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 8 years completed and 55 near birthday",
                "HolederDob"
            ));

            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => (x.Term + x.Age) <= 70),
                "Max Maturity Age must be 70 years (near birthday)",
                "Term"
            ));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)),
                "Term must be between 10 and 20",
                "Term"
            ));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Ppt == x.Term),
                "PPT and Term must be same",
                "Ppt"
            ));

            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan",
                "Mode"
            ));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                String.Format("Sum Assured should be between {0} and {1}", 75_000, 300_000),
                "Sa"
            ));

            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                "Sa must be multiple of 5,000 between 75,000 and 1,50,00 & multiple of 10,000 above 1,50,000",
                "Sa"
            ));

            AddValidation("MinInstallmentAmount", new ValidationRule<PolicyDetail>
            (
                new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)),
                "Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)",
                "Sa"
            ));
        }

        /// <summary>
        /// Only policies paid out in more than one maturity installment are checked. A single
        /// payout, or an installment mode other than the four listed, always passes.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            bool valid = true;
            if (policyDetail.Installment > 1)
            {
                // The installment amount comes from the plan, evaluated at the maturity date. If
                // it is 10,000 in yearly mode, it is below 50,000 and the rule fails.
                var installmentAmount = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                if (policyDetail.InstallmentMode == Mode.Yly && installmentAmount < 50_000)
                {
                    valid = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Hly && installmentAmount < 25_000)
                {
                    valid = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Qly && installmentAmount < 15_000)
                {
                    valid = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Mly && installmentAmount < 5_000)
                {
                    valid = false;
                }
            }
            return valid;
        }
    }
}
