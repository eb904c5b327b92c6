/*
 * Registers the checks run against a PolicyDetail under an immediate annuity plan, each under a
 * string key. Every rule pairs a Specification predicate with a failure message and the name of
 * the field the message attaches to. Most rules read limits from the policy's Plan, so Plan must
 * be set before validation runs. The rest are fixed: a zero term, a PPT of 1 and Single mode only.
 */
using System;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan828Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan828Validator()
        {
            // The predicate rejects a Doc that is null or equal to DateTime.MinValue, the value an
            // unset DateTime holds.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                "Empty Doc",
                "Doc"
                ));

            // Compares Doc directly against the plan's StartDate, inclusive, and reports the
            // failure on the "Plan" field.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate),
                "Doc must be greater than Plan Applicable Date",
                "Plan"
                ));

            // A fixed floor of 60 on AgeLastBirthday, applied whatever the plan's own entry ages
            // are.
            AddValidation("AgeMoreThan30Years", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 60),
                "Minimum Age must be 60 years last birthday",
                "HolederDob"
                ));

            // Both bounds are inclusive and come from the plan. An age must pass this rule and the
            // fixed floor above.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.AgeLastBirthday <= x.Plan.MaxEntryAge),
                "Age must be >= 60 years completed",
                "HolederDob"
                ));

            // Term, PPT and Mode are pinned to 0, 1 and Mode.Single, so the policy is treated as a
            // single payment with no deferment period.
            AddValidation("TermMustBeZero", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Term == 0),
                "This is Immediate Annuity Plan where Term must be 0",
                "Term"
            ));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Ppt == 1),
                "PPT must be 1",
                "Ppt"
                ));

            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Mode == Mode.Single),
                "Selected Mode not allowed under this plan",
                "Mode"
                ));

            // The limit comes from Plan.MinSa called with the policy itself, so the plan can vary
            // it per policy. The per-mode figures in the message are fixed text and are not
            // computed.
            AddValidation("MinPremium", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x)),
                string.Format("Premium / NCO without S.Tax should be >= {0}", "Yly-63960, Hly-65430, qly-66170, Mly-66665"),
                "Premium"));
            AddValidation("MaxPremium", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa <= x.Plan.MaxSa(x)),
                string.Format("Premium / NCO without S.Tax should be <= {0}", "Yly-639610, Hly-654275, qly-661690, Mly-666665"),
                "Premium"));

            // IndexOf returns -1 when the value is absent, so any annuity option or mode outside
            // the plan's lists fails.
            AddValidation("AnnuityOptionMustBeEntered", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.AnnuityOptions.IndexOf(x.AnnuityOption) >= 0),
                "AnnuityOption must be enetered",
                "AnnuityOption"));

            AddValidation("AnnuityModeMustBeEntered", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Plan.AnnuityModes.IndexOf(x.AnnuityMode) >= 0),
                "AnnuityMode must be enetered",
                "AnnuityMode"));
        }
    }
}
