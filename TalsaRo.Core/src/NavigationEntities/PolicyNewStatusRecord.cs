/*
 * Pairs a PolicyStatus value with a caption for selection lists.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class PolicyNewStatusRecord
    {
        public PolicyStatus Id { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Equal when Id matches; Caption is ignored.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is PolicyNewStatusRecord)
                return Id.Equals(((PolicyNewStatusRecord)entity).Id);

            return false;
        }
    }
}
