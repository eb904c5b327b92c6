/*
 * Registers named validation rules for a policy detail. Each rule pairs a predicate with a message
 * and the field it reports against, and is handed to AddValidation under a key in the constructor.
 * Limits for term, premium-paying term, mode and sum assured come from the plan attached to the
 * policy. The upper entry age comes from the private MaxEntryAge lookup, which is keyed by term.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan948Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan948Validator()
        {
            // A default DateTime equals DateTime.MinValue, so an unset Doc fails this rule.
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc",
                    "Doc"));

            // Doc is compared with the date Helper.FinancialYearStartDate returns for the plan
            // start date, not with the plan start date itself.
            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                    "Doc must be greater than Plan Applicable Date", "Plan"));

            // This rule checks AgeLastBirthday, while the next rule checks Age; both report
            // against the HolederDob field.
            AddValidation("AgeMoreThan18LB",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 8),
                    "Minimum Age must be >= 8 years last birthday", "HolederDob"));

            // The upper bound comes from MaxEntryAge below, so it falls as the term grows. A term
            // outside the four listed gives 0, and then any positive age fails.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Age >= x.Plan.MinEntryAge && x.Age <= MaxEntryAge(x)),
                    $"Maximum Age at entry allowed is 55(Term-14), 51(Term-16), 48(Term-18) & 45(Term-20) years near birthday",
                    "HolederDob"));

            // The term must appear in the list the plan's Term(x) returns; IndexOf gives -1 when
            // the term is absent.
            AddValidation("TermWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Term(x).IndexOf(x.Term) >= 0),
                    "Term must be 14, 16, 18 or 20", "Term"));

            // The premium-paying term is looked up the same way, in the list the plan's Ppt(x)
            // returns.
            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
                    "PPT must be Term less 4 years", "Ppt"));

            // Mode.All passes whatever the plan's mode list for this Ppt holds.
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x =>
                        x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    "Selected Mode not allowed under this plan", "Mode"));

            // Both sum assured bounds come from the plan and are inclusive.
            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                    $"Sum Assured should be >= {1000000}", "Sa"));

            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                $"Sa must be multiple of {100000}", "Sa"));
        }

        /// <summary>
        /// Maps the policy term to the maximum entry age. For example, Term 18 gives 48, so an Age
        /// of 50 fails the age rule.
        /// </summary>
        private int MaxEntryAge(PolicyDetail policyDetail)
        {
            if (policyDetail.Term == 14) return 55;
            if (policyDetail.Term == 16) return 51;
            if (policyDetail.Term == 18) return 48;
            if (policyDetail.Term == 20) return 45;

            return 0;
        }
    }
}
