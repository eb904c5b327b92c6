/*
 * Pairs a Mode value with its display string.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class ModeRecord
    {
        public Mode Id { get; set; }
        public string ModeString { get; set; }
        /// <summary>
        /// Equal when Id matches; ModeString is not compared.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is ModeRecord)
                return Id.Equals(((ModeRecord)entity).Id);

            return false;
        }
    }
}
