/*
 * Models a registration exchange: an input record goes out, and a result envelope comes back with
 * a Success flag, an ErrorRestApi and a RegistrationRecord.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class RegistrationApiResult
    {
        public bool Success { get; set; }

        /// <summary>
        /// Both Error and Result are plain properties; no code here ties their nullness to Success,
        /// so callers check each.
        /// </summary>
        public ErrorRestApi Error { get; set; }

        public RegistrationRecord Result { get; set; }
    }

    /// <summary>
    /// Carries the same four identifying fields that RegistrationRecord holds; the record adds an
    /// Id, contact details, dates and a key.
    /// </summary>
    public class RegistrationInputRecord
    {
        public string SystemId { get; set; }

        public string SoftwareId { get; set; }

        public string MobileNo { get; set; }

        public int ItemId { get; set; }
    }

    public class RegistrationRecord
    {
        public int Id { get; set; }

        public string SystemId { get; set; }

        public string SoftwareId { get; set; }

        public string MobileNo { get; set; }

        public int ItemId { get; set; }

        public string Name { get; set; }

        public DateTime InstallationDate { get; set; }

        public DateTime AmcUpto { get; set; }

        public string Address { get; set; }

        public string Branch { get; set; }

        public string RegistrationKey { get; set; }

        public string Email { get; set; }
    }
}
