/*
 * Pairs a HeightUnit value with a caption for selection lists.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class HeightUnitRecord
    {
        public HeightUnit Id { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Equal when Id matches; Caption is ignored.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is HeightUnitRecord)
                return Id.Equals(((HeightUnitRecord)entity).Id);

            return false;
        }
    }
}
