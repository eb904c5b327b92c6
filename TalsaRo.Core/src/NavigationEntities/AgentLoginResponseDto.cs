/*
 * Carries an agent login reply as plain settable properties: Status, ErrorCode and Message, a
 * ResultInfoList with Count, FirstLogin and LastAccessTime strings, ValidationStatus, IdamId,
 * Roles, Name, OtpReference and a SuperAdmin flag.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class AgentLoginResponseDto
    {
        public int Status { get; set; }
        public List<PortalResultInfoList> ResultInfoList { get; set; }
        public int Count { get; set; }
        public string FirstLogin { get; set; }
        public string LastAccessTime { get; set; }
        public string ValidationStatus { get; set; }
        public string IdamId { get; set; }
        public List<string> Roles { get; set; }
        public string Name { get; set; }
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public string OtpReference { get; set; }
        public bool SuperAdmin { get; set; }
    }
}
