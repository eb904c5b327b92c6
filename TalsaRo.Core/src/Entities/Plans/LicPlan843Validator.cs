/*
 * Builds the rule set for plan 843 policies. The constructor registers named rules, each pairing a
 * predicate over PolicyDetail with a message and the field it is reported against. Some rules read
 * limits from x.Plan, such as entry ages, term range, sum-assured range and step, and modes.
 * Others repeat plan values as literals (8, 70, male only), so both places must change together.
 */
using System;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan843Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan843Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Doc != null) && (x.Doc > DateTime.MinValue)), "Empty Doc", "Doc"));

            // Doc is compared with the date that Helper.FinancialYearStartDate derives from the
            // plan's StartDate, not with StartDate itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate( x.Plan.StartDate)),
                $"Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("GemderMustBeMale", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Holder.Gender == Gender.Male),
                $"Plan Allowed to Male Only", "HolederDob"));

            // This rule uses AgeLastBirthday, while the next rule checks x.Age against the plan's
            // entry ages, so the two rules use different age measures.
            AddValidation("AgeMoreThan12LB", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 8),
                $"Minimum Age must be >= 8 years last birthday", "HolederDob"));

            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                $"Age must be between 8 years completed and 55 near birthday", "HolederDob"));

            // Mirrors the age-plus-term check in LicPlan843.Ppt, with 70 written as a literal
            // rather than read from MaturityAge.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 70),
                $"Max Maturity Age must be 70 years (near birthday)", "Term"));

            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)),
                $"Term must be between 10 and 20", "Term"));


            // PPT must equal the term, matching LicPlan843.Ppt, which only ever offers the term
            // itself.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == x.Term),
                $"PPT and Term must be same", "Ppt"));

            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                $"Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                "Sum Assured should be between 75000 and 300000", "Sa"));

            // For example, Sa 155000 gets step 10000 and leaves a remainder of 5000, so it fails,
            // while 160000 passes.
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                "Sa must be multiple of 5,000 between 75,000 and 1,50,00 & multiple of 10,000 above 1,50,000", "Sa"));
        }
    }
}
