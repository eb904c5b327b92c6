/*
 * Builds the list of amounts that make up a policy's maturity payout, one builder per kind of
 * plan. Each builder starts with a base amount, either sum assured, premiums or fund value, then
 * asks the plan for bonus, FAB, guaranteed addition or loyalty amounts and adds each only when it
 * is positive. The records carry a MaturityType so callers can label and total them.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.NavigationEntities;
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Helpers
{
    public static class MaturityBreakup
    {
        public static IList<MaturityBreakupRecord> Endowment(IPlan plan, PolicyDetail policyDetail)
        {
            var breakups = new List<MaturityBreakupRecord>();
            // Sum assured always comes first; bonus and FAB follow only when the plan reports a
            // positive amount as of the maturity date.
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.SA, Amount = policyDetail.Sa });
            long bonus = plan.VestedBonus(policyDetail, policyDetail.MaturityDate);
            if (bonus > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.Bonus, Amount = bonus });
            }
            bonus = plan.FabAmount(policyDetail, policyDetail.MaturityDate);
            if (bonus > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.FAB, Amount = bonus });
            }
            return breakups;
        }

        /// <summary>
        /// Lists the sum assured twice, under SA and MaturitySA, and values bonus and FAB at Doc
        /// plus Ppt years rather than at MaturityDate.
        /// </summary>
        public static IList<MaturityBreakupRecord> Anand(IPlan plan, PolicyDetail policyDetail)
        {
            var breakups = new List<MaturityBreakupRecord>();
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.SA, Amount = policyDetail.Sa });
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.MaturitySA, Amount = policyDetail.Sa });
            long bonus = plan.VestedBonus(policyDetail, Helper.AddYears(policyDetail.Doc, policyDetail.Ppt));
            if (bonus > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.Bonus, Amount = bonus });
            }
            bonus = plan.FabAmount(policyDetail, Helper.AddYears(policyDetail.Doc, policyDetail.Ppt));
            if (bonus > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.FAB, Amount = bonus });
            }
            return breakups;
        }

        /// <summary>
        /// Sum assured plus guaranteed addition and loyalty amount at maturity, each added only
        /// when positive.
        /// </summary>
        public static IList<MaturityBreakupRecord> GaPlan(IPlan plan, PolicyDetail policyDetail)
        {
            var breakups = new List<MaturityBreakupRecord>();
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.SA, Amount = policyDetail.Sa });
            long gaa = plan.GaAmount(policyDetail, policyDetail.MaturityDate, false);
            if (gaa > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.GA, Amount = gaa });
            }
            long la = plan.LaAmount(policyDetail, policyDetail.MaturityDate, false);
            if (la > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.Loyalty, Amount = la });
            }
            return breakups;
        }

        /// <summary>
        /// Like GaPlan but with bonus and FAB in place of the loyalty amount.
        /// </summary>
        public static IList<MaturityBreakupRecord> GaWithBonusPlan(IPlan plan, PolicyDetail policyDetail)
        {
            var breakups = new List<MaturityBreakupRecord>();
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.SA, Amount = policyDetail.Sa });
            long gaa = plan.GaAmount(policyDetail, policyDetail.MaturityDate, false);
            if (gaa > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.GA, Amount = gaa });
            }
            long bonus = plan.VestedBonus(policyDetail, policyDetail.MaturityDate);
            if (bonus > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.Bonus, Amount = bonus });
            }
            bonus = plan.FabAmount(policyDetail, policyDetail.MaturityDate);
            if (bonus > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.FAB, Amount = bonus });
            }
            return breakups;
        }

        public static IList<MaturityBreakupRecord> PremiumWithLoyalty(IPlan plan, PolicyDetail policyDetail)
        {
            var breakups = new List<MaturityBreakupRecord>();
            // The premium figure is cast to int before it is stored in the record.
            int paidPremium = (int)plan.PremiumWithoutRider(policyDetail, policyDetail.Doc, 0, true);
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.Premium, Amount = paidPremium });
            long gaa = plan.GaAmount(policyDetail, policyDetail.MaturityDate, false);
            if (gaa > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.GA, Amount = gaa });
            }
            long la = plan.LaAmount(policyDetail, policyDetail.MaturityDate, false);
            if (la > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.Loyalty, Amount = la });
            }
            return breakups;
        }

        public static IList<MaturityBreakupRecord> PremiumWithBonus(IPlan plan, PolicyDetail policyDetail)
        {
            var breakups = new List<MaturityBreakupRecord>();
            // Base amount is the premium total from TotalPremiumPaid up to the maturity date
            // instead of sum assured.
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.Premium, Amount = policyDetail.TotalPremiumPaid(true, true, policyDetail.MaturityDate) });
            long bonus = plan.VestedBonus(policyDetail, policyDetail.MaturityDate);
            if (bonus > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.Bonus, Amount = bonus });
            }
            bonus = plan.FabAmount(policyDetail, policyDetail.MaturityDate);
            if (bonus > 0)
            {
                breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.FAB, Amount = bonus });
            }
            return breakups;
        }

        public static IList<MaturityBreakupRecord> UnitLink(IPlan plan, PolicyDetail policyDetail)
        {
            var breakups = new List<MaturityBreakupRecord>();
            decimal units = 0, nav = 0;
            // When the plan is not an IUnitLink, units and nav stay 0 and the single record holds
            // 0.
            if (plan is IUnitLink)
            {
                units = ((IUnitLink)plan).UnitsAsOnDate(policyDetail, policyDetail.MaturityDate);
                nav = Helper.FutureNAV(policyDetail.Doc, policyDetail.Nav, policyDetail.AnnualReturn, policyDetail.MaturityDate);
            }
            // The cast to long truncates, so 1234.567 units at a NAV of 20.5 give 25308.6235,
            // stored as 25308.
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.FundValue, Amount = (long)(units * nav) });
            return breakups;
        }

        public static IList<MaturityBreakupRecord> Plan842(IPlan plan, PolicyDetail policyDetail)
        {
            var breakups = new List<MaturityBreakupRecord>();
            long fmbNew = policyDetail.MaturityAmount;
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.SA, Amount = policyDetail.Sa });
            // Whatever of MaturityAmount exceeds sum assured is reported as the annuity part; e.g.
            // 150000 against 100000 gives 50000.
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.Annuity, Amount = fmbNew - policyDetail.Sa });
            return breakups;
        }

        public static IList<MaturityBreakupRecord> Plan865(IPlan plan, PolicyDetail policyDetail)
        {
            var breakups = new List<MaturityBreakupRecord>();
            // The cast uses policyDetail.Plan rather than the plan parameter, and throws if that
            // plan is not a LicPlan865.
            long gibAmount = ((LicPlan865)policyDetail.Plan).GibAmount(policyDetail);
            int payoutPeriod = ((LicPlan865)policyDetail.Plan).PayoutPeriod(policyDetail.Term, policyDetail.Ppt, policyDetail.SurvivalBenefitOption);
            DateTime maturityDate = policyDetail.MaturityDate;
            // One fewer than the installments Helper.Installments counts over the payout years
            // from maturity, in the annuity mode; if it counts 11, the income benefit is the
            // per-installment amount times 10.
            int installments = Helper.Installments(maturityDate, maturityDate.AddYears(payoutPeriod), policyDetail.AnnuityMode) - 1;
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.GuaranteedIncomeBenefit, Amount = gibAmount * installments });
            breakups.Add(new MaturityBreakupRecord() { Type = MaturityType.GuaranteedTerminalBenefit, Amount = ((LicPlan865)policyDetail.Plan).GtbAmount(policyDetail) });
            return breakups;
        }
    }
}
