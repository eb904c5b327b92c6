using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// One policy's details from the new portal: Download for a policy of the logged-in agent,
    /// DownloadOthers for any policy (the shorter view the portal gives of other agents' policies).
    /// </summary>
    public class NewPolicyDownloadNewPortal : NewPortalClient
    {
        public const string POLICY_PATH = "/api/agent/policy";
        public const string OTHER_POLICY_PATH = "/api/agent/other-policy";

        public async Task<PortalDataImportPolicyRecord> Download(string policyNo, string token, CancellationToken cancellationToken, IProgress<ProgressRecord> progress)
        {
            Report(progress, 10, $"Downloading Policy {policyNo}");
            var result = await SendAsync<PortalPolicyInfoResponseDto>(HttpMethod.Post, POLICY_PATH, new PolicyStatusInputDto { PolicyNo = policyNo }, token, cancellationToken);
            Report(progress, 100, $"Downloaded Policy {policyNo}");
            var p = result?.Policy;
            if (p == null)
                return null;
            var nominee = result.Nominees?.FirstOrDefault();
            var record = new PortalDataImportPolicyRecord
            {
                PolicyNo = p.PolicyNumber ?? policyNo,
                HolderName = result.Person?.FullName ?? p.NameOfAssured,
                Dob = PortalDownloadHelper.ToDate(result.Person?.BirthDate ?? p.Dob),
                Age = PortalDownloadHelper.ToInt(result.Person?.Age),
                Doc = PortalDownloadHelper.ToDate(p.CommenceDate),
                Sa = (long)PortalDownloadHelper.ToDecimal(p.SumAssured),
                PlanNo = p.Plan,
                PlanName = p.PlanName,
                Term = PortalDownloadHelper.ToInt(p.PolicyTerm),
                Ppt = p.PremiumPayingTerm ?? 0,
                Mode = PortalDownloadHelper.String2Mode(p.Mode),
                Premium = PortalDownloadHelper.ToDecimal(p.Premium),
                Fup = PortalDownloadHelper.ToDate(p.FirstUnpaidPremiumDate),
                Branch = p.ServicingBranch,
                Agency = p.AgencyCode,
                Status = PortalDownloadHelper.String2Status(p.PolicyStatus),
                StatusShortDesc = p.StatusShortDesc ?? p.PolicyStatus,
                Add1 = result.Address?.Address1,
                Add2 = result.Address?.Address2,
                Add3 = result.Address?.Address3,
                Zip = result.Address?.Pin?.ToString(),
                FundType = p.FundType,
                NoOfUnits = PortalDownloadHelper.ToDecimal(p.NoOfUnits),
                Bonus = p.BonusInfo?.TotalRevBonus ?? 0,
                InterimBonus = p.BonusInfo?.TotalInterimBonus ?? 0,
                Fab = p.BonusInfo?.TotalFAB ?? 0,
                Ga = p.BonusInfo?.TotalGuaranty ?? 0,
                La = p.BonusInfo?.TotalLoyalty ?? 0,
                Nominee = nominee?.NomineeName,
                NomineeAge = nominee?.NomineeAge ?? 0,
                NomineeRelationship = nominee?.NomineeRelation,
                NomineeShare = nominee?.NomineeShare ?? 0,
                LastPayment = PortalDownloadHelper.ToDate(p.DateOfLastPayment),
                MaturityDate = PortalDownloadHelper.ToDate(p.DateOfMaturity),
                EmailId = result.Person?.ProfileEmail,
                MobileNo = result.Person?.ProfileMobileNo,
                Selected = true
            };
            record.PrintName = record.HolderName;
            return record;
        }

        /// <summary>
        /// The portal gives the plan as "number name" and the address as one line (kept in Add1);
        /// the term is worked out from the commencement and maturity dates.
        /// </summary>
        public async Task<PortalDataImportPolicyRecord> DownloadOthers(string policyNo, string token, CancellationToken cancellationToken, IProgress<ProgressRecord> progress)
        {
            Report(progress, 10, $"Downloading Policy {policyNo}");
            var result = await SendAsync<OtherPolicyStatusResponseDto>(HttpMethod.Post, OTHER_POLICY_PATH, new PolicyStatusInputDto { PolicyNo = policyNo }, token, cancellationToken);
            Report(progress, 100, $"Downloaded Policy {policyNo}");
            var p = result?.Policysearch;
            if (p == null)
                return null;
            var record = new PortalDataImportPolicyRecord
            {
                PolicyNo = p.PolicyNo ?? policyNo,
                HolderName = p.NameOfAssured,
                PrintName = p.NameOfAssured,
                Dob = PortalDownloadHelper.ToDate(p.Dob),
                Doc = PortalDownloadHelper.ToDate(p.CommencementDate),
                Sa = (long)PortalDownloadHelper.ToDecimal(p.SumAssured),
                PlanNo = Regex.Match(p.PlanName ?? string.Empty, @"^\s*(\d+)").Groups[1].Value,
                PlanName = p.PlanName,
                Ppt = PortalDownloadHelper.ToInt(p.PremiumPayingTerm),
                Mode = PortalDownloadHelper.String2Mode(p.PremiumMode),
                Premium = PortalDownloadHelper.ToDecimal(p.InstallmentPremium),
                Fup = PortalDownloadHelper.ToDate(p.FupDate),
                Branch = p.BranchDetails,
                Agency = p.AgentDetails,
                Status = PortalDownloadHelper.String2Status(p.PolicyStatus),
                StatusShortDesc = p.PolicyStatus,
                Add1 = p.Address,
                MaturityDate = PortalDownloadHelper.ToDate(p.MaturityDate),
                EmailId = p.EmailId,
                MobileNo = p.MobileNo,
                Selected = true
            };
            if (record.Doc > DateTime.MinValue && record.MaturityDate > record.Doc)
                record.Term = record.MaturityDate.Year - record.Doc.Year;
            return record;
        }
    }
}
