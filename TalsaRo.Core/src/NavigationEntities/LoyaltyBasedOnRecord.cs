/*
 * Pairs a LoyaltyBasedOn value with a display name.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class LoyaltyBasedOnRecord
    {
        public LoyaltyBasedOn Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Equal when Id matches; Name is not compared.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is LoyaltyBasedOnRecord)
                return Id.Equals(((LoyaltyBasedOnRecord)entity).Id);

            return false;
        }
    }
}
