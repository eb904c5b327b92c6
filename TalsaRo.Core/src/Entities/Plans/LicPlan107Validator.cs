/*
 * Collects the plan's entry rules as named validation rules, each pairing a PolicyDetail predicate
 * with a message and the field it refers to. The checks cover Doc being set and not before the
 * financial year start for the plan's start date, entry age, a maturity age of 70, a term of 20,
 * PPT and mode taken from the plan's own lists, and the Sa range and multiple.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// Validation Rules for Jeevan Surabhi (107) 
    /// </summary>
    public class LicPlan107Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan107Validator()
        {
            AddValidation("DocNullAndEmpty",
                      new ValidationRule<PolicyDetail>(
                          new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                          "Empty Doc", "Doc"));

            AddValidation("DocLessThanPlanStartDate",
                          new ValidationRule<PolicyDetail>(
                              new Specification<PolicyDetail>(
                                  x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
                              "Doc must be greater than Plan Applicable Date", "Plan"));

            AddValidation("AgeMoreThan17LB",
                          new ValidationRule<PolicyDetail>(
                              new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 14),
                              "Age must be 14 years last birthday", "HolederDob"));

            // The minimum is checked on age last birthday and the maximum on Age, and the numbers
            // in the message are literals, so changing the plan's entry ages also needs this text
            // updated.
            AddValidation("AgeBetweenMinAgeAndMaxAge",
                          new ValidationRule<PolicyDetail>(
                              new Specification<PolicyDetail>(
                                  x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.Age <= x.Plan.MaxEntryAge),
                              String.Format("Age must be between {0} last birthday and {1} near birthday", 14, 50),
                              "HolederDob"));
            // Uses Age, not AgeLastBirthday; for example Age 50 with term 20 passes at exactly 70,
            // while Age 51 fails.
            AddValidation("MaturityUptoAge",
                          new ValidationRule<PolicyDetail>(
                              new Specification<PolicyDetail>(x => x.Term + x.Age <= 70),
                              "Max Maturity Age must be 70 years (near birthday)", "HolderDob"));

            AddValidation("TermWithinValidRange",
                          new ValidationRule<PolicyDetail>(
                              new Specification<PolicyDetail>(x => x.Term == 20),
                              "Term must be 20", "Term"));

            AddValidation("PptWithinValidRange",
                          new ValidationRule<PolicyDetail>(
                              new Specification<PolicyDetail>(x => x.Plan.Ppt(x).IndexOf(x.Ppt) >= 0),
                              "PPT must be 15", "Ppt"));

            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    "Selected Mode not allowed under this plan", "Mode"));

            AddValidation("SAWithinRange",
                          new ValidationRule<PolicyDetail>(
                              new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                              string.Format("Sum Assured should be more than {0}", 50000), "Sa"));

            AddValidation("SAMultipleOf",
               new ValidationRule<PolicyDetail>(
                   new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                   string.Format("Sa must be multiple of {0}", 5000), "Sa"));
        }
    }
}
