/*
 * Registers the validation rules for plan 821 entries. Each rule is a named predicate on
 * PolicyDetail, paired with an error message and the field the error is shown against. Term 25,
 * PPT 20, a minimum of 13 years last birthday and maturity age 70 are fixed here. Entry ages,
 * allowed modes and sum assured limits are asked of x.Plan.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System.Linq;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan821Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan821Validator ()
		{
            AddValidation ("DocNullAndEmpty", new ValidationRule<PolicyDetail> (
                new Specification<PolicyDetail> (x => (x.Doc != null && x.Doc > DateTime.MinValue)),
                "Empty Doc", "Doc"));

            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("AgeMoreThan13LB", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 13),
                "Minimum Age must be >= 13 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                "Age must be between 13 years completed and 45 near birthday", "HolederDob"));

            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term + x.Age <= 70),
                "Max Maturity Age must be 70 years (near birthday)", "Term"));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term == 25),
                "Term must be 25", "Term"));

            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Ppt == 20),
                "PPT must be 20", "Ppt"));

            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                string.Format("Sum Assured should be >= {0}", 100000),
                "Sa"));

            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                string.Format("Sa must be multiple of {0}", 5000),
                "Sa"));
        }
    }
}
