/*
 * Keeps every rule LicPlan5Validator registers but replaces the one keyed PptWithinValidRange, so
 * that only Ppt 1 is accepted.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan8Validator : LicPlan5Validator
    {
        public LicPlan8Validator()
        {
            RemoveValidation("PptWithinValidRange");
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == 1), "PPT must be 1", "Ppt"));
        }
    }
}
