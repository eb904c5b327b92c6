/*
 * Registers named rules for a Combination in the constructor, pairing each predicate with a
 * message and the property it reports against. The plan-dependent rules pass when CombinationPlan
 * is null and leave that case to the CombinationPlanNullAndEmpty rule. The start-age bounds come
 * from TermWithoutInstallment, while the end-age cap comes from Term. As a result, extra
 * installment years under ProposeMinPolicy widen only the allowed end age. The private helpers
 * read the first CombinationDetails entry and give 0 when the combination, its details or its plan
 * is missing.
 */
using System;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities
{
    public class Retirement815Validator : EntityValidatorBase<Combination>
    {
        public Retirement815Validator()
        {
            AddValidation("DocNullAndEmpty", 
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.Doc != null && x.Doc >= DateTime.MinValue), 
				              "Empty Doc",
				              nameof(Combination.CalculationDate)));
			// With no plan the date comparison is skipped, so only a Doc earlier than the plan's
			// ApplicableFrom fails.
			AddValidation("DocMoreThanApplicableDate", 
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.Doc != null && (x.CombinationPlan == null || x.Doc >= x.CombinationPlan.ApplicableFrom)),
				              "Doc less than applicable Date", nameof(Combination.CalculationDate)));
			AddValidation("HolderNullAndEmpty", 
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.Holder != null),
				              "Holder not entered", nameof(Combination.HolderName)));
			AddValidation("CombinationPlanNullAndEmpty", 
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.CombinationPlan != null),
				              "Combination not entered", nameof(Combination.CombinationPlan)));
			
			// Checks AgeLastBirthday, whereas the next rule checks Age against the plan's entry
			// bounds, both inclusive.
			AddValidation("InvalidAgeAtEntry",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.AgeLastBirthday >= 18),
				              "Minimum Age must be >= 18 years last birthday",
				              nameof(Combination.HolderName)));

			AddValidation("AgeBetweenMinAgeAndMaxAge",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.CombinationPlan == null || (x.Age >= x.CombinationPlan.MinEntryAge && x.Age <= x.CombinationPlan.MaxEntryAge)),
				              "Age must be between 18 years completed and 50 near birthday",
				              nameof(Combination.HolederDob)));


			// These bounds use TermWithoutInstallment, so they give 15..35 years after entry
			// whatever the value of ProposeMinPolicy. With no terms, the rule fails.
			AddValidation("PensionStartAgeLessThanAgeAtEntryPlusMinTerm",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.CombinationPlan == null || x.CombinationPlan.TermWithoutInstallment(x).Any() && PensionStartAge(x) >=
				                                                  x.Age + x.CombinationPlan.TermWithoutInstallment(x).Min()),
				              "Pension Start Age must be more than Age At Entry + 15",
				              nameof(Combination.StartAge)));

			// Because && binds tighter than ||, a null plan passes, and with a plan an empty term
			// list fails. Example: Age 30 with base terms 15 to 35 allows a start age from 45 up
			// to 65.
			AddValidation("PensionStartAgeMoreThanAgeAtEntryPlusMaxTerm",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(
					              x => x.CombinationPlan == null || x.CombinationPlan.TermWithoutInstallment(x).Any() && PensionStartAge(x) <= x.Age + x.CombinationPlan.TermWithoutInstallment(x).Max()),
				              "Pension Start Age must be less than Age At Entry + 35",
				              nameof(Combination.StartAge)));

			// With no CombinationDetails both helpers give 0, so this rule then passes.
			AddValidation("PensionUptoAgeLessThanPensionStartAge",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => PensionEndAge(x) >= PensionStartAge(x)),
				              "Pension Upto must be more than or equal to Pension Start Age",
				              nameof(Combination.EndAge)));

			// Example: for Retirement815 and Age 30, base terms 15 to 35 cap the end age at 65,
			// and under ProposeMinPolicy Term adds up to MAX_MATURITY_INSTALLMENT - 1 more years.
			AddValidation("PensionUptoAgeMoreThanPensionStartAgeAndMaxTerm",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(
					              x => PensionEndAge(x) <= MaxPensionAgeAllowed(x)),
				              "Invalid Pension Upto Age",
				              nameof(Combination.EndAge)));
        }
        /// <summary>
        /// Only the first CombinationDetails entry is read, so later entries do not affect any rule
        /// here.
        /// </summary>
        private int PensionStartAge(Combination combination)
        {
            var startAge = 0;
            if (combination != null && combination.CombinationDetails != null && combination.CombinationDetails.Count > 0)
            {
                startAge = combination.CombinationDetails[0].StartAge;
            }

            return startAge;
        }
        private int PensionEndAge(Combination combination)
        {
            var endAge = 0;
            if (combination != null && combination.CombinationDetails != null && combination.CombinationDetails.Count > 0)
            {
                endAge = combination.CombinationDetails[0].EndAge;
            }

            return endAge;
        }
        /// <summary>
        /// Term must not be empty here, since Min on an empty list throws. Example: Age 30 with a
        /// shortest term of 15 gives 45.
        /// </summary>
        private int MinPensionAgeAllowed(Combination combination)
        {
            var age = 0;
            if (combination != null && combination.CombinationPlan != null)
            {
                int minTerm = combination.CombinationPlan.Term(combination).Min();
                age = combination.Age + minTerm;
            }

            return age;
        }

        /// <summary>
        /// Returns 0 when CombinationPlan is null or has no terms, so any positive end age fails the cap.
        /// </summary>
        private int MaxPensionAgeAllowed(Combination combination)
        {
            var age = 0;
            if (combination != null && combination.CombinationPlan != null && combination.CombinationPlan.Term(combination).Any())
            {
                // Example: Age 45 for Retirement815 has base terms 15 to 30, giving a cap of 75
                // before any installment years are added.
                int maxTerm = combination.CombinationPlan.Term(combination).Max();
                age = combination.Age + maxTerm;
            }

            return age;
        }
    }
}
