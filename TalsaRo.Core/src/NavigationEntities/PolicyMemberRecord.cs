/*
 * Links a member record to a policy with its member type and Sa.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class PolicyMemberRecord
    {
        public object Id { get; set; }
        public MemberType MemberType { get; set; }
        public MemberRecord Member { get; set; }
        public long Sa { get; set; }
        /// <summary>
        /// Equal by Id only; this record's Id must be set.
        /// </summary>
        public override bool Equals(object entity)
        {
            return entity != null && entity is PolicyMemberRecord && Id.Equals((entity as PolicyMemberRecord).Id);
        }
    }
}
