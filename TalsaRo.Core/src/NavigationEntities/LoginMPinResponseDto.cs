/*
 * Holds the reply to an MPIN login: status and result info list, tokens, roles, user name,
 * first-login and last-access details.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class LoginMPinResponseDto
    {
        public string ConfirmationId { get; set; }
        public string Status { get; set; }
        public List<PortalResultInfoList> ResultInfoList { get; set; }
        public string Token { get; set; }
        public string FirstLogin { get; set; }
        public string LastAccessTime { get; set; }
        public string ValidationStatus { get; set; }
        public string AccessToken { get; set; }
        public List<string> Roles { get; set; }
        public string Name { get; set; }
        public string Result { get; set; }
        public string Mpin { get; set; }
        /// <summary>
        /// Rememberme is a bool here, while LoginMPinInputDto carries it as the string Remmberme.
        /// </summary>
        public bool Rememberme { get; set; }
    }
}
