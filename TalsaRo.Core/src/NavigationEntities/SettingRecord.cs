/*
 * Holds registration contact details, the AMC and installation dates, the registration key, the
 * display flags for the premium calculator, and a decimal database version.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class SettingRecord
    {
        public string RegName { get; set; }

        public string Address { get; set; }

        public string Mobile { get; set; }

        public string EmailId { get; set; }

        public string Branch { get; set; }

        public DateTime NextAmcDue { get; set; }

        public string RegistrationKey { get; set; }
        
        /// <summary>
        /// Both calculator flags default to false, so the yield and commission options are off
        /// until something sets them.
        /// </summary>
        public bool PremiumCalculatorShowYield { get; set; }
        
        public bool PremiumCalculatorShowCommission { get; set; }
        
        public decimal SystemDatabaseVersion { get; set; }
        
        public DateTime InstallationDate { get; set; }
    }
}
