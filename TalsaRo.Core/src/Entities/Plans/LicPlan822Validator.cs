/*
 * Builds the rule set a PolicyDetail is checked against for plan 822. Each AddValidation call
 * registers, under a string key, a ValidationRule made of a predicate, a message and a field tag.
 * Entry ages, term range, sum assured bounds and multiple, and allowed modes are read from the
 * policy's Plan, so those rules dereference x.Plan. The 65-year maturity cap and the
 * PPT-equals-term rule are fixed in the predicates.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan822Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan822Validator()
        {
            // Passes only when Doc is later than DateTime.MinValue, so a default, never-set date
            // fails with "Empty Doc".
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                    "Empty Doc",
                    "Doc"
                    )
                );

            // Compares Doc with FinancialYearStartDate() of the plan's StartDate, not with
            // StartDate itself; a failure here is tagged "Plan" rather than "Doc".
            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()),
                    "Doc must be greater than Plan Applicable Date",
                    "Plan"
                    )
                );

            AddValidation("AgeMoreThan17LB",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18),
                    "Age must be 18 years last birthday",
                    "HolederDob"
                    )
                );

            // AgeLastBirthday and Age are separate properties, so a policy must pass both the
            // fixed 18 check above and this range taken from the plan; the numbers in the message
            // are fixed text and don't follow MinEntryAge or MaxEntryAge.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                    "Age must be between 18 last birthday and 55 near birthday",
                    "HolederDob"
                    )
                );

            AddValidation("TermWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)),
                    "Term must be between 5 and 25",
                    "Term"
                    )
                );

            // Caps Age plus Term at 65: age 40 with term 25 gives 65 and passes, while term 26
            // gives 66 and fails.
            AddValidation("MaturityUptoAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Term + x.Age <= 65),
                    "Max Maturity Age must be 65 years (near birthday)",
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

            // The key mentions Ppt but the check is on Mode: it passes when the plan's mode list
            // for this Ppt contains the chosen mode, or when the mode is Mode.All.
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    "Selected Mode not allowed under this plan",
                    "Mode"
                    )
                );

            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                    String.Format("Sum Assured should be >= {0} and <= {1}", 600000, 2400000),
                    "Sa"
                    )
                );

            // With a multiple of 100000, 700000 % 100000 is 0 and passes, while 750000 leaves
            // 50000 and fails; the figure in the message is a literal and is not read from the
            // plan.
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
