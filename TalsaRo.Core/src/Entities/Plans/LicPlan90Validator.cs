/*
 * Validation rules for plan 90 policies, each a named predicate over PolicyDetail with a message
 * and a target field. Term and paying term are checked by membership in the lists the plan
 * returns, so their allowed values follow the plan rather than fixed ranges. Sum assured, mode and
 * entry age are read from plan members. The maturity limit of 70 and the age-last-birthday floor
 * of 18 are fixed here.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan90Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan90Validator()
        {
            AddValidation("DocNullAndEmpty",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            // Doc may fall anywhere from the financial-year start that
            // Helper.FinancialYearStartDate derives from the plan's StartDate, not only from
            // StartDate itself.
            AddValidation("DocLessThanPlanStartDate",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));
            // Age last birthday and Age are checked separately, so a holder must meet both the
            // last-birthday floor of 18 and the plan's Age range.
            AddValidation("AgeMoreThan17LB",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18), "Age must be 18 years last birthday", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), string.Format("Age must be between {0} last birthday and {1} near birthday", 18, 60), "HolederDob"));
            // Age 45 with term 25 gives 70 and passes; age 46 with term 25 gives 71 and fails.
            AddValidation("MaturityUptoAge",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 70), "Max Maturity Age must be 70 years (near birthday)", "Term"));
            // IndexOf returns -1 when the term is absent from the plan's list, so an empty list
            // rejects every term.
            AddValidation("TermWithinValidRange",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be between 5 and 25", "Term"));
            AddValidation("PptWithinValidRange",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be between 5 and 25 and should be same as term", "Ppt"));
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            // For plan 90, MinSa is 50000 and MaxSa is int.MaxValue, so only the lower bound
            // matters in practice.
            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), string.Format("Sum Assured should be more than {0}", 50000), "Sa"));
            AddValidation("SAMultipleOf",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), string.Format("Sa must be multiple of {0}", 5000), "Sa"));
        }
    }
}
