/*
 * Pairs a FundType value with a display name.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class FundTypeRecord
    {
        public FundType Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Equal when Id matches; Name is not compared.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is FundTypeRecord)
                return Id.Equals(((FundTypeRecord)entity).Id);

            return false;
        }
    }
}
