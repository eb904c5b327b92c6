/*
 * Maps a premium-certificate response from JSON using Newtonsoft camel-case names, with
 * object-typed properties where no fixed shape is declared.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalsaRo.Core.NavigationEntities
{
    public class PremiumCertificateGetResponseDto
    {
        /// <summary>
        /// Typed as object, so it holds whatever JSON value arrives, and callers must check its
        /// runtime type.
        /// </summary>
        [JsonProperty("confirmationId")]
        public object ConfirmationId { get; set; }

        [JsonProperty("status")]
        public object Status { get; set; }

        [JsonProperty("resultInfoList")]
        public object ResultInfoList { get; set; }

        /// <summary>
        /// Ignore skips a null count on read and omits it on write; policies is handled the same
        /// way.
        /// </summary>
        [JsonProperty("count", NullValueHandling = NullValueHandling.Ignore)]
        public long? Count { get; set; }

        [JsonProperty("policies", NullValueHandling = NullValueHandling.Ignore)]
        public List<PremiumCertificatePolicyResponseDto> Policies { get; set; }

        [JsonProperty("agencyCode")]
        public object AgencyCode { get; set; }
    }
}
