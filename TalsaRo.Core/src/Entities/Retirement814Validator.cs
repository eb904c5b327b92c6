/*
 * Builds a fixed set of named rules for a Combination in the constructor. Each rule pairs a
 * predicate with a message and the name of the property it reports against. The date, holder, plan
 * and age rules read Combination fields directly. The pension-age rules compare the start and end
 * ages in the first CombinationDetails entry with the entry age plus the shortest or longest term
 * from the plan's Term list. The private helpers return 0 when the combination, its details or its
 * plan is missing, so those cases reach the rules as age 0.
 */
using System;
using System.Linq;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;

namespace TalsaRo.Core.Entities
{
    public class Retirement814Validator : EntityValidatorBase<Combination>
    {
        /// <summary>
        /// Each AddValidation call registers one rule under its key, and the rule holds when its
        /// predicate returns true.
        /// </summary>
        public Retirement814Validator()
        {
            AddValidation("DocNullAndEmpty", 
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.Doc != null && x.Doc >= DateTime.MinValue), 
				              "Empty Doc",
				              nameof(Combination.CalculationDate)));
			// Compares Doc with the ApplicableFrom date of the plan set on this combination, so a
			// Doc earlier than that date fails.
			AddValidation("DocMoreThanApplicableDate", 
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.Doc != null && x.Doc >= x.CombinationPlan.ApplicableFrom),
				              "Doc less than applicable Date", nameof(Combination.CalculationDate)));
			AddValidation("HolderNullAndEmpty", 
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.Holder != null),
				              "Holder not entered", nameof(Combination.HolderName)));
			AddValidation("CombinationPlanNullAndEmpty", 
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.CombinationPlan != null),
				              "Combination not entered", nameof(Combination.CombinationPlan)));
			
			// Checks AgeLastBirthday against a fixed minimum, whereas the next rule checks Age
			// against the plan's own entry bounds.
			AddValidation("InvalidAgeAtEntry",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.AgeLastBirthday >= 8),
				              "Minimum Age must be >= 8 years last birthday",
				              nameof(Combination.HolderName)));

			// Both bounds are inclusive: with bounds 18 and 50, an Age of 18 or 50 passes and 51
			// fails.
			AddValidation("AgeBetweenMinAgeAndMaxAge",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.Age >= x.CombinationPlan.MinEntryAge && x.Age <= x.CombinationPlan.MaxEntryAge),
				              "Age must be between 8 years completed and 55 near birthday",
				              nameof(Combination.HolederDob)));


			// Term(x) can include the extra installment years when ProposeMinPolicy is set. With
			// no terms, the rule fails.
			AddValidation("PensionStartAgeLessThanAgeAtEntryPlusMinTerm",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => x.CombinationPlan.Term(x).Any() && PensionStartAge(x) >=
				                                                  x.Age + x.CombinationPlan.Term(x).Min()),
				              "Pension Start Age must be more than Age At Entry + 12",
				              nameof(Combination.StartAge)));

			// This is the upper bound on the start age: for Age 30 and a longest term of 35, a
			// start age up to 65 passes.
			AddValidation("PensionStartAgeMoreThanAgeAtEntryPlusMaxTerm",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(
					              x => x.CombinationPlan.Term(x).Any() && PensionStartAge(x) <= x.Age + x.CombinationPlan.Term(x).Max()),
				              "Pension Start Age must be less than Age At Entry + 35",
				              nameof(Combination.StartAge)));

			// With no CombinationDetails both helpers give 0, so this rule then passes.
			AddValidation("PensionUptoAgeLessThanPensionStartAge",
			              new ValidationRule<Combination>(
				              new Specification<Combination>(x => PensionEndAge(x) >= PensionStartAge(x)),
				              "Pension Upto must be more than or equal to Pension Start Age",
				              nameof(Combination.EndAge)));

			// The cap comes from Term rather than the entry bounds, so any installment years the
			// plan appends to Term raise the allowed end age.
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
        /// Returns 0 when CombinationPlan is null or has no terms, so any positive end age then fails the cap.
        /// </summary>
        private int MaxPensionAgeAllowed(Combination combination)
        {
            var age = 0;
            if (combination != null && combination.CombinationPlan != null && combination.CombinationPlan.Term(combination).Any())
            {
                // Example: Age 30 with Term giving 15 to 35 yields a cap of 65.
                int maxTerm = combination.CombinationPlan.Term(combination).Max();
                age = combination.Age + maxTerm;
            }

            return age;
        }
    }
}
