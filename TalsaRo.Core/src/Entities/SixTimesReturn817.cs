/*
 * Describes a single-premium combination plan with one fixed 25-year term, entry ages 0 to 50 and
 * a maturity age of 75. Compute solves one policy's sum assured from the first entered investment
 * amount taken as tax-inclusive. MinPremium prices that same policy shape at the plan's minimum
 * sum assured. Both pick the underlying plan through GetPlan by Doc, and
 * SixTimesReturn817Validator, created on first use, checks Doc against ApplicableFrom rather than
 * StartDate.
 */
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using MvvmCross;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Entities
{
    public class SixTimesReturn817 : CombinationPlan
    {
        public override int Id => 5;
        public override string Name => "6 Times Return";
        public override DateTime StartDate => new DateTime(2014, 1, 1);
        public override DateTime ApplicableFrom => new DateTime(2013, 4, 1);
        public override DateTime EndDate => DateTime.MinValue;
        #region Basic Qualification
        public override bool MaleAllowed => true;
        public override bool FemaleAllowed => true;
        public override int MinEntryAge => 0;
        public override int MaxEntryAge => 50;
        public override bool NearBirthday => true;
        #endregion
        private IList<string> _highlists;
        public override IList<string> Highlights
        {
            get
            {
                return _highlists ?? (_highlists = new List<string>
                {
                    "6 times Return on your investment",
                    "High Risk Cover to take care of spouse after death",
                    "Single Premium Payment",
                    "Loan Available after one year"

                });
            }
        }

        /// <summary>
        /// The only term this plan allows. Term and TermWithoutInstallment hand back this same list
        /// instance, and IsTermValid searches it.
        /// </summary>
        private IList<int> _term = new List<int>
            {
                25
            };

        public override IList<int> Term(Combination combination)
        {
            return this._term;
        }

        public override IList<int> TermWithoutInstallment(Combination combination)
        {
            return this._term;
        }

        public override bool IsTermValid(Combination combination, int term)
        {
            // True only for 25: IndexOf returns 0 for 25 and -1 for any other value, such as 20.
            return this._term.IndexOf(term) >= 0;
        }

        public override int MinTerm()
        {
            return 25;
        }

        public override int MaxTerm(Combination combination)
        {
            return 25;
        }

        public override int MaturityAge()
        {
            return 75;
        }

        /// <summary>
        /// Adds the 25-year term to the holder's age at Doc, so a holder aged 30 gives 55. It
        /// returns 0 when the combination or holder is missing.
        /// </summary>
        public override int BenefitStartAge(Combination combination)
        {
            if (combination != null && combination.Holder != null)
            {
                return this.Age(combination, combination.Doc) + 25;
            }
            return 0;
        }

        private EntityValidatorBase<Combination> _validator;
        public override EntityValidatorBase<Combination> Validator => this._validator ?? (this._validator = new SixTimesReturn817Validator());

        /// <summary>
        /// Needs at least one CombinationDetails entry and uses only the first. A zero or negative
        /// amount produces no policy.
        /// </summary>
        public override IList<PolicyDetail> Compute(Combination combination)
        {
            var policies = new List<PolicyDetail>();
            var initialInvestmentAmount = combination.CombinationDetails[0].Amount;
            if (initialInvestmentAmount > 0)
            {
                var plan = this.GetPlan(combination);
                var policyOne = new PolicyDetail
                {
                    Doc = combination.Doc,
                    Plan = plan,
                    Term = 25,
                    Ppt = 1,
                    Mode = Mode.Single,
                    Holder = combination.Holder.Member,
                };
                policyOne.Fup = policyOne.MaxFupPossible;
                decimal gstRate;
                // Term, Ppt, Mode and Fup are set first because the whole policy is handed to
                // PremiumWithTax2Sa. Premium is then derived from the solved sum assured.
                policyOne.Sa = plan.PremiumWithTax2Sa(policyOne, initialInvestmentAmount, out gstRate);
                policyOne.Premium = plan.Premium(policyOne, policyOne.Doc, Decimal.Zero);
                policies.Add(policyOne);
            }
            return policies;
        }
        public override bool DabApplicable => false;
        public override decimal MinPremium(Combination combination)
        {
            
            var plan = this.GetPlan(combination);
            decimal minPremium = 0;
            // When no amount or one of 0 or less is entered, Compute builds no policy, so the same shape is built here.
            var policies = combination.CombinationDetails.Count > 0 ? this.Compute(combination) : new List<PolicyDetail>();
            // After this step the list always holds exactly one 25-year single-mode policy,
            // whatever amount was entered.
            if (policies != null && policies.Count == 0)
            {
                var shape = new PolicyDetail
                {
                    Doc = combination.Doc,
                    Plan = plan,
                    Term = 25,
                    Ppt = 1,
                    Mode = Mode.Single,
                    Holder = combination.Holder.Member,
                };
                shape.Fup = shape.MaxFupPossible;
                policies.Add(shape);
            }
            if (policies != null && policies.Count > 0)
            {
                foreach (var policy in policies)
                {
                    // Replaces the sum assured with the plan's minimum for this policy, then
                    // totals the premium with service tax at Doc.
                    policy.Sa = plan.MinSa(policy);
                    minPremium += policy.Plan.PremiumWithServiceTax(policy, policy.Doc, policy.Doc, Decimal.Zero);
                }
            }
            return minPremium;
        }
        public override CombinationBasedOn BasedOn => CombinationBasedOn.InvestmentSingle;

        private IPlan GetPlan(Combination combination)
        {
            var planFactory = Mvx.IoCProvider.Resolve<IPlanFactory>();
            // A Doc earlier than a fixed cutoff selects "817"; any later Doc selects "917". The
            // IPlanFactory is resolved from the container each time.
            if (combination.Doc.Ticks < new DateTime(2020, 2, 1).Ticks)
            {
                return planFactory.CreateInstance("817");
            }
            return planFactory.CreateInstance("917");
        }
    }
}
