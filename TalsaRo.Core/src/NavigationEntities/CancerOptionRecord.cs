/*
 * Pairs a cancer cover option value with a display name for selection lists.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class CancerOptionRecord
    {
        public CancerCoverOption Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Two records are equal when their Id values match; Name is ignored.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is CancerOptionRecord)
                return Id.Equals(((CancerOptionRecord)entity).Id);

            return false;
        }
    }
}
