/*
 * Registers the validation rules for a PolicyDetail under plan 842, each pairing a predicate with
 * an error message and a field name. Term, Ppt and Mode are checked against fixed values here,
 * while the purchase price bounds and the accepted annuity options and modes are read back from
 * the plan.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan842Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan842Validator()
        {
            this.AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => (x.Doc != null) && (x.Doc > DateTime.MinValue)), "Empty Doc", "Doc"));
            // Unlike the plan 841 rules, Doc is compared with the plan start date itself, not the
            // start of its financial year.
            this.AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Plan"));
            this.AddValidation("AgeMoreThan60Years", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.AgeLastBirthday >= 60), "Minimum Age must be 60 years last birthday", "HolederDob"));
            this.AddValidation("TermMustBeTen", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Term == 10), "Term must be 10", "Term"));
            this.AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Ppt == 1), "PPT must be 1", "Ppt"));
            this.AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Mode == Mode.Single), "Selected Mode not allowed under this plan", "Mode"));
            // The premium limits test Sa because LicPlan842.Premium2Sa sets Sa to the premium.
            // Both bounds depend on AnnuityMode, so an unmatched mode gives a minimum of 0 and a
            // maximum of 0.
            this.AddValidation("PremiumWithinRange", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x)), "Minimum Premium / NCO without S.Tax should be 144578 (Yly), 147601(Hly), 149068(Qly), 150000(Mly)", "Premium"));
            // MaxSa switches tables on Doc, so the same amount can fail on or before the cutoff
            // and pass after it.
            this.AddValidation("MaxPremiumAllowedOld", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Sa <= x.Plan.MaxSa(x)), "Maximum Premium / NCO without S.Tax when DOC <= 03/05/2018 should be 722892 (Yly), 738007(Hly), 745342(Qly), 750000(Mly) Otherwise it should be 14,45,783 (Yly), 14,76,015 (Hly), 14,90,683 (Qly), 15,00,000 (Mly)", "Premium"));
            // The option and the mode must appear in the plan's lists, so only
            // ReturnOfPurchasePrice and the Yly, Hly, Qly or Mly modes pass.
            this.AddValidation("AnnuityOptionMustBeEntered", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.AnnuityOptions.IndexOf(x.AnnuityOption) >= 0), "AnnuityOption must be enetered", "AnnuityOption"));
            this.AddValidation("AnnuityModeMustBeEntered", new ValidationRule<PolicyDetail>(new Specification<PolicyDetail>(x => x.Plan.AnnuityModes.IndexOf(x.AnnuityMode) >= 0), "AnnuityMode must be enetered", "AnnuityMode"));
        }
    }
}
