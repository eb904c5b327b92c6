/*
 * Pairs a PortalDataImportOption value with a display name for selection lists.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class PortalDataImportOptionRecord
    {
        public PortalDataImportOption Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Equal when Id matches; Name is not compared.
        /// </summary>
        public override bool Equals(object entity)
        {
            if (entity != null && entity is PortalDataImportOptionRecord)
                return Id.Equals(((PortalDataImportOptionRecord)entity).Id);

            return false;
        }
    }
}
