/*
 * Defines the "Dream Retirement" plan used for income-based combinations: fixed eligibility
 * figures, allowed terms and a validator. Compute turns the pension wanted from the first detail's
 * start age to its end age into a ladder of yearly-mode policies. It works from the latest
 * maturity backwards, and each earlier-maturing policy also funds the premiums of those already
 * built. BestMaturityInstallment splits that span into payment blocks when ProposeMinPolicy is
 * set. MinPremium reruns Compute at minimum sums assured.
 */
using TalsaRo.Core.Entities.Plans;
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using TalsaRo.Core.Services;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Entities
{
    public class Retirement814 : CombinationPlan
    {
        /// <summary>
        /// Built on first read and cached for the life of the instance.
        /// </summary>
        IList<string> _highlists;
        EntityValidatorBase<Combination> _validator;
        public override int Id { get { return 1; } }
        public override string Name { get { return "Dream Retirement"; } }
        public override DateTime StartDate { get { return new DateTime(2014, 1, 3); } }
        public override DateTime ApplicableFrom { get { return new DateTime(2013, 4, 1); } }
        public override DateTime EndDate { get { return DateTime.MinValue; } }
        public override bool MaleAllowed { get { return true; } }
        public override bool FemaleAllowed { get { return true; } }
        public override int MinEntryAge { get { return 8; } }
        public override int MaxEntryAge { get { return 55; } }
        public override bool NearBirthday { get { return true; } }
        public override IList<string> Highlights
        {
            get
            {
                return _highlists ?? (_highlists = new List<string>() { "Tax Free Pension From Desired Age", "High Risk Cover From Day", "No Premium Liability after Retirement", "Increase in Pension amount as per inflation Rate", "Option to take care of Medical Expenses", "Loan Available" });
            }
        }
        public override IList<int> Term(Combination combination)
        {
            var termWithoutInstallment = TermWithoutInstallment(combination);
            // An empty list, which happens when age is outside the entry range or MinTerm already
            // overshoots maturity, is returned as is.
            if (termWithoutInstallment.Count == 0)
                return termWithoutInstallment;
            // Empty lists return above, so Max is only reached with at least one term.
            var maxTerm = termWithoutInstallment.Max();
            if (combination.ProposeMinPolicy)
            {
                var plan = GetPlan(combination);
                var policyDetail = new PolicyDetail()
                {
                    Doc = combination.Doc,
                    Plan = plan
                };
                var maturityInstallments = plan.MaturityInstallments(policyDetail);
                foreach (var installment in maturityInstallments)
                {
                    // Adds the term whose last installment is paid in the final year: with a
                    // longest term of 35 and 5 installments, 39 is added.
                    termWithoutInstallment.Add(maxTerm + installment - 1);
                }
            }
            return termWithoutInstallment;
        }

        /// <summary>
        /// Lists every term from MinTerm upward that keeps age plus term within maturity age and
        /// does not exceed MaxTerm. At age 55 this gives 12 to 20, and at age 30 it gives 12 to 35.
        /// Outside the entry ages the list is empty.
        /// </summary>
        public override IList<int> TermWithoutInstallment(Combination combination)
        {
            List<int> terms = new List<int>();
            if (combination.Age >= MinEntryAge && combination.Age <= MaxEntryAge)
            {
                var _maxTerm = MaxTerm(combination);
                for (int term = MinTerm(); combination.Age + term <= MaturityAge(); term++)
                {
                    if (term <= _maxTerm)
                    {
                        terms.Add(term);
                    }
                }
            }
            return terms;
        }

        /// <summary>
        /// Recomputes the whole Term list on each call, including installment terms when
        /// ProposeMinPolicy is set.
        /// </summary>
        public override bool IsTermValid(Combination combination, int term)
        {
            var t = Term(combination);
            return t.IndexOf(term) >= 0;
        }

        public override int MinTerm()
        {
            return 12;
        }

        public override int MaxTerm(Combination combination)
        {
            return 35;
        }
        public override int MaturityAge()
        {
            return 75;
        }

        public override EntityValidatorBase<Combination> Validator
        {
            get
            {
                return _validator ?? (_validator = new Retirement814Validator());
            }
        }
        public override int BenefitStartAge(Combination combination)
        {
            return PensionStartAge(combination);
        }

        /// <summary>
        /// All three pension readers use only the first detail and give 0 for a null combination or
        /// an empty list.
        /// </summary>
        private int PensionStartAge(Combination combination)
        {
            if (combination != null)
            {
                if (combination.CombinationDetails.Count == 0)
                    return 0;
                else
                    return combination.CombinationDetails[0].StartAge;
            }
            return 0;
        }
        private int PensionEndAge(Combination combination)
        {
            if (combination != null)
            {
                if (combination.CombinationDetails.Count == 0)
                    return 0;
                else
                    return combination.CombinationDetails[0].EndAge;
            }
            return 0;
        }
        private long PensionAmount(Combination combination)
        {
            if (combination != null)
            {
                if (combination.CombinationDetails.Count == 0)
                    return 0;
                else
                    return combination.CombinationDetails[0].Amount;
            }
            return 0;
        }

        public override IList<PolicyDetail> Compute(Combination combination)
        {
            IList<PolicyDetail> policyDetails = new List<PolicyDetail>();
            int pensionStartAge = PensionStartAge(combination);
            int pensionEndAge = PensionEndAge(combination);
            var pensionAmount = PensionAmount(combination);
            // Start and end terms are years from the current age until pension starts and ends.
            int startTerm = pensionStartAge - combination.Age;
            int endTerm = pensionEndAge - combination.Age;
            var plan = GetPlan(combination);
            // Despite its name this is an age: the latest maturity age reachable. It needs the age
            // to yield at least one term.
            var maxTerm = TermWithoutInstallment(combination).Max() + combination.Age;
            var maturityInstallments = BestMaturityInstallment(pensionStartAge, pensionEndAge, maxTerm);
            // Yearly growth factor, e.g. Inflation 5 gives 1.05; it is unused under
            // ProposeMinPolicy.
            decimal _rate = combination.ProposeMinPolicy ? 0 : (new decimal(100) + combination.Inflation) / new decimal(100);
            int termEnd = endTerm - 1 + 1;
            int _maturityInstallment = 1;
            if (maturityInstallments.Count > 0)
            {
                _maturityInstallment = maturityInstallments[0];
            }
            if (combination.ProposeMinPolicy)
            {
                // The first policy built is the one maturing latest; with installments it matures
                // at the start of its block. With endTerm 30 and a 10-year block it gets term 21
                // and pays through term 30.
                termEnd = termEnd - _maturityInstallment + 1;
            }
            decimal extraPremium = 0;
            long _pensionAmount = 0;

            var index = 0;
            while (termEnd >= startTerm)
            {
                if (combination.ProposeMinPolicy)
                {
                    // Multi-year blocks scale the target per 1000 by the yearly installment factor
                    // for that count; single payments take the amount as is.
                    if (_maturityInstallment > 1)
                        _pensionAmount = (long)Math.Round(1000 / MaturityInstallment.Factor(_maturityInstallment, Mode.Yly) * (pensionAmount + extraPremium), 0);
                    else
                        _pensionAmount = (long)Math.Round((pensionAmount + extraPremium), 0);
                }
                else
                {
                    // Grows the pension by inflation for each year past the start: 100000 two
                    // years in at 1.05 gives 110250. The accumulated premiums are added after
                    // truncation to long.
                    _pensionAmount = (long)(Math.Round(pensionAmount * Math.Pow((double)_rate, termEnd - startTerm), 0) + (long)extraPremium);
                }

                var policyDetail = new PolicyDetail()
                {
                    Doc = combination.Doc,
                    Plan = plan,
                    Term = termEnd,
                    Ppt = termEnd,
                    Mode = Mode.Yly,
                    Holder = combination.Holder.Member,
                };

                policyDetail.Fup = policyDetail.MaxFupPossible;
                long extraInvestment = 0;
                // Converts the wanted maturity amount into a sum assured for this term.
                policyDetail.Sa = plan.Maturity2Sa(policyDetail, _pensionAmount, out extraInvestment);
                if (combination.IncludeDab)
                {
                    // When the rider is included, any exception from attaching it is ignored and
                    // the policy is still added.
                    var rider = Mvx.Resolve<IRiderService>().FindRiderById(Constants.DabRiderId);
                    var riderDetail = new RiderDetail()
                    {
                        Rider = rider,
                        Member = combination.Holder.Member,
                        Term = rider.Term(policyDetail, combination.Holder.Member, policyDetail.Doc),
                        Ppt = rider.Ppt(policyDetail, combination.Holder.Member, policyDetail.Doc),
                        Sa = rider.MaxAmount(policyDetail, policyDetails)
                    };
                    try
                    {
                        policyDetail.AddRiderDetail(riderDetail);
                    }
                    catch { }
                }
                policyDetail.Premium = policyDetail.Plan.Premium(policyDetail, policyDetail.Doc, 0);
                // Carries this policy's premium with tax forward, so every policy maturing earlier
                // also pays out the premiums of all the later ones.
                extraPremium += policyDetail.Plan.PremiumWithServiceTax(policyDetail, policyDetail.Doc, policyDetail.Doc, policyDetail.Premium);
                if (combination.ProposeMinPolicy)
                {
                    policyDetail.Installment = _maturityInstallment;
                    policyDetail.InstallmentMode = Mode.Yly;
                }
                policyDetail.BonusRate = policyDetail.Plan.BonusRate(policyDetail, policyDetail.Doc);
                policyDetails.Add(policyDetail);
                index++;
                // Moves to the next block size; once the list runs out, the last size keeps being
                // used.
                if (maturityInstallments.Count > index)
                {
                    _maturityInstallment = maturityInstallments[index];
                }
                if (combination.ProposeMinPolicy)
                {
                    // Steps back by the block just covered, or by one year when each policy pays a
                    // single amount.
                    termEnd = termEnd - _maturityInstallment;
                }
                else
                {
                    termEnd--;
                }
                if (termEnd < startTerm)
                    break;
            }
            return policyDetails;
        }

        /// <summary>
        /// Greedily splits pension start to end age into payment blocks, taking the largest fitting
        /// block from the end backwards. Blocks of 1 are allowed only below maxMaturityAge. For
        /// start 60, end 80 and maximum 75, it takes 15 (ages 66-80), then 5 (61-65), then 1 (60),
        /// and returns [15, 5, 1].
        /// </summary>
        public IList<int> BestMaturityInstallment(int pensionStartAge, int pensionEndAge, int maxMaturityAge)
        {
            List<int> installments = new List<int>();
            List<int> maturityInstallments = new List<int>();
            int searchPensionEndAge = pensionStartAge;
            var maturityInstallment = new List<int>() { 5, 10, 15 };
            // An end age beyond what a 15-year block from the latest maturity can reach yields no
            // blocks.
            if (pensionEndAge > maxMaturityAge + maturityInstallment.Max() - 1)
                return installments;
            searchPensionEndAge = pensionEndAge;
            while (pensionStartAge <= searchPensionEndAge)
            {
                if (searchPensionEndAge < maxMaturityAge)
                {
                    maturityInstallment = new List<int>() { 1, 5, 10, 15 };
                }
                int _maturityInstallment = 0;
                foreach (int installment in maturityInstallment)
                {
                    if (searchPensionEndAge - installment >= pensionStartAge - 1)
                    {
                        if (_maturityInstallment < installment)
                        {
                            _maturityInstallment = installment;
                        }
                    }
                }
                // Stops when no block fits, which leaves a sum that fails the check below and so
                // returns an empty list.
                if (_maturityInstallment <= 0)
                    break;
                searchPensionEndAge -= _maturityInstallment;
                maturityInstallments.Add(_maturityInstallment);
            }
            // The blocks are kept only if they cover every year from start age to end age exactly.
            if (maturityInstallments.Sum() + pensionStartAge - 1 == pensionEndAge)
            {
                installments = maturityInstallments;
            }
            return installments;
        }

        public override bool DabApplicable => true;

        /// <summary>
        /// Recomputes the ladder and sets each policy to the plan's minimum sum assured. It re-adds
        /// the rider if wanted, then sums the premiums with tax.
        /// </summary>
        public override decimal MinPremium(Combination combination)
        {
            var plan = GetPlan(combination);
            decimal premium = 0;
            IList<PolicyDetail> policyDetails = Compute(combination);
            if (policyDetails != null && policyDetails.Count > 0)
            {
                foreach (var policyDetail in policyDetails)
                {
                    policyDetail.Sa = plan.MinSa(policyDetail);
                    if (combination.IncludeDab)
                    {
                        var rider = Mvx.Resolve<IRiderService>().FindRiderById(Constants.DabRiderId);
                        var riderDetail = new RiderDetail()
                        {
                            Rider = rider,
                            Member = combination.Holder.Member,
                            Term = rider.Term(policyDetail, combination.Holder.Member, policyDetail.Doc),
                            Ppt = rider.Ppt(policyDetail, combination.Holder.Member, policyDetail.Doc),
                            Sa = rider.MaxAmount(policyDetail, policyDetails)
                        };
                        policyDetail.AddRiderDetail(riderDetail);
                    }
                    premium += policyDetail.Plan.PremiumWithServiceTax(policyDetail, policyDetail.Doc, policyDetail.Doc, 0);
                }
            }
            return premium;
        }
        public override CombinationBasedOn BasedOn { get { return CombinationBasedOn.Income; } }
        /// <summary>
        /// Resolves the factory on each call and picks the "814" or "914" plan code by comparing
        /// the combination's Doc with a fixed cutoff.
        /// </summary>
        IPlan GetPlan(Combination combination)
        {
            IPlanFactory factory = Mvx.IoCProvider.Resolve<IPlanFactory>();
            if (combination.Doc.Ticks < new DateTime(2020, 2, 1).Ticks)
            {
                return factory.CreateInstance("814");
            }
            else
            {
                return factory.CreateInstance("914");
            }
        }
    }
}
