/*
 * Pairs a Gender value with a display name.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class GenderRecord
    {
        public Gender Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Equal when Id matches; Name is not compared.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is GenderRecord)
                return Id.Equals(((GenderRecord)entity).Id);

            return false;
        }

    }
}
