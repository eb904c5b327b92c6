/*
 * Registers the acceptance checks for an annuity plan's PolicyDetail under string keys. Each
 * AddValidation call pairs a PolicySpecification predicate with an error message and the field it
 * is reported against. Several predicates read limits from the policy's own Plan, such as start
 * date, entry ages, term list, annuity options and modes, and the annuity amount. Others use fixed
 * values. Four private helpers hold the checks that branch on term, annuity option or annuity
 * mode.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan850Validator : EntityValidatorBase<PolicyDetail>
    {
        public LicPlan850Validator()
            : base()
        {
            // Passes only when Doc is later than DateTime.MinValue, so a default-initialised date
            // is reported as empty.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Doc != null && x.Doc > DateTime.MinValue), "Empty Doc", "Doc"));
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Doc >= x.Plan.StartDate), "Doc must be greater than Plan Applicable Date", "Doc"));
            AddValidation("AgeMoreThan30Years", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.AgeLastBirthday >= 30), "Minimum Age must be 30 years last birthday", "HolederDob"));
            // The upper bound comes from MaxEntryAge, so the allowed range changes with Term and
            // AnnuityOption while the lower bound stays the plan's MinEntryAge.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.AgeLastBirthday >= x.Plan.MinEntryAge && x.AgeLastBirthday <= MaxEntryAge(x)), "Max Entry age must be 100 years under Immediate Annuity Option F & 85 years under Immediate Annuity Other Options. In case of deferred annuity it should be 79 years last birthday", "HolederDob"));
            // Term must be one of the values in the list the plan returns from Term(x); IndexOf
            // returns -1 when the value is absent.
            AddValidation("TermMustBeZero", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Plan.Term(x).IndexOf(x.Term) > -1), "Invalid Term. After 25/08/2020 Immediate annuity is no longer available", "Term"));
            AddValidation("CorrectVestingAge", new ValidationRule<PolicyDetail>(new PolicySpecification(x => IsMaturityAgeValid(x)), "Under Deferred Annuity Vesting Age Must be between 31 & 80 years last birthday", "Term"));
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Ppt == 1), "PPT must be 1", "Ppt"));
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Mode == Mode.Single), "Selected Mode not allowed under this plan", "Mode"));
            // Sa is compared with the fixed floor of 150000, and the failure is reported against
            // the Premium field.
            AddValidation("PremiumWithinRange", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Sa >= 150000), "Premium / NCO without S.Tax should be >= 150000", "Premium"));
            AddValidation("AnnuityOptionMustBeEntered", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Plan.AnnuityOptions.IndexOf(x.AnnuityOption) >= 0), "AnnuityOption must be enetered", "AnnuityOption"));
            AddValidation("JointLifeMustBeEnteredForJointAnnuity", new ValidationRule<PolicyDetail>(new PolicySpecification(x => IsJointLifeEntered(x)), "Joint Holder Details must be entered for the selected annuity option", "JointHolder"));
            AddValidation("AnnuityModeMustBeEntered", new ValidationRule<PolicyDetail>(new PolicySpecification(x => x.Plan.AnnuityModes.IndexOf(x.AnnuityMode) >= 0), "AnnuityMode must be enetered", "AnnuityMode"));
            // The check needs the plan to compute the annuity first, so it depends on the plan's
            // annuity calculation as well as on AnnuityMode.
            AddValidation("MinAnnuityMustBeEntered", new ValidationRule<PolicyDetail>(new PolicySpecification(x => MinimumAnnuity(x)), "Minimum Annuity must be 12,000 (Yly), 6,000(Hly), 3,000(Qly) & 1,000(Yly)", "Annuity"));
        }

        /// <summary>
        /// A Term of 0 takes the immediate branch: 100 for ReturnOfPurchasePrice and 85 for other
        /// options. Any non-zero Term gives 79. For example, Term 0 with ToSpouse50 allows ages up
        /// to 85.
        /// </summary>
        private int MaxEntryAge(PolicyDetail p)
        {
            int maxAge = 100;
            if(p.Term == 0)
            {
                if(p.AnnuityOption == AnnuityOption.ReturnOfPurchasePrice)
                {
                    maxAge = 100;
                }
                else
                {
                    maxAge = 85;
                }
            }
            else
            {
                maxAge = 79;
            }
            return maxAge;
        }

        /// <summary>
        /// With a positive Term, Age plus Term must fall within 31 to 80 inclusive. Age 40 with
        /// Term 10 gives 50 and passes, while Age 75 with Term 10 gives 85 and fails. A Term of 0
        /// or below always passes.
        /// </summary>
        private bool IsMaturityAgeValid(PolicyDetail p)
        {
            bool isValid = false;
            if(p.Term > 0)
            {
                if(p.Term + p.Age >= 31 && p.Term + p.Age <= 80)
                {
                    isValid = true;
                }
            }
            else
            {
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Only the three spouse options need a joint holder, and a JointHolderAge above zero
        /// counts as entered. Every other option passes.
        /// </summary>
        private bool IsJointLifeEntered(PolicyDetail p)
        {
            if (p.AnnuityOption == AnnuityOption.ToSpouse50 || p.AnnuityOption == AnnuityOption.ToSpouse100 || p.AnnuityOption == AnnuityOption.ToSpouseRPP)
            {
                if (p.JointHolderAge > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Computes the annuity from the plan using the start date the plan derives for this
        /// policy, then applies a floor for each annuity mode. A half-yearly annuity of 5,500 is
        /// below 6,000 and fails. Modes other than the four listed pass with any amount.
        /// </summary>
        private bool MinimumAnnuity(PolicyDetail p)
        {
            decimal annuty = p.Plan.Annuity(p, p.Plan.AnnuityStartDate(p), false);
            if(p.AnnuityMode == Mode.Yly)
            {
                if(annuty < 12000M)
                {
                    return false;
                }
            }
            else if(p.AnnuityMode == Mode.Hly)
            {
                if (annuty < 6000M)
                {
                    return false;
                }
            }
            else if (p.AnnuityMode == Mode.Qly)
            {
                if (annuty < 3000M)
                {
                    return false;
                }
            }
            else if (p.AnnuityMode == Mode.Mly)
            {
                if (annuty < 1000M)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
