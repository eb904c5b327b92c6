/*
 * Registers the checks for a FourTimesReturn817 combination. Doc must be on or after the plan's
 * ApplicableFrom, and both a holder and a plan must be present. The holder must be at least 90
 * days old at Doc and within the plan's entry ages. At least one investment detail must exist, and
 * the entered amount must not be below MinPremium.
 */
using System;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using MvvmCross;

namespace TalsaRo.Core.Entities
{
    public class FourTimesReturn817Validator : EntityValidatorBase<Combination>
    {
        public FourTimesReturn817Validator()
        {
            AddValidation("DocNullAndEmpty", new ValidationRule<Combination>(new Specification<Combination>(x => x.Doc != null && x.Doc >= DateTime.MinValue), "Empty Doc", "CalculationDate"));
            AddValidation("DocMoreThanApplicableDate", new ValidationRule<Combination>(new Specification<Combination>(x => x.Doc != null && x.Doc >= x.CombinationPlan.ApplicableFrom), "Doc less than applicable Date", "CalculationDate"));
            AddValidation("HolderNullAndEmpty", new ValidationRule<Combination>(new Specification<Combination>(x => x.Holder != null), "Holder not entered", "HolderName"));
            AddValidation("CombinationPlanNullAndEmpty", new ValidationRule<Combination>(new Specification<Combination>(x => x.CombinationPlan != null), "Combination not entered", "CombinationPlan"));
            // Adds 90 days to Dob and compares with Doc, so a holder born 89 days before Doc fails
            // and one born 90 days before passes.
            AddValidation("AgeMoreThan90Days", new ValidationRule<Combination>(new Specification<Combination>(x => x.Holder.Member.Dob.AddDays(90) <= x.Doc), "Minimum Age must be 90 days last birthday", "HolederDob"));
            AddValidation("AgeBetweenMinAgeAndMaxAge", new ValidationRule<Combination>(new Specification<Combination>(x => x.Age >= x.CombinationPlan.MinEntryAge && x.Age <= x.CombinationPlan.MaxEntryAge), "Age must be between 90 days completed and 50 near birthday", "HolederDob"));
            AddValidation("InvalidInvestmentAmount", new ValidationRule<Combination>(new Specification<Combination>(x => x.CombinationDetails.Count > 0), "Investment Amount must be entered", "InvestmentAmount"));
            // Calls the plan's MinPremium, which builds and prices a policy from the holder's
            // Member and Doc.
            AddValidation("MinInvestmentAmount", new ValidationRule<Combination>(new Specification<Combination>(x => x.CombinationPlan.MinPremium(x) <= InvestmentAmount(x)), "Investment Amount must be >= Min Investment Amount", "InvestmentAmount"));
        }

        /// <summary>
        /// Returns the first detail's amount, or 0 when the combination or its details list is null
        /// or empty.
        /// </summary>
        private long InvestmentAmount(Combination combination)
        {
            long amount = 0;
            if (combination != null && combination.CombinationDetails != null && combination.CombinationDetails.Count > 0)
            {
                amount = combination.CombinationDetails[0].Amount;
            }
            return amount;
        }
    }    
}
