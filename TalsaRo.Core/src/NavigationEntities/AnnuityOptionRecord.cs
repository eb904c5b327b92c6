/*
 * Names an AnnuityOption. Equals treats two records as equal when their Id values match, ignoring
 * Name, and returns false for null or other types.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class AnnuityOptionRecord
    {
        public AnnuityOption Id { get; set; }
        public string Name { get; set; }

        public override bool Equals(Object entity)
        {
            if (entity != null && entity is AnnuityOptionRecord)
            {
                return this.Id.Equals(((AnnuityOptionRecord)entity).Id);
            }
            return false;
        }
    }
}
