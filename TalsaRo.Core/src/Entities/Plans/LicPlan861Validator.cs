/*
 * Builds a set of named validation rules for a PolicyDetail, each pairing a predicate with a
 * failure message and the field name it is reported against. The constructor registers every rule
 * through AddValidation. The private helpers below supply the per-option limits those predicates
 * compare against: entry age bounds, maximum maturity age, allowed premium paying term and a
 * minimum maturity installment per mode. Most helpers branch on SurvivalBenefitOption, and for any
 * option outside Option1 to Option4 IsAgeValid and IsPptValid return false. Term range, sum
 * assured range and multiple, and allowed modes come from the policy's own Plan.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;
using System;
using System.Linq;

namespace TalsaRo.Core.Entities.Plans
{
    public class LicPlan861Validator : EntityValidatorBase<PolicyDetail>
    {
        /// <summary>
        /// The last argument of each rule names the property its message refers to, while the first
        /// is the key the rule is registered under.
        /// </summary>
        public LicPlan861Validator()
        {
            // Both a null Doc and the default DateTime.MinValue count as empty.
            AddValidation("DocNullAndEmpty", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => x.Doc != null && x.Doc > DateTime.MinValue),
                "Empty Doc", "Doc"));


            // The bound is Helper.FinancialYearStartDate applied to Plan.StartDate, not StartDate
            // itself.
            AddValidation("DocLessThanPlanStartDate", new ValidationRule<PolicyDetail>(
           new Specification<PolicyDetail>(x => x.Doc >= Helper.FinancialYearStartDate(x.Plan.StartDate)),
           "Doc must be greater than Plan Applicable Date", "Plan"));

            // Option1 to Option3 count whole days from Holder.Dob to Doc and need at least 90.
            // Option4 uses Holder.Age at Doc in years and needs at least 40.
            AddValidation("AgeMoreThan90Days", new ValidationRule<PolicyDetail>(
                new Specification<PolicyDetail>(x => IsAgeValid(x)),
                "Minimum Age must be >= 90 days (Option A,B,1), 40 Yrs(Option 2)",
                "HolederDob"));

            // Both bounds are inclusive; for example, Option4 accepts Age 40 through 65, and
            // Option1 accepts 0 through 44.
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<PolicyDetail>(
               new Specification<PolicyDetail>(x => x.Age >= MinEntryAge(x)
               && x.Age <= MaxEntryAge(x)),
               "Max Age At Entry should be Option A(44 Yrs), Option B(70 Yrs), Option I(60 Yrs), Option II(65 Yrs) N.B.D",
               "HolederDob"));

            // Maturity age is taken as entry Age plus Term; for example, Option1 at Age 40 allows
            // Term up to 25, because 40 + 25 = 65.
            AddValidation("MaturityUptoAge", new ValidationRule<PolicyDetail>(
               new Specification<PolicyDetail>(x => x.Term + x.Age <= MaxMaturityAge(x)),
               "Max Maturity Age must be Option A(65 Yrs), Option B(80 Yrs), Option I(75 Yrs), Option 2(80 Yrs) N.B.D.",
              "Term"));

            // Both term limits come from the plan, and MaxTerm receives the policy so it can vary
            // by age or option.
            AddValidation("TermWithinValidRange", new ValidationRule<PolicyDetail>(
               new Specification<PolicyDetail>(x => x.Term >= x.Plan.MinTerm() && x.Term <= x.Plan.MaxTerm(x)),
                "Term Must be between 10..16(From Age 41 to Age 44 Option A), 10..25(All Other Cases)",
              "Term"));

            // This rule applies to every option; for example, an entry Age of 0 needs a Term of at
            // least 18.
            AddValidation("MinMaturityAge", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(x => x.Term + x.Age >= 18),
               "Min Maturity Age must be 18 Yrs Completed",
             "Term"));

            // The allowed Ppt depends on SurvivalBenefitOption; see IsPptValid.
            AddValidation("PptWithinValidRange", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(x => IsPptValid(x)),
               "PPT must be 1 for Option A,B & 5 for Option I,II",
             "Ppt"));

            // Passes when the plan's mode list for this Ppt contains Mode, or when Mode is
            // Mode.All.
            AddValidation("PptWithinValidModeRange", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(x => x.Plan.Mode(x.Ppt).IndexOf(x.Mode) >= 0 || x.Mode == Mode.All),
               "Selected Mode not allowed under this plan",
             "Mode"));

            // Both ends of the range are inclusive and come from the plan for this policy.
            AddValidation("SAWithinRange", new ValidationRule<PolicyDetail>(
               new Specification<PolicyDetail>(x => x.Sa >= x.Plan.MinSa(x) && x.Sa <= x.Plan.MaxSa(x)),
                "Sum Assured should be >= 100000",
               "Sa"));

            // Divisibility is checked against the plan's SaMultipleOf for this policy; for
            // example, 275000 passes with a multiple of 25000 (11 × 25000).
            AddValidation("SAMultipleOf", new ValidationRule<PolicyDetail>(
               new Specification<PolicyDetail>(x => x.Sa % x.Plan.SaMultipleOf(x) == 0),
                "Sa must be multiple of Upto 9 Lakhs 25,000 / Above 9 lakhs 50,000",
               "Sa"));

            // Only policies with more than one installment are checked; see
            // MaturityInstallmentValid.
            AddValidation("MinInstallmentAmount", new ValidationRule<PolicyDetail>(
                                          new Specification<PolicyDetail>(x => MaturityInstallmentValid(x)),
                                           "Maturity Installment must be greater than 50,000(Yly), 25,000(Hly), 15,000(Qly), 5,000(Mly)",
                                         "Sa"));

            // Keyed on Ppt == 1, which IsPptValid pairs with Option1 and Option2, and rejects
            // exactly one amount.
            AddValidation("SANotAllowed", new ValidationRule<PolicyDetail>(
              new Specification<PolicyDetail>(x => IsSaValid(x)),
              $"475000 Under Option A,B not allowed",
              "Sa"));




        }

        /// <summary>
        /// Returns true only when the option's own minimum is met. TimeSpan.Days counts whole days,
        /// so a holder born 89 days and 23 hours before Doc fails.
        /// </summary>
        private bool IsAgeValid(PolicyDetail policyDetail)
        {
            var isAgeValid = false;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                if ((policyDetail.Doc - policyDetail.Holder.Dob).Days >= 90)
                {
                    isAgeValid = true;
                }
            }

            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if ((policyDetail.Doc - policyDetail.Holder.Dob).Days >= 90)
                {
                    isAgeValid = true;
                }
            }

            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                if ((policyDetail.Doc - policyDetail.Holder.Dob).Days >= 90)
                {
                    isAgeValid = true;
                }
            }

            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                if (policyDetail.Holder.Age(policyDetail.Doc) >= 40)
                {
                    isAgeValid = true;
                }
            }

            return isAgeValid;
        }

        /// <summary>
        /// An option outside the four leaves 0, so only Age 0 can pass the upper bound.
        /// </summary>
        private int MaxEntryAge(PolicyDetail policyDetail)
        {
            var maxEntryAge = 0;

            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                maxEntryAge = 44;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                maxEntryAge = 70;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                maxEntryAge = 60;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                maxEntryAge = 65;
            }

            return maxEntryAge;
        }

        /// <summary>
        /// Option1 to Option3 have a floor of 0 here, leaving their minimum age to the 90-day check
        /// in IsAgeValid.
        /// </summary>
        private int MinEntryAge(PolicyDetail policyDetail)
        {
            var minEntryAge = 0;

            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                minEntryAge = 0;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                minEntryAge = 0;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                minEntryAge = 0;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                minEntryAge = 40;
            }
            return minEntryAge;
        }

        /// <summary>
        /// An unmatched option returns 0, which fails MaturityUptoAge unless Term and Age are both
        /// 0.
        /// </summary>
        private int MaxMaturityAge(PolicyDetail policyDetail)
        {
            var maxMaturityAge = 0;

            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                maxMaturityAge = 65;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                maxMaturityAge = 80;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                maxMaturityAge = 75;
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                maxMaturityAge = 80;
            }

            return maxMaturityAge;
        }

        /// <summary>
        /// Single pay (1) for Option1 and Option2, five years for Option3 and Option4; any other
        /// option is invalid.
        /// </summary>
        private bool IsPptValid(PolicyDetail policyDetail)
        {
            var isPptValid = false;
            if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option1)
            {
                if (policyDetail.Ppt == 1)
                {
                    isPptValid = true;
                }
            }

            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option2)
            {
                if (policyDetail.Ppt == 1)
                {
                    isPptValid = true;
                }
            }

            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option3)
            {
                if (policyDetail.Ppt == 5)
                {
                    isPptValid = true;
                }
            }
            else if (policyDetail.SurvivalBenefitOption == SurvivalBenefitOption.Option4)
            {
                if (policyDetail.Ppt == 5)
                {
                    isPptValid = true;
                }
            }

            return isPptValid;
        }

        /// <summary>
        /// Starts as valid, so Installment of 0 or 1, or an InstallmentMode other than the four
        /// listed, always passes.
        /// </summary>
        private bool MaturityInstallmentValid(PolicyDetail policyDetail)
        {
            var isMaturityInstallmentValid = true;
            if (policyDetail.Installment > 1)
            {
                // The amount compared is the plan's survival amount per installment at
                // MaturityDate; for example, a Qly installment of 14999 fails and 15000 passes.
                var maturityInstallment = policyDetail.Plan.SurvivalAmountAsPerInstallment(policyDetail, policyDetail.MaturityDate);
                if (policyDetail.InstallmentMode == Mode.Yly)
                {
                    if (maturityInstallment < 50000)
                    {
                        isMaturityInstallmentValid = false;
                    }
                }
                else if (policyDetail.InstallmentMode == Mode.Hly)
                {
                    if (maturityInstallment < 25000)
                    {
                        isMaturityInstallmentValid = false;
                    }
                }
                else if (policyDetail.InstallmentMode == Mode.Qly)
                {
                    if (maturityInstallment < 15000)
                    {
                        isMaturityInstallmentValid = false;
                    }
                }
                else if (policyDetail.InstallmentMode == Mode.Mly)
                {
                    if (maturityInstallment < 5000)
                    {
                        isMaturityInstallmentValid = false;
                    }
                }
            }

            return isMaturityInstallmentValid;
        }

        /// <summary>
        /// Only the pairing of single pay with this one Sa is rejected; the same Sa with any other
        /// Ppt passes.
        /// </summary>
        private bool IsSaValid(PolicyDetail policyDetail)
        {
            if (policyDetail.Ppt == 1 && policyDetail.Sa == 475000)
            {
                return false;
            }

            return true;
        }
    }
}
