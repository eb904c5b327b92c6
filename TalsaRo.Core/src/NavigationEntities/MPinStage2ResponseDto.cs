/*
 * Holds the reply to the second MPIN step: status, result info list, count, mobile number, user
 * key, remember flag and result.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class MPinStage2ResponseDto
    {
        public string ConfirmationId { get; set; }
        public string Status { get; set; }
        public List<PortalResultInfoList> ResultInfoList { get; set; }
        public int Count { get; set; }
        public string MobileNumber { get; set; }
        public string UserKey { get; set; }
        public bool Remmberme { get; set; }
        public string Result { get; set; }
    }
}
