using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// Reads from the new portal, page by page, the agency's policies whose first unpaid premium
    /// falls in a date range. The list has no premium paying term, so it is taken from the policy
    /// kept already (portal store, else register). The run is recorded on the agency.
    /// </summary>
    public class FupDownloadNewPortal : NewPortalClient
    {
        public const string POLICIES_PATH = "/api/agent/policies";
        private readonly IPortalPolicyService _portalPolicyService;
        private readonly IAgencyService _agencyService;
        private readonly IMiniPolicyService _miniPolicyService;
        private readonly List<PortalDataImportPolicyRecord> _policies = new List<PortalDataImportPolicyRecord>();

        public FupDownloadNewPortal(IPortalPolicyService portalPolicyService, IAgencyService agencyService, IMiniPolicyService miniPolicyService)
        {
            _portalPolicyService = portalPolicyService;
            _agencyService = agencyService;
            _miniPolicyService = miniPolicyService;
        }

        /// <summary>
        /// What has been read so far, also after a failure part way.
        /// </summary>
        public IList<PortalDataImportPolicyRecord> Policies => _policies;

        /// <summary>
        /// When the portal last accepted the token.
        /// </summary>
        public DateTime SuccessfulTokenUsedAt { get; private set; } = DateTime.MinValue;

        public async Task<IList<PortalDataImportPolicyRecord>> Download(DateTime fromDate, DateTime toDate, string agencyCode, string token,
            CancellationToken cancellationToken, IProgress<ProgressRecord> progress)
        {
            _policies.Clear();
            int page = 0, total;
            do
            {
                cancellationToken.ThrowIfCancellationRequested();
                page++;
                var result = await SendAsync<PortalPolicyRegisterResponseDto>(HttpMethod.Post, POLICIES_PATH, new
                {
                    AgencyCode = agencyCode,
                    FromDate = fromDate.ToString(Constants.DATEFORMAT, CultureInfo.InvariantCulture),
                    ToDate = toDate.ToString(Constants.DATEFORMAT, CultureInfo.InvariantCulture),
                    PageNo = page
                }, token, cancellationToken);
                SuccessfulTokenUsedAt = DateTime.Now;
                total = result?.Count ?? 0;
                var items = result?.PolicySearch ?? new List<PortalPolicyRegisterItemResponseDto>();
                foreach (var item in items)
                {
                    _policies.Add(ToRecord(item));
                }
                Report(progress, total == 0 ? 100 : _policies.Count * 100 / total, $"{_policies.Count} of {total} Policies downloaded");
                if (items.Count == 0)
                    break;
            } while (_policies.Count < total);

            var agency = _agencyService.FindByAgencyCode(agencyCode);
            if (agency != null)
            {
                agency.SuccessfulDownloadFrom = fromDate;
                agency.SuccessfulDownloadTo = toDate;
                agency.SuccessfulDownloadDate = DateTime.Now;
                agency.PagesDownloaded = page;
                agency.TotalPolicies = _policies.Count;
                _agencyService.Save(agency);
            }
            return _policies;
        }

        private PortalDataImportPolicyRecord ToRecord(PortalPolicyRegisterItemResponseDto item)
        {
            var policyNo = item.PolicyNumber.ToString();
            var record = new PortalDataImportPolicyRecord
            {
                PolicyNo = policyNo,
                HolderName = item.FullName,
                PrintName = item.FullName,
                Doc = PortalDownloadHelper.ToDate(item.Doc),
                PlanNo = item.PlanNumber.ToString(),
                PlanName = item.PlanName,
                Term = PortalDownloadHelper.ToInt(item.PolicyTerm),
                Mode = PortalDownloadHelper.String2Mode(item.PaymentMode),
                Sa = (long)PortalDownloadHelper.ToDecimal(item.SumAssured),
                Premium = PortalDownloadHelper.ToDecimal(item.PremiumAmount),
                Fup = PortalDownloadHelper.ToDate(item.FirstUnpaid),
                Status = PortalDownloadHelper.String2Status(item.PolicyStatus),
                StatusShortDesc = item.PolicyStatus,
                Agency = item.AgencyCode,
                Selected = true
            };
            var kept = _portalPolicyService.FindByPolicyNo(policyNo);
            record.Ppt = kept?.Ppt ?? _miniPolicyService.FindByPolicyNo(policyNo)?.Ppt ?? 0;
            return record;
        }
    }
}
