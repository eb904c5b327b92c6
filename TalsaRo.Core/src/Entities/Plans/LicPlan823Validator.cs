/*
 * Registers the checks a PolicyDetail must pass for plan 823, each as a keyed ValidationRule built
 * from a predicate, a message and a field tag. Entry ages, term range, minimum sum assured,
 * allowed modes and the sum-assured multiple come from the policy's Plan; for LicPlan823 these are
 * 18–60, 5–35, 2500000, yearly or half-yearly, and 100000. The 70-year maturity cap and PPT equal
 * to term are written directly into the predicates.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan823Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan823Validator()
        {
            // A Doc left at DateTime.MinValue, the default, fails here.
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                    "Empty Doc",
                    "Doc"
                    )
                );

            // Measured from FinancialYearStartDate() of the plan's StartDate, so the cut-off is
            // that derived date rather than StartDate itself.
            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()),
                    "Doc must be greater than Plan Applicable Date",
                    "Doc"
                    )
                );

            AddValidation("AgeMoreThan17LB",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18),
                    "Age must be 18 years last birthday",
                    "HolederDob"
                    )
                );

            // Works on Age, while the rule above uses AgeLastBirthday, and both must pass; the
            // message figures are text and are not read from MinEntryAge or MaxEntryAge.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                    "Age must be between 18 last birthday and 60 near birthday",
                    "HolederDob"
                    )
                );

            AddValidation("TermWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)),
                    "Term must be between 5 and 35",
                    "Term"
                    )
                );

            // Age 40 with term 30 gives 70 and passes, while age 41 with the same term gives 71
            // and fails; LicPlan823.MaturityAge holds the same 70 separately.
            AddValidation("MaturityUptoAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Term + x.Age <= 70),
                    "Max Maturity Age must be 70 years (near birthday)",
                    "Term"
                    )
                );

            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Ppt == x.Term),
                    "PPT and Term must be same",
                    "Ppt"
                    )
                );

            // Despite the key, this checks Mode: LicPlan823.Mode returns yearly and half-yearly
            // for any Ppt, so any other mode fails unless it is Mode.All.
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    "Selected Mode not allowed under this plan",
                    "Mode"
                    )
                );

            // Only the lower bound is checked, since MaxSa is int.MaxValue for this plan.
            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x)),
                    String.Format("Sum Assured should be >= {0}", 2500000),
                    "Sa"
                    )
                );

            // 3000000 % 100000 is 0 and passes, while 2550000 leaves 50000 and fails.
            AddValidation("SAMultipleOf",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                    String.Format("Sa must be multiple of {0}", 100000),
                    "Sa"
                    )
                );
        }
    }
}
