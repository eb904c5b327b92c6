/*
 * Builds a set of named rules for a plan's policy details, each pairing a predicate on
 * PolicyDetail with a message and the field name it concerns. The constructor registers every rule
 * through AddValidation, so a new instance holds the full set. The rules cover: the commencement
 * date, entry age limits, maturity age, term and premium paying term, payment mode, and sum
 * assured range and multiple. Some bounds are fixed numbers and others are read from the policy's
 * Plan.
 */
using System;

using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Validator for plan 833; the rules are fixed at construction and hold no other state.
    /// </summary>
    public class LicPlan833Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan833Validator()
        {
            // Rejects both a missing date and the DateTime.MinValue default, so an unset Doc fails
            // here rather than in later date arithmetic.
            AddValidation("DocNullAndEmpty",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                    "Empty Doc", "Doc"));

            // The lower bound is whatever FinancialYearStartDate derives from the plan's
            // StartDate, not StartDate itself.
            AddValidation("DocLessThanPlanStartDate",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(
                        x => x.Doc >= x.Plan.StartDate.FinancialYearStartDate()),
                    "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("AgeMoreThan12LB",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 18),
                    "Minimum Age must be >= 18 years last birthday", "HolederDob"));

            // Both bounds are inclusive and come from the plan's MinEntryAge and MaxEntryAge, so
            // this rule follows any change to those values.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Age >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                    "Age must be between 18 years completed and 50 near birthday", "HolederDob"));

            // Age plus term may not exceed 65; for example, age 40 with term 25 gives 65 and
            // passes, while term 26 fails.
            AddValidation("MaturityUptoAge",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 65),
                    "Max Maturity Age must be 65 years (near birthday)", "Term"));

            // MaxTerm receives the policy itself, so the upper bound can differ from one policy to
            // another.
            AddValidation("TermWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)),
                    "Term must be between 13 and 25", "Term"));

            // Exactly one premium paying term is valid per term; for example, term 20 requires Ppt
            // 17.
            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Ppt == x.Term - 3),
                    "PPT must be 3 years less than Term", "Ppt"));

            // The plan's mode list for the chosen Ppt is checked, and Mode.All passes whatever
            // that list holds.
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                    "Sum Assured should be >= 100000", "Sa"));

            // The required multiple comes from the plan and may depend on the policy, for example
            // on the sum assured itself.
            AddValidation("SAMultipleOf",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(
                        x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                    "Sa must be multiple of 10000", "Sa"));
        }
    }
}
