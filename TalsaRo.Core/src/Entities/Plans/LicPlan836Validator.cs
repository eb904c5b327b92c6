/*
 * Holds the validation rules for plan 836 policy details, all registered in the constructor. The
 * rules mirror the plan's own tables: each term has its own maximum entry age, only terms 16, 21
 * and 25 are accepted, and each term pairs with a single PPT. Mode, sum assured range and sum
 * assured multiple are read from the attached plan rather than repeated here.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan836Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan836Validator() 
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));

            // Doc is compared against the date Helper.FinancialYearStartDate derives from the
            // plan's StartDate, not against StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", "Plan"));

            // Checks AgeLastBirthday. The next rule applies the plan's MinEntryAge to Age, so both
            // measures must reach 8.
            AddValidation("AgeMoreThan18LB", new ValidationRule<PolicyDetail>
                (new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 8), "Minimum Age must be >= 8 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge), "Age must be between 8 years completed and 59 near birthday", "HolederDob"));

            // Sets the maximum age per term. At age 55, term 16 passes and term 21 fails. Any term
            // other than 16, 21 or 25 also fails here.
            AddValidation("AgeBetweenMinAgeAndMaxAge1", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge &&((x.Term == 16 && x.Age <= 59) || (x.Term == 21 && x.Age <= 54) || (x.Term == 25 && x.Age <= 50))), "Max Age At entry allowed is 50(Term 25), 54(Term 21) & 59(Term 16)", "HolederDob"));

            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term == 16 || x.Term == 21 || x.Term == 25), "Allowed Term is 16, 21, 25", "Term"));

            // Because && binds tighter than ||, each term matches exactly one PPT. Term 21 with
            // Ppt 15 passes; term 21 with Ppt 16 fails.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term == 16 && x.Ppt == 10 || x.Term == 21 && x.Ppt == 15 || x.Term == 25 && x.Ppt == 16), "Allowed PPT 10(Term 16), 15(Term 21), 16(Term 25)", "Ppt"));

            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));

            // The plan's MaxSa is Int32.MaxValue, so in practice only the lower bound can fail.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), string.Format("Sum Assured should be >= {0}", 200000), "Sa"));

            // With a multiple of 10000, Sa 250000 passes and 255000 fails.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), string.Format("Sa must be multiple of {0}", 10000), "Sa"));
        }
    }
}
