/*
 * Carries an MPIN login request: the MPIN, a Remmberme string, mobile number, app and device ids
 * and a user key.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class LoginMPinInputDto
    {
        public string Mpin { get; set; }
        public string Remmberme { get; set; }
        public string MobileNumber { get; set; }
        public string AppId { get; set; }
        public string DeviceId { get; set; }
        public string UserKey { get; set; }
    }
}
