/*
 * Registers the rules for plan 920 policies in the constructor. Each rule is a predicate on
 * PolicyDetail with a message and the field it reports against. Term 20, PPT 15, maturity age 70
 * and the minimum age last birthday of 13 are written here as constants. Entry age limits, allowed
 * modes, the Sa range and the Sa multiple are read from the plan.
 */
using System;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan920Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan920Validator()
        {
            AddValidation("DocNullAndEmpty",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue)
                         , "Empty Doc"
                         , "Doc"));
            AddValidation("DocLessThanPlanStartDate",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate())
                         , "Doc must be greater than Plan Applicable Date"
                         , nameof(PolicyDetail.Plan)));
            // Checks the minimum on AgeLastBirthday, separately from the range check on Age that
            // follows.
            AddValidation("AgeMoreThan13LB",
                    new ValidationRule<PolicyDetail>(
                        new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 13)
                        , "Minimum Age must be >= 13 years last birthday"
                        , nameof(PolicyDetail.HolederDob)));
            // Plan.MaxEntryAge is 50 for plan 920; Plan.MinEntryAge is inherited from LicPlan921.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                        new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge)
                            , $"Age must be between 13 years completed and 50 near birthday"
                            , nameof(PolicyDetail.HolederDob)));
            // Uses Age and a fixed limit of 70, not the plan's MaturityAge().
            AddValidation("MaturityUptoAge",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Term + x.Age <= 70)
                         , $"Max Maturity Age must be 70 years (near birthday)"
                         , nameof(PolicyDetail.Term)));

            // Term is tested directly against 20 rather than through Plan.Term.
            AddValidation("TermWithinValidRange",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Term == 20)
                         , $"Term must be 20"
                         , nameof(PolicyDetail.Term)));

            AddValidation("PptWithinValidRange",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Ppt == 15)
                         , "PPT must be 15"
                         , nameof(PolicyDetail.Ppt)));

            // Mode.All passes here even though Plan.Mode does not list it.
            AddValidation("PptWithinValidModeRange",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All)
                         , "Selected Mode not allowed under this plan"
                         , nameof(PolicyDetail.Mode)));

            // Bounds come from the plan's MinSa and MaxSa; the 100000 in the message is written
            // directly into the text.
            AddValidation("SAWithinRange",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x))
                         , $"Sum Assured should be >= {100000}"
                         , nameof(PolicyDetail.Sa)));
            // Sa must divide evenly by Plan.SaMultipleOf; the 5000 in the message is written
            // directly into the text.
            AddValidation("SAMultipleOf",
                        new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0)
                            , $"Sa must be multiple of {5000}"
                            , nameof(PolicyDetail.Sa)));

        }
    }
}
