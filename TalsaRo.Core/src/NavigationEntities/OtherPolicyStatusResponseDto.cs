/*
 * Describes the reply to a policy status lookup: status fields, a single result info entry, a
 * count and one Policysearch holding the policy's details. Every Policysearch field is a string,
 * including dates, amounts and status, so callers must parse them before use.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class OtherPolicyStatusResponseDto
    {
        public string ConfirmationId { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// A single PortalResultInfoList here, where several other replies hold a list of them.
        /// </summary>
        public PortalResultInfoList ResultInfoList { get; set; }
        public int Count { get; set; }
        public Policysearch Policysearch { get; set; }
    }

    /// <summary>
    /// Flat string details of one policy as returned by the lookup.
    /// </summary>
    public class Policysearch
    {
        public string NameOfAssured { get; set; }
        public string Address { get; set; }
        public string Dob { get; set; }
        public string PlanName { get; set; }
        public string EmailId { get; set; }
        public string MobileNo { get; set; }
        public string PolicyNo { get; set; }
        public string InstallmentPremium { get; set; }
        public string SumAssured { get; set; }
        public string PolicyStatus { get; set; }
        public string CommencementDate { get; set; }
        public string PremiumMode { get; set; }
        public string MaturityDate { get; set; }
        public string PremiumPayingTerm { get; set; }
        public string BranchDetails { get; set; }
        public string AgentDetails { get; set; }
        public string FupDate { get; set; }
        public string AadharNo { get; set; }
        public string PanNo { get; set; }
        public string NachStatus { get; set; }
        public string Gender { get; set; }
    }
}
