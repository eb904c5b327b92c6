using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{

    /// <summary>
    /// Validator for plan 834 proposals, run before a premium quote. Each rule is registered under
    /// a key, and its last argument names the field the failure is reported against.
    /// </summary>
    public class LicPlan834Validator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// The rules compare Doc, Holder.Dob, Plan and Sa without null checks, so a proposal is
        /// expected to carry a plan and a holder. The maturity rule adds Term to Age while the
        /// entry-age rule uses AgeLastBirthday, so both should hold the same age. For example, a
        /// child aged 10 passes the maturity rule only with a term of 15 or less, since 15 + 10 =
        /// 25. Term 13 to 25 with Ppt fixed at Term - 5 gives a Ppt of 8 to 20. Mode.All passes the
        /// mode rule whatever the plan lists for that Ppt. The sum-assured range and multiple both
        /// come from the plan for this proposal, and the 75000 in the message is not what the range
        /// check compares against.
        /// </summary>
        public LicPlan834Validator()
        {
            //General Validations

            AddValidation(
                "DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));

            //Doc >= start of the financial year of the Plan Start date
            AddValidation(
                "DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                    "Doc must be greater than Plan Applicable Date", "Plan"));

            //Holder must be at least 90 days old on Doc
            AddValidation(
                "AgeMoreThan13LB",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        (x.Doc - x.Holder.Dob).Days >= 90), "Minimum Age must be >= 90 days", "HolederDob"));

            //Age must be within the plan's entry age range
            AddValidation(
                "AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.AgeLastBirthday >= x.Plan.MinEntryAge && x.AgeLastBirthday <= x.Plan.MaxEntryAge),
                    "Age must be between 90 days completed and 12 years completed", "HolederDob"));

            //Maturity age must be 25 years (last birthday) 
            AddValidation(
                "MaturityUptoAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Term + x.Age <= 25),
                    "Max Maturity Age must be 25 years (last birthday)", "Term"));

            //Term must be with in range
            AddValidation(
                "TermWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Term >= 13 && x.Term <= 25),
                    "Term must be between 13 and 25 years", "Term"));

            //Premium paying term must be term -5
            AddValidation(
                "PptWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x =>
                    x.Ppt == x.Term - 5), "PPT must be (Term - 5)", "Ppt"));

            //Mode must be with in plan constraint
            AddValidation(
                "PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    "Selected Mode not allowed under this plan", "Mode"));

            //Sa must be within plan specific range
            AddValidation(
                "SAWithinRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                    string.Format("Sum Assured should be >= {0}", 75000), "Sa"));

            //Sa must be a multiple of the plan specific value
            AddValidation(
                "SAMultipleOf",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                    "Sa must be multiple of 5,000 when sa is <= 1,00,000 & 10,000 in other cases", "Sa"));


        }
    }
}
