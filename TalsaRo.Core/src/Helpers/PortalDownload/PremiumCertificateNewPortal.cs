using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// A policy's premium-paid certificate for a financial year ("2023-2024") from the new portal:
    /// the policy is looked up, the certificate made, and its PDF saved in the temporary folder.
    /// </summary>
    public class PremiumCertificateNewPortal : NewPortalClient
    {
        public const string CERTIFICATE_PATH = "/api/agent/premium-certificate";

        /// <summary>
        /// Returns the path of the saved PDF.
        /// </summary>
        public async Task<string> Download(string policyNo, string financialYear, string agencyCode, string token,
            CancellationToken cancellationToken, IProgress<ProgressRecord> progress)
        {
            Report(progress, 10, $"Searching Policy {policyNo}");
            var found = await SendAsync<PremiumCertificateGetResponseDto>(HttpMethod.Get, CERTIFICATE_PATH + "?policyNo=" + Uri.EscapeDataString(policyNo),
                null, token, cancellationToken);
            if (found?.Policies == null || !found.Policies.Any(x => x.PolicyNumber == policyNo))
            {
                throw new Exception($"Policy {policyNo} not found in Portal");
            }
            Report(progress, 40, "Generating Premium Certificate...");
            var certificate = await SendAsync<PremiumCertificatePostResponseDto>(HttpMethod.Post, CERTIFICATE_PATH,
                new { PolicyNumber = policyNo, FinancialYear = financialYear, AgencyCode = agencyCode }, token, cancellationToken);
            if (string.IsNullOrEmpty(certificate?.FileKey))
            {
                throw new Exception("Unable to generate Premium Certificate");
            }
            Report(progress, 70, "Downloading Premium Certificate...");
            var pdf = await SendForBytesAsync(HttpMethod.Get, CERTIFICATE_PATH + "/" + certificate.FileKey, null, token, cancellationToken);
            var path = Path.Combine(Path.GetTempPath(), $"PremiumCertificate_{policyNo}_{financialYear}.pdf");
            File.WriteAllBytes(path, pdf);
            Report(progress, 100, "Premium Certificate Downloaded");
            return path;
        }
    }
}
