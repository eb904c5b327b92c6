/*
 * Wraps a policy member for a health plan screen with a selection flag and three amounts, and
 * derives a relationship caption from the member's type.
 */
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.NavigationEntities
{
    public class HealthPlanMemberRecord
    {
        public bool Selected { get; set; }
        public PolicyMember PolicyMember { get; set; }
        public int Idb { get; set; }
        public int TrAmount { get; set; }
        public int DabAmount { get; set; }
        /// <summary>
        /// Maps MemberType to a caption, with any other type giving "Others"; PolicyMember must be
        /// set before this is read.
        /// </summary>
        public string Relationship
        {
            get
            {
                switch (PolicyMember.MemberType)
                {
                    case MemberType.Holder:     return "Principal Insured";
                    case MemberType.JointHolder: return "Spouse";
                    case MemberType.Child: return "Child";
                    case MemberType.Parent: return "Parenet/Parent-In-Law";
                    default:    return "Others";
                }
            }
        }
    }
}
