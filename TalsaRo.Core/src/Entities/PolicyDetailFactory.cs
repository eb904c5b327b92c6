using System;
using System.Linq;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// The reverse of PolicyDetail.CopyForNavigation: the plan comes from the plan factory and the
    /// riders from the rider service. Scalars are set before the riders, since Term, Ppt and Sa
    /// clear them.
    /// </summary>
    public class PolicyDetailFactory : IPolicyDetailFactory
    {
        private readonly IPlanFactory _planFactory;
        private readonly IRiderService _riderService;

        public PolicyDetailFactory(IPlanFactory planFactory, IRiderService riderService)
        {
            _planFactory = planFactory;
            _riderService = riderService;
        }

        public PolicyDetail CreateInstance(PolicyDetailRecord policyDetailRecord)
        {
            return Create(policyDetailRecord, false);
        }

        public PolicyDetail CreateInstanceWithNewId(PolicyDetailRecord policyDetailRecord)
        {
            return Create(policyDetailRecord, true);
        }

        private PolicyDetail Create(PolicyDetailRecord r, bool newId)
        {
            var p = new PolicyDetail(newId ? null : r.Id)
            {
                Plan = _planFactory.CreateInstance(r.PlanNo),
                Doc = r.Doc,
                Term = r.Term,
                Ppt = r.Ppt,
                PayPremiumForYears = r.PayPremiumForYears,
                AccumulationTerm = r.AccumulationTerm,
                Mode = r.Mode,
                Sa = r.Sa,
                Premium = r.Premium,
                Fup = r.Fup,
                LoyaltyBasedOn = r.LoyaltyBasedOn,
                LaRate = r.LaRate,
                AnnuityOption = r.AnnuityOption,
                AnnuityMode = r.AnnuityMode,
                BonusRate = r.BonusRate,
                BonusStepRate = r.BonusStepRate,
                BonusRateAfterPpt = r.BonusRateAfterPpt,
                ChildAge = r.ChildAge,
                CalculationOn = r.CalculationOn,
                Installment = r.Installment,
                InstallmentMode = r.InstallmentMode,
                SurvivalBenefitOption = r.SurvivalBenefitOption,
                CancerCoverOption = r.CancerCoverOption,
                FundType = r.FundType,
                Nav = r.Nav,
                AnnualReturn = r.AnnualReturn,
                KeralaCess = r.KeralaCess
            };
            foreach (var pm in r.Members)
            {
                var m = pm.Member;
                p.Members.Add(new PolicyMember(newId ? null : pm.Id)
                {
                    Member = new Member(m.Id) { Name = m.Name, Title = m.Title, PrintName = m.PrintName, Gender = m.Gender, Dob = m.Dob },
                    MemberType = pm.MemberType,
                    Sa = pm.Sa
                });
            }
            foreach (var rd in r.Riders)
            {
                // Riders find their member by id, as CopyForNavigation wrote it, else by name.
                var member = p.Members.Select(x => x.Member).FirstOrDefault(x => Convert.ToString(x.Id) == Convert.ToString(rd.Member.Id))
                    ?? p.GetMemberByName(rd.Member.Name);
                p.Riders.Add(new RiderDetail(newId ? null : Key(rd.Id))
                {
                    Member = member,
                    Rider = _riderService.FindRiderById(rd.RiderId),
                    Term = rd.Term,
                    Ppt = rd.Ppt,
                    Sa = rd.Sa,
                    Premium = rd.Premium
                });
            }
            foreach (var tw in r.TopupWithdrawals)
                p.TopupWithdrawals.Add(new TopupWithdrawal(newId ? null : Key(tw.Id)) { Date = tw.Date, CashIn = tw.CashIn, CashOut = tw.CashOut });
            return p;
        }

        private static object Key(string id)
        {
            return Guid.TryParse(id, out Guid key) ? key : null;
        }
    }
}
