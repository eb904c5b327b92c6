using System;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// An agency code of the agent with its portal logins (old and new portal, MPin) and the state
    /// of the last policy download.
    /// </summary>
    public class Agency : BaseEntity, IAggregateRoot
    {
        public Agency() : this(null) { }

        public Agency(object key) : base(key) { }

        public string Name { get; set; }
        public string AgencyCode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string AlternatePassword { get; set; }
        public string CurrentPassword { get; set; }
        public string Email { get; set; }
        public DateTime? LicenseRenewalDate { get; set; }
        public AgencyType AgencyType { get; set; }
        public bool InUse { get; set; } = true;
        public DateTime? Dob { get; set; }
        public DateTime? PortalTokenDate { get; set; }
        public string PortalToken { get; set; }
        public string NewPortalUserName { get; set; }
        public string NewPortalPassword { get; set; }
        public DateTime? SuccessfulDownloadFrom { get; set; }
        public DateTime? SuccessfulDownloadTo { get; set; }
        public DateTime? SuccessfulDownloadDate { get; set; }
        public int? PagesDownloaded { get; set; }
        public int? TotalPolicies { get; set; }
        public bool UseMPin { get; set; }
        public string MPin { get; set; }
        public string MPinKey { get; set; }
        public string MobileNo { get; set; }

        public IEntityValidator<Agency> Validator => new AgencyValidator();
    }
}
