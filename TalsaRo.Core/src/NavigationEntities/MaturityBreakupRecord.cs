/*
 * Holds one part of a maturity amount, keyed by maturity type.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class MaturityBreakupRecord
    {
        public MaturityType Type { get; set; }
        public long Amount { get; set; }
        /// <summary>
        /// Equal when Type matches; Amount is not compared.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is MaturityBreakupRecord)
                return Type.Equals(((MaturityBreakupRecord)entity).Type);

            return false;
        }
    }
}
