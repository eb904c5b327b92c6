/*
 * Wraps a MiniPolicy for list display with a selection flag, and works out its status on every
 * read. Final statuses stored on the policy are returned as they are; otherwise PlanNo is parsed,
 * a plan is built through the IPlanFactory resolved from MvvmCross, and a PolicyDetail filled from
 * the MiniPolicy goes to the shared status helper with the current time.
 */
using MvvmCross;
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class MiniPolicyRecord
    {
        public bool Selected { get; set; }
        public MiniPolicy MiniPolicy { get; set; }
        /// <summary>
        /// True when the policy carries a family name; MiniPolicy must be set.
        /// </summary>
        public bool FamilyVisible { get { return !string.IsNullOrEmpty(MiniPolicy.FamilyName); } }
        public PolicyStatus PolicyStatus
        {
            get
            {
                // Claimed, surrendered and matured statuses are kept without recomputing.
                if (MiniPolicy.PolicyStatus == PolicyStatus.Claimed || MiniPolicy.PolicyStatus == PolicyStatus.Surrendered 
                    || MiniPolicy.PolicyStatus == PolicyStatus.Matured || MiniPolicy.PolicyStatus == PolicyStatus.MaturedPaidup)
                    return MiniPolicy.PolicyStatus;

                int planNo = 0;
                Entities.PolicyDetail policyDetail = new Entities.PolicyDetail();

                // A PlanNo that is not an integer, such as empty text, gives Unknown.
                if (int.TryParse(MiniPolicy.PlanNo, out planNo))
                {
                    var planFactory = Mvx.Resolve<Entities.Plans.IPlanFactory>();
                    Entities.IPlan plan = null;

                    try
                    {
                        plan = planFactory.CreateInstance(planNo.ToString());
                        policyDetail.Plan = plan;
                    }
                    catch (Exception)
                    {
                        // If the factory throws for this plan number, the plan for key "14" is
                        // used instead so a status can still be computed.
                        plan = planFactory.CreateInstance("14");
                    }

                    policyDetail.Plan = plan;

                    var holder = new Entities.Member
                    {
                        Name = MiniPolicy.Name,
                        PrintName = MiniPolicy.PrintName,
                        Dob = MiniPolicy.Dob,
                        Gender = Gender.Male
                    };

                    policyDetail.Holder = holder;
                    policyDetail.Term = MiniPolicy.Term;
                    policyDetail.Ppt = MiniPolicy.Ppt;
                    policyDetail.Mode = MiniPolicy.Mode;
                    policyDetail.Sa = MiniPolicy.Sa;
                    policyDetail.Premium = MiniPolicy.Premium;
                    policyDetail.Fup = MiniPolicy.Fup;
                    policyDetail.Doc = MiniPolicy.Doc;

                    // Any exception from the status calculation yields Unknown instead of reaching
                    // the caller.
                    try
                    {
                        return Core.Helpers.Status.PolicyStatusForAllPlan(policyDetail, DateTime.Now);
                    }
                    catch
                    {
                        return PolicyStatus.Unknown;
                    }
                }
                else
                    return PolicyStatus.Unknown;
            }
        }
    }
}
