/*
 * Builds the rule set for plan 917 policies. The constructor registers named rules with
 * AddValidation, and each rule pairs a predicate on PolicyDetail, true when valid, with a message
 * and the field it reports against. Entry ages, the allowed Term list, the Sa range and the Sa
 * multiple are read from the plan. Maturity ages 75 and 18, PPT 1 and Single mode are written here
 * as constants.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan917Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan917Validator()
        {
            AddValidation("DocNullAndEmpty",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue)
                         , "Empty Doc"
                         , "Doc"));
            // Compares Doc with the financial year start of the plan's StartDate, not with
            // StartDate itself.
            AddValidation("DocLessThanPlanStartDate",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate())
                         , "Doc must be greater than Plan Applicable Date"
                         , nameof(PolicyDetail.Plan)));
            // Requires Doc to be at least 90 days after the holder's Dob.
            AddValidation("AgeMoreThan90Days",
                        new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Holder.Dob.AddDays(90)<= x.Doc)
                            , "Minimum Age must be 90 days last birthday"
                            , nameof(PolicyDetail.HolederDob)));
            // The range comes from Plan.MinEntryAge and Plan.MaxEntryAge, which are 0 and 65 for
            // plan 917.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                        new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge)
                            , $"Age must be between 90 days completed and 65 near birthday"
                            , nameof(PolicyDetail.HolederDob)));
            // Uses Age rather than AgeLastBirthday, and fixes the limit at 75, the same value
            // LicPlan917.MaturityAge() returns.
            AddValidation("MaturityUptoAge",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Term + x.Age <= 75)
                         , $"Max Maturity Age must be 75 years (near birthday)"
                         , nameof(PolicyDetail.Term)));

            // Uses AgeLastBirthday, the same rule that LicPlan917.Term applies when it filters
            // terms.
            AddValidation("MinMaturityAge",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Term + x.AgeLastBirthday >= 18)
                         , $"Min Maturity Age must be 18 years (last birthday)"
                         , nameof(PolicyDetail.Term)));
            // Passes only if Term appears in Plan.Term(x), so the 18-year filter in
            // LicPlan917.Term also shapes this rule.
            AddValidation("TermWithinValidRange",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0)
                         , $"Term must be between 10 and 25"
                         , nameof(PolicyDetail.Term)));

            // Matches the single PPT value that LicPlan917.Ppt offers.
            AddValidation("PptWithinValidRange",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Ppt == 1)
                         , "PPT must be 1"
                         , nameof(PolicyDetail.Ppt)));

            // Any mode other than Single fails here.
            AddValidation("PptWithinValidModeRange",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Mode == Mode.Single)
                         , "Selected Mode not allowed under this plan"
                         , nameof(PolicyDetail.Mode)));

            // Bounds come from Plan.MinSa and Plan.MaxSa; the 50000 in the message is written
            // directly into the text.
            AddValidation("SAWithinRange",
                     new ValidationRule<PolicyDetail>(
                         new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x))
                         , $"Sum Assured should be >= {50000}"
                         , nameof(PolicyDetail.Sa)));
            // Sa must divide evenly by Plan.SaMultipleOf; for example, 55000 passes and 52000
            // fails with 5000.
            AddValidation("SAMultipleOf",
                        new ValidationRule<PolicyDetail>(
                            new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0)
                            , $"Sa must be multiple of {5000}"
                            , nameof(PolicyDetail.Sa)));

        }
    }
}
