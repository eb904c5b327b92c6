using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Child care combination: on the parent's (holder's) life, one limited-payment endowment for
    /// each age of the child that needs money, maturing with the amount wanted then.
    /// </summary>
    public class ChildCare833 : CombinationPlan
    {
        private IList<string> _highlists;
        private EntityValidatorBase<Combination> _validator;
        public override int Id => 3;
        public override string Name => "Child Care";
        public override DateTime StartDate => new DateTime(2015, 3, 12);
        public override DateTime ApplicableFrom => new DateTime(2015, 3, 12);
        public override DateTime EndDate => DateTime.MinValue;
        public override bool MaleAllowed => true;
        public override bool FemaleAllowed => true;
        public override int MinEntryAge => 18;
        public override int MaxEntryAge => 50;
        public override bool NearBirthday => true;
        public override IList<string> Highlights => _highlists ?? (_highlists = new List<string>
        {
            "Lump sum for Graduation, Post Graduation and Marriage of your child",
            "Yearly amount between the milestones",
            "High Risk Cover on parent's life",
            "Premium paid for 3 years less than the term",
            "Loan Available"
        });

        /// <summary>
        /// Terms from MinTerm to MaxTerm that end by the parent's MaturityAge.
        /// </summary>
        public override IList<int> Term(Combination combination)
        {
            var terms = new List<int>();
            for (int term = MinTerm(); term <= MaxTerm(combination) && combination.Age + term <= MaturityAge(); term++)
                terms.Add(term);
            return terms;
        }

        public override IList<int> TermWithoutInstallment(Combination combination) => Term(combination);
        public override bool IsTermValid(Combination combination, int term) => Term(combination).IndexOf(term) >= 0;
        public override int MinTerm() => 13;
        public override int MaxTerm(Combination combination) => 25;
        public override int MaturityAge() => 65;
        public override bool DabApplicable => true;
        public override CombinationBasedOn BasedOn => CombinationBasedOn.Amt;
        public override EntityValidatorBase<Combination> Validator => _validator ?? (_validator = new ChildCare833Validator());

        /// <summary>
        /// Parent's age when the first amount falls due; 0 with no amount.
        /// </summary>
        public override int BenefitStartAge(Combination combination)
        {
            var amounts = Amounts(combination);
            return amounts.Count == 0 ? 0 : Age(combination, combination.Doc) + amounts.Keys.First();
        }

        /// <summary>
        /// Amount wanted by term (child's age then less its age now): each milestone's amount, plus
        /// Sa in every year after the first milestone and before the last. Terms the plan does not
        /// allow are left out.
        /// </summary>
        private SortedDictionary<int, long> Amounts(Combination combination)
        {
            var amounts = new SortedDictionary<int, long>();
            var childAge = MemberAge(combination, combination.Doc, MemberType.Child, 1);
            if (childAge < 0 || combination.CombinationDetails.Count == 0)
                return amounts;
            var first = combination.CombinationDetails.Min(x => x.StartAge);
            var last = combination.CombinationDetails.Max(x => x.StartAge);
            for (int age = first; age <= last; age++)
            {
                var amount = combination.CombinationDetails.Where(x => x.StartAge == age).Sum(x => x.Amount);
                if (age > first && age < last)
                    amount += (long)combination.Sa;
                if (amount > 0 && IsTermValid(combination, age - childAge))
                    amounts[age - childAge] = amount;
            }
            return amounts;
        }

        /// <summary>
        /// One yearly policy per amount, its Sa worked back from the maturity wanted. When the
        /// parent's min risk cover is more than the total Sa, the longest policy takes the rest.
        /// </summary>
        public override IList<PolicyDetail> Compute(Combination combination)
        {
            var plan = GetPlan(combination);
            var policyDetails = new List<PolicyDetail>();
            foreach (var amount in Amounts(combination))
            {
                var policyDetail = new PolicyDetail()
                {
                    Doc = combination.Doc,
                    Plan = plan,
                    Term = amount.Key,
                    Mode = Mode.Yly,
                    Holder = combination.Holder.Member,
                };
                policyDetail.Ppt = plan.Ppt(policyDetail).First();
                policyDetail.Fup = policyDetail.MaxFupPossible;
                long newMaturity;
                policyDetail.Sa = plan.Maturity2Sa(policyDetail, amount.Value, out newMaturity);
                policyDetails.Add(policyDetail);
            }
            var shortfall = combination.Holder.MinRiskCover - policyDetails.Sum(x => x.Sa);
            if (policyDetails.Count > 0 && shortfall > 0)
            {
                var last = policyDetails.Last();
                var multiple = plan.SaMultipleOf(last);
                last.Sa += (shortfall + multiple - 1) / multiple * multiple;
            }
            foreach (var policyDetail in policyDetails)
            {
                AddDab(combination, policyDetail, policyDetails);
                policyDetail.Premium = plan.Premium(policyDetail, policyDetail.Doc, 0);
                policyDetail.BonusRate = plan.BonusRate(policyDetail, policyDetail.Doc);
            }
            return policyDetails;
        }

        /// <summary>
        /// "833" before 1 Feb 2020, otherwise "933".
        /// </summary>
        private IPlan GetPlan(Combination combination)
        {
            var planFactory = Mvx.IoCProvider.Resolve<IPlanFactory>();
            return planFactory.CreateInstance(combination.Doc < new DateTime(2020, 2, 1) ? "833" : "933");
        }
    }
}
