/*
 * Validates a PolicyDetail against the entry rules of plan 863. The constructor registers named
 * rules with the EntityValidatorBase. Each rule pairs a Specification predicate with a message and
 * the name of the property it concerns. Simple checks are inline lambdas, while the term-dependent
 * age, premium-term and maturity-installment checks call the private helpers below. These helpers
 * read Term, Ppt, Mode and the holder's ages from the same PolicyDetail, so the rules share no
 * state beyond the object passed in.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    /// <summary>
    /// A rule set for one plan; the single-premium case is recognised everywhere by Ppt == 1.
    /// </summary>
    public class LicPlan863Validator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// Registers every rule under a unique key; the third argument names the field the failure
        /// is reported against.
        /// </summary>
        public LicPlan863Validator()
        {
            AddValidation("DocNullAndEmpty",
              new ValidationRule<PolicyDetail>(
                  new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                  "Empty Doc", "Doc"));

            AddValidation("DocLessThanPlanStartDate",
          new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(x => x.Doc >= x.Plan.StartDate),
              $"Doc must be greater than Plan Introduction Date", "Plan"));

            AddValidation("AgeMoreThan12LB",
               new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Holder.Dob.AddDays(90) <= x.Doc),
                    "Minimum Age must be >= 90 days", "HolederDob"));


            AddValidation("AgeGreaterThanMinAge",
               new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => IsMinAgeValid(x)),
                    $"Maximum Age at entry allowed is 60(Term-20), 50(Term-30), 40(Term-40) For Single Premium & 55(Term-20), 45(Term-30), 35(Term-40) For Regular Premium Mode", "HolederDob"));

            AddValidation("ValidationTerm",
                 new ValidationRule<PolicyDetail>(
                      new Specification<PolicyDetail>(x => x.Term == 20 || x.Term == 30 || x.Term == 40),
                      "Term allowed is 20, 30, 40", "Term"));

            AddValidation("MinMaturityUptoAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => IsMinMaturityAgeValid(x)),
                    $"Min Maturity Age must be 28(completed) For Term 20, 33(completed) For Term 30 & 40(completed) for Term 40", "Term"));


            AddValidation("MaxMaturityUptoAge",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => IsMaxMaturityAgeValid(x)),
                    "Max Maturity Age must be 80(Near Birthday) For Single Premium & 75(Near Birthday) For Limited Premium", "Term"));

            AddValidation("PptWithinValidRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => IsPptValid(x)),
                    "PPT must be half of Term", "Ppt"));

            AddValidation("PptWithinValidModeRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
                    $"Selected Mode not allowed under this plan", "Mode"));



            AddValidation("SAWithinRange",
                new ValidationRule<PolicyDetail>(
                    new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                    $"Sum Assured should be >= {200000}", "Sa"));


            AddValidation("SAMultipleOf",
               new ValidationRule<PolicyDetail>(
                   new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                   $"Sa must be multiple of {25000}", "Sa"));


            AddValidation("MinInstallmentAmount",
              new ValidationRule<PolicyDetail>(
                  new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)),
                  $"Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)", "Sa"));
        }

        /// <summary>
        /// Checks the survival amount of each maturity installment against a floor set by
        /// InstallmentMode. A lump-sum maturity (Installment of 1 or less) always passes. Modes
        /// other than the four listed also pass. Example: yearly installments worth 40,000 fail,
        /// while monthly ones worth 6,000 pass.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            var valid = true;
            if (policyDetail.Installment > 1)
            {
                // The amount is computed by the plan as of MaturityDate, so it depends on Sa, Term
                // and installment settings already on the policy.
                var surAmount = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);

                if (policyDetail.InstallmentMode == Mode.Yly && surAmount < 50000)
                {
                    valid = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Hly && surAmount < 25000)
                {
                    valid = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Qly && surAmount < 15000)
                {
                    valid = false;
                }
                else if (policyDetail.InstallmentMode == Mode.Mly && surAmount < 5000)
                {
                    valid = false;
                }
            }

            return valid;
        }

        private int MaxEntryAge(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 1)
            {
                if (policyDetail.Term == 40)
                {
                    return 40;
                }
                else if (policyDetail.Term == 30)
                {
                    return 50;
                }
                else if (policyDetail.Term == 20)
                {
                    return 60;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                if (policyDetail.Term == 40)
                {
                    return 35;
                }
                else if (policyDetail.Term == 30)
                {
                    return 40;
                }
                else if (policyDetail.Term == 20)
                {
                    return 55;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Adds the term to the age last birthday and compares the sum with a per-term minimum.
        /// Example: age 7 with term 20 gives 27 and fails; age 8 gives 28 and passes. A term
        /// outside 20, 30 and 40 returns false.
        /// </summary>
        private bool IsMinMaturityAgeValid(PolicyDetail policyDetail)
        {
            var age = policyDetail.AgeLastBirthday;
            if (policyDetail.Term == 20)
            {
                if (age + policyDetail.Term < 28)
                {
                    return false;
                }
                return true;
            }
            else if (policyDetail.Term == 30)
            {
                if (age + policyDetail.Term < 33)
                {
                    return false;
                }
                return true;
            }
            else if (policyDetail.Term == 40)
            {
                if (age + policyDetail.Term < 40)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses Age rather than AgeLastBirthday. Single premium (Ppt 1) allows age plus term up to
        /// 80, and any other Ppt allows up to 75. Example: age 50 with term 30 gives 80, which
        /// passes for single premium but fails for Ppt 15.
        /// </summary>
        private bool IsMaxMaturityAgeValid(PolicyDetail policyDetail)
        {
            var age = policyDetail.Age;
            if (policyDetail.Ppt == 1)
            {
                if (age + policyDetail.Term > 80)
                {
                    return false;
                }
                return true;
            }
            else
            {
                if (age + policyDetail.Term > 75)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Ppt is valid only as 1 (single premium) or exactly half the term, e.g. term 30 accepts
        /// Ppt 1 or 15 and nothing else.
        /// </summary>
        private bool IsPptValid(PolicyDetail policyDetail)
        {
            if ((policyDetail.Term == 20 && (policyDetail.Ppt == 10 || policyDetail.Ppt == 1)) ||
                (policyDetail.Term == 30 && (policyDetail.Ppt == 15 || policyDetail.Ppt == 1)) ||
                (policyDetail.Term == 40 && (policyDetail.Ppt == 20 || policyDetail.Ppt == 1)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies a per-term minimum age last birthday: 8 for term 20 and 3 for term 30. Term 40
        /// has no year minimum and repeats the 90-day check on Doc instead. Any other term, or a
        /// term 20 holder aged 5, falls through to false.
        /// </summary>
        private bool IsMinAgeValid(PolicyDetail policyDetail)
        {
            var age = policyDetail.AgeLastBirthday;
            if (policyDetail.Term == 20 && age >= 8)
            {
                return true;
            }
            else if (policyDetail.Term == 30 && age >= 3)
            {
                return true;
            }
            else if (policyDetail.Term == 40)
            {
                if (policyDetail.Holder.Dob.AddDays(90) <= policyDetail.Doc)
                {
                    return true;
                }
            }
            return false;
        }     
    }
}
