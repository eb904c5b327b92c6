/*
 * Holds one report row pairing years of premium paid with a paid-up value and a survival amount.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class JeevanUmangReportRecord
    {
        public int Id { get; set; }
        public int YearsPremiumPaid { get; set; }
        public decimal PaidupValue{ get; set; }
        public decimal SurvialAmount { get; set; }
        /// <summary>
        /// Compares rows by Id alone.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is JeevanUmangReportRecord)
                return Id.Equals (((JeevanUmangReportRecord)entity).Id);

            return false;
        }
    }
}
