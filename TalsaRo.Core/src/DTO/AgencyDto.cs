/*
 * SQLite row shape for the Agency table, holding one agency's identity, login and portal fields,
 * download statistics and PIN settings. The nullable DateTime and int fields let a row be stored
 * before those values are known.
 */
using System;
using SQLite;

namespace TalsaRo.Core.DTO
{
    [Table("Agency")]
    public class AgencyDto
    {
        /// <summary>
        /// There is no AutoIncrement attribute and the key is a string, so the caller must supply a
        /// unique Id before each insert.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        public string Name { get; set; }
        public string AgencyCode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public DateTime? LicenseRenewalDate { get; set; }
        public AgencyType AgencyType { get; set; }
        public bool InUse { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string AlternatePassword { get; set; }
        public string Email { get; set; }

        public string CurrentPassword { get; set; }

        public DateTime? Dob { get; set; }

        public DateTime? PortalTokenDate { get; set; }

        public string PortalToken { get; set; }

        public string NewPortalPassword { get; set; }

        public string NewPortalUserName { get; set; }

        public DateTime? SuccessfulDownloadFrom { get; set; }

        public DateTime? SuccessfulDownloadTo { get; set; }

        public DateTime? SuccessfulDownloadDate { get; set; }

        public int? PagesDownloaded { get; set; }

        public int? TotalPolicies { get; set; }

        public bool UseMPin { get; set; }

        public string MPin { get; set; }

        public string MPinKey { get; set; }

        public string MobileNo { get; set; }
    }
}
