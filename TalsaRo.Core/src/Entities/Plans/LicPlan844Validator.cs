/*
 * Defines the validation rules for plan 844. The constructor registers each rule under a RuleNames
 * key through AddValidation; a rule pairs a predicate over a PolicyDetail with a message and the
 * property that the message is reported against. Most bounds are read from the policy's own Plan
 * (entry ages, term range, sum assured range and step, allowed modes). Every rule that reads
 * p.Plan or p.Holder throws if that member is null.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan844Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan844Validator()
        {
            // A Doc left at DateTime.MinValue, the default value, counts as empty.
            AddValidation(RuleNames.DocNullAndEmpty, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Doc != null && p.Doc > DateTime.MinValue), "Empty Doc", PropertyNames.Doc));
            // The lower bound is the result of Helper.FinancialYearStartDate on the plan's
            // StartDate, not StartDate itself.
            AddValidation(RuleNames.DocLessThanPlanStartDate, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Doc >= Helper.FinancialYearStartDate(p.Plan.StartDate)), "Doc must be greater than Plan Applicable Date", PropertyNames.Plan));

            // This predicate passes only when the holder's gender is Female.
            AddValidation(RuleNames.GemderMustBeMale, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Holder.Gender == Gender.Female), "Plan Allowed to Female Only", PropertyNames.HolederDob));
            // This rule uses AgeLastBirthday, while the next two rules use Age.
            AddValidation(RuleNames.AgeMoreThan12LB, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => (p.AgeLastBirthday >= 8)), "Minimum Age must be >= 8 years last birthday", PropertyNames.HolederDob));
            AddValidation(RuleNames.AgeBetweenMinAgeAndMaxAge, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => (p.Age >= p.Plan.MinEntryAge && p.Age <= p.Plan.MaxEntryAge)), "Age must be between 8 years completed and 55 near birthday", PropertyNames.HolederDob));
            // Entry age plus term may not exceed 70. For example, age 50 with term 20 passes and
            // term 21 fails.
            AddValidation(RuleNames.MaturityUptoAge, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => (p.Term + p.Age) <= 70), "Max Maturity Age must be 70 years (near birthday)", PropertyNames.Term));
            AddValidation(RuleNames.TermWithinValidRange, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Term >= p.Plan.MinTerm() && p.Term <= p.Plan.MaxTerm(p)), "Term must be between 10 and 20", PropertyNames.Term));
            // Premiums must be paid for the whole term.
            AddValidation(RuleNames.PptWithinValidRange, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Ppt == p.Term), "PPT and Term must be same", PropertyNames.Ppt));
            // Mode.All passes without a lookup. Any other mode must appear in the list that the
            // plan returns for this Ppt.
            AddValidation(RuleNames.PptWithinValidModeRange, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Plan.Mode(p.Ppt).IndexOf(p.Mode) >= 0 || p.Mode == TalsaRo.Core.Mode.All), "Selected Mode not allowed under this plan", PropertyNames.Mode));
            AddValidation(RuleNames.SAWithinRange, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Sa >= p.Plan.MinSa(p) && p.Sa <= p.Plan.MaxSa(p)), String.Format("Sum Assured should be between {0} and {1}", 75000, 300000), PropertyNames.Sa));
            // The remainder is taken against the step that the plan returns for this policy.
            AddValidation(RuleNames.SAMultipleOf, new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(p => p.Sa % p.Plan.SaMultipleOf(p) == 0), "Sa must be multiple of 5,000 between 75,000 and 1,50,00 & multiple of 10,000 above 1,50,000", PropertyNames.Sa));
            
        }
    }
}
