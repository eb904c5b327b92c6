/*
 * Builds the set of named checks that a policy detail must pass under this plan. Each check pairs
 * a condition on the policy with an error message and the field it concerns, and the constructor
 * registers them in order through the base class. Most limits come from the policy's plan object.
 * The entry-age check also calls a private helper that maps the term to an upper age limit.
 */
using System;

using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan847Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan847Validator() : base()
        {
            // The document date must be set and later than DateTime.MinValue.
            this.AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Doc != null && x.Doc > DateTime.MinValue)), "Empty Doc", "Doc"));
            // The document date must fall on or after the date Helper.FinancialYearStartDate
            // derives from the plan's start date.
            this.AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));
            this.AddValidation("AgeMoreThan18LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18), "Minimum Age must be >= 18 years last birthday", "HolederDob"));
            // The upper bound depends on the term; for example, term 18 gives a maximum of 48, so
            // age 49 fails.
            this.AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= MaxEntryAge(x)), "Maximum Age at entry allowed is 55(Term-14), 51(Term-16), 48(Term-18) & 45(Term-20) years near birthday", "HolederDob"));
            this.AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0), "Term must be 14, 16, 18 or 20", "Term"));
            this.AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0), "PPT must be Term less 4 years", "Ppt"));
            // The mode passes if the plan lists it for the chosen PPT, or if it is Mode.All.
            this.AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            this.AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), $"Sum Assured should be >= {10000000}", "Sa"));
            // For example, a step of 500000 accepts 1500000 and rejects 1250000.
            this.AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), $"Sa must be multiple of {500000}", "Sa"));
        }

        private int MaxEntryAge(PolicyDetail policyDetail)
        {
            if (policyDetail.Term == 14)
                return 55;
            if (policyDetail.Term == 16)
                return 51;
            if (policyDetail.Term == 18)
                return 48;
            if (policyDetail.Term == 20)
                return 45;

            // Any other term returns 0, so the entry-age check fails for every age above zero.
            return 0;
        }
    }
}
