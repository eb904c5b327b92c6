/*
 * Builds a named set of validation rules for a PolicyDetail, each pairing a predicate with a
 * failure message and the field the failure is reported against. Most limits are read back from
 * the policy's Plan: entry ages, term range, modes, and sum assured bounds and multiple. The
 * maturity-age window of 50 to 75 and the requirement that the paying term equal the policy term
 * are fixed here instead.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan905Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan905Validator()
        {
            // Each rule is registered under a key with a Specification predicate, a message and a
            // field name.
            AddValidation("DocNullAndEmpty",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            // Doc is compared with the plan's StartDate itself, not with a financial-year start.
            AddValidation("DocLessThanPlanStartDate",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Doc"));
            AddValidation("HolderAgeBetweenMinAgeAndMaxAge",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.HolderAge >= x.Plan.MinEntryAge && x.HolderAge <= x.Plan.MaxEntryAge), "Holder Age must be between 20 & 65 years last birthday", "HolderDob"));
            // Together with MinMaturityAge below, this keeps age plus term between 50 and 75. For
            // example, age 30 needs a term from 20 to 45.
            AddValidation("MaturityUptoAge",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age <= 75), "Max Maturity Age must be 75 years (last birthday)", "Term"));
            AddValidation("TermWithinValidRange",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)), "Term must be between 10 and 30", "Term"));
            AddValidation("MinMaturityAge",
               new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term + x.Age >= 50), "Min Maturity Age must be 50 years", "Term"));
            // The paying term must equal the policy term exactly.
            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == x.Term), "PPT and Term must be same", "Ppt"));
            // Mode.All passes without consulting the plan's mode list.
            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All), "Selected Mode not allowed under this plan", "Mode"));
            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)), string.Format("Sum Assured should be >= {0}", 1000000), "Sa"));
            // A plan whose SaMultipleOf returns zero would make this modulo throw
            // DivideByZeroException.
            AddValidation("SAMultipleOf",
                new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0), string.Format("Sa must be multiple of {0}", 100000), "Sa"));
        }
    }
}
