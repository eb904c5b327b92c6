using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// Regular income combination: a yearly investment for 13 years buys two endowments that pay
    /// their maturity in 15 yearly installments, one after the 13 years and one 15 years later, so
    /// the income runs 30 years; the first one's installments also pay the second one's premiums.
    /// </summary>
    public class RegularIncomeAfter13Year : CombinationPlan
    {
        private const int Installment = 15;
        private IList<string> _highlists;
        private EntityValidatorBase<Combination> _validator;
        public override int Id => 7;
        public override string Name => "Regular Income";
        public override DateTime StartDate => new DateTime(2014, 1, 3);
        public override DateTime ApplicableFrom => new DateTime(2013, 4, 1);
        public override DateTime EndDate => DateTime.MinValue;
        public override bool MaleAllowed => true;
        public override bool FemaleAllowed => true;
        public override int MinEntryAge => 14;
        /// <summary>
        /// The second policy's term (13 + 15) must end by MaturityAge.
        /// </summary>
        public override int MaxEntryAge => MaturityAge() - MinTerm() - Installment;
        public override bool NearBirthday => true;
        public override IList<string> Highlights => _highlists ?? (_highlists = new List<string>
        {
            "Invest for 13 years only",
            "Regular Income every year for 30 years after that",
            "High Risk Cover From Day one",
            "No Premium Liability after 13 years",
            "Loan Available"
        });

        private IList<int> _term = new List<int> { 13 };
        public override IList<int> Term(Combination combination) => _term;
        public override IList<int> TermWithoutInstallment(Combination combination) => _term;
        public override bool IsTermValid(Combination combination, int term) => _term.IndexOf(term) >= 0;
        /// <summary>
        /// The years of investment.
        /// </summary>
        public override int MinTerm() => 13;
        public override int MaxTerm(Combination combination) => 13;
        public override int MaturityAge() => 75;
        public override bool DabApplicable => true;
        public override CombinationBasedOn BasedOn => CombinationBasedOn.InvestmentYly;
        public override EntityValidatorBase<Combination> Validator => _validator ?? (_validator = new RegularIncomeAfter16YearValidator());

        public override int BenefitStartAge(Combination combination) => Age(combination, combination.Doc) + MinTerm();

        /// <summary>
        /// The income is scaled a few times until both premiums with tax come to the first
        /// detail's yearly investment; no policy when the amount is 0 or the age past the maximum.
        /// </summary>
        public override IList<PolicyDetail> Compute(Combination combination)
        {
            IList<PolicyDetail> policyDetails = new List<PolicyDetail>();
            decimal investment = combination.CombinationDetails[0].Amount;
            if (investment <= 0 || combination.Age > MaxEntryAge)
                return policyDetails;
            var income = investment;
            for (int i = 0; i < 4; i++)
            {
                policyDetails = Compute(combination, income);
                income = income * investment / policyDetails.Sum(x => PremiumWithTax(x));
            }
            return policyDetails;
        }

        private IList<PolicyDetail> Compute(Combination combination, decimal income)
        {
            var plan = GetPlan(combination);
            var policyDetails = new List<PolicyDetail>();
            var second = Policy(combination, plan, MinTerm() + Installment, income, policyDetails);
            policyDetails.Add(second);
            policyDetails.Insert(0, Policy(combination, plan, MinTerm(), income + PremiumWithTax(second), policyDetails));
            return policyDetails;
        }

        /// <summary>
        /// A yearly policy whose maturity pays the yearly amount in installments.
        /// </summary>
        private PolicyDetail Policy(Combination combination, IPlan plan, int term, decimal yearly, IList<PolicyDetail> policyDetails)
        {
            var policyDetail = new PolicyDetail()
            {
                Doc = combination.Doc,
                Plan = plan,
                Term = term,
                Ppt = term,
                Mode = Mode.Yly,
                Holder = combination.Holder.Member,
            };
            policyDetail.Fup = policyDetail.MaxFupPossible;
            long newMaturity;
            policyDetail.Sa = plan.Maturity2Sa(policyDetail, (long)Math.Round(1000 / MaturityInstallment.Factor(Installment, Mode.Yly) * yearly, 0), out newMaturity);
            AddDab(combination, policyDetail, policyDetails);
            policyDetail.Premium = plan.Premium(policyDetail, policyDetail.Doc, 0);
            policyDetail.Installment = Installment;
            policyDetail.InstallmentMode = Mode.Yly;
            policyDetail.BonusRate = plan.BonusRate(policyDetail, policyDetail.Doc);
            return policyDetail;
        }

        private decimal PremiumWithTax(PolicyDetail policyDetail) => policyDetail.Plan.PremiumWithServiceTax(policyDetail, policyDetail.Doc, policyDetail.Doc, policyDetail.Premium);

        /// <summary>
        /// "814" before 1 Feb 2020, otherwise "914".
        /// </summary>
        private IPlan GetPlan(Combination combination)
        {
            var planFactory = Mvx.IoCProvider.Resolve<IPlanFactory>();
            return planFactory.CreateInstance(combination.Doc < new DateTime(2020, 2, 1) ? "814" : "914");
        }
    }
}
