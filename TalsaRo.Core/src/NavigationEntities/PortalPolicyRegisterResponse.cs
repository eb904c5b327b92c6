/*
 * Defines the policy-register response: a root holding status, a list of result entries and a list
 * of policy rows, with PortalResultInfoList also reused by the policy-information response.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class PortalPolicyRegisterItemResponseDto
    {
        /// <summary>
        /// PolicyNumber and PlanNumber are non-nullable ints, so a missing value reads as 0.
        /// </summary>
        public int PolicyNumber { get; set; }
        public string PlanName { get; set; }
        public string FullName { get; set; }
        public string Doc { get; set; }
        public string SumAssured { get; set; }
        public string PolicyTerm { get; set; }
        public string PaymentMode { get; set; }
        public string AgencyCode { get; set; }
        public string PremiumAmount { get; set; }
        public int PlanNumber { get; set; }
        public string PolicyStatus { get; set; }
        public string FirstUnpaid { get; set; }
        public string Context { get; set; }
    }

    public class PortalPolicyRegisterResponseDto
    {
        public string ConfirmationId { get; set; }
        public string Status { get; set; }
        public List<PortalResultInfoList> ResultInfoList { get; set; }
        public int Count { get; set; }
        public List<PortalPolicyRegisterItemResponseDto> PolicySearch { get; set; }
    }

    /// <summary>
    /// Despite its name, this holds one entry of type, code and description; the register response
    /// keeps a list of them, while the policy-information response keeps one.
    /// </summary>
    public class PortalResultInfoList
    {
        public string ResultType { get; set; }
        public string ResultCode { get; set; }
        public string ResultDesc { get; set; }
    }
}
