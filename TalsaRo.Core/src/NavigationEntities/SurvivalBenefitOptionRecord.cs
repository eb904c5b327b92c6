/*
 * Pairs a SurvivalBenefitOption value with a display name; two records count as equal when their
 * Id matches, whatever their names.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class SurvivalBenefitOptionRecord
    {
        public SurvivalBenefitOption Id { get; set; }
        public string Name { get; set; }

        public override bool Equals(object entity)
        {
            if (entity != null && entity is SurvivalBenefitOptionRecord)
                return Id.Equals(((SurvivalBenefitOptionRecord) entity).Id);
            return false;
        }
    }
}
