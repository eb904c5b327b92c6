/*
 * Declares async downloads from a caller-given url for policy status, surrender, loan, revival,
 * vested bonus and premium statement results. Each download takes a PolicyStatusRecord, except the
 * premium statement, which takes a PremiumStatementRecord.
 */
using TalsaRo.Core.NavigationEntities;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaRo.Core.Services
{
    public interface IPolicyStatusService
    {
        /// <summary>
        /// The CancellationTokenSource parameter defaults to null, so callers may start a download
        /// without supplying one.
        /// </summary>
        Task<PolicyStatusResultRecord> DownloadPolicyStatusAsync(string url, PolicyStatusRecord policyStatus,
            CancellationTokenSource token = null);

        Task<SurrenderResultRecord> DownloadSurrenderAsync(string url, PolicyStatusRecord policyStatus,
            CancellationTokenSource token = null);

        Task<LoanResultRecord> DownloadLoanAsync(string url, PolicyStatusRecord policyStatus,
            CancellationTokenSource token = null);

        Task<RevivalResultRecord> DownloadRevivalAsync(string url, PolicyStatusRecord policyStatus,
            CancellationTokenSource token = null);

        Task<VestedBonusResultRecord> DownloadVestedBonusAsync(string url, PolicyStatusRecord policyStatus,
            CancellationTokenSource token = null);

        Task<PolicyStatusResultRecord> DownloadPremiumStatementAsync(string url, PremiumStatementRecord premiumStatement,
            CancellationTokenSource token = null);

        /// <summary>
        /// CancelCurrent takes no argument, while Cancel takes a specific CancellationTokenSource,
        /// such as one a caller passed to a download.
        /// </summary>
        void CancelCurrent();
        void Cancel(CancellationTokenSource token);
    }
}
