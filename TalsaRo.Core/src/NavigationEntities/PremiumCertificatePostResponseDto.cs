// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedAutoPropertyAccessor.Local

namespace TalsaRo.Core.NavigationEntities
{
    /// <summary>
    /// Reply to the certificate post request; no JsonProperty attributes, so binding relies on
    /// Json.NET's case-insensitive name matching.
    /// </summary>
    public class PremiumCertificatePostResponseDto
    {
        public object ConfirmationId { get; set; }

        public string Status { get; set; }

        public object ResultInfoList { get; set; }

        public int Count { get; set; }

        public string FileKey { get; set; }
    }
}
