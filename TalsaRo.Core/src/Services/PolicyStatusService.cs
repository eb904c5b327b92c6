/*
 * Posts policy-status and premium-statement requests as JSON to a caller-supplied URL and turns
 * the JSON reply into typed result records. Each public Download method hands its record to a
 * private helper. The helper serialises the record, sends an HTTP POST that accepts JSON, and
 * either returns the raw body or throws an Exception built from the server's error record. The
 * public method then deserialises that body into its own result type. The cancellation source of
 * the latest request is kept in a shared field, so CancelCurrent can stop it.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Entities;
using MvvmCross.Base;
using MvvmCross.Plugin.PhoneCall;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services
{
    public class PolicyStatusService: IPolicyStatusService
    {
        /// <summary>
        /// Cancellation source of the most recently started request. Each helper overwrites it, so
        /// when calls overlap only the last one can be reached through CancelCurrent.
        /// </summary>
        private CancellationTokenSource _currentToken;
        private IMvxJsonConverter _jsonConverter;

        public PolicyStatusService(IMvxJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }

        /// <summary>
        /// These five PolicyStatusRecord methods share DownloadAsync and differ only in the record
        /// type the reply body is deserialised into. A failed HTTP status reaches the caller as the
        /// Exception thrown there.
        /// </summary>
        public async Task<PolicyStatusResultRecord> DownloadPolicyStatusAsync(string url, PolicyStatusRecord policyStatus, CancellationTokenSource token = null)
        {
            string result = await DownloadAsync(url, policyStatus, token);
            return _jsonConverter.DeserializeObject<PolicyStatusResultRecord>(result);
        }

        public async Task<SurrenderResultRecord> DownloadSurrenderAsync(string url, PolicyStatusRecord policyStatus, CancellationTokenSource token = null)
        {
            string result = await DownloadAsync(url, policyStatus, token);
            return _jsonConverter.DeserializeObject<SurrenderResultRecord>(result);
        }

        public async Task<LoanResultRecord> DownloadLoanAsync(string url, PolicyStatusRecord policyStatus, CancellationTokenSource token = null)
        {
            string result = await DownloadAsync(url, policyStatus, token);
            return _jsonConverter.DeserializeObject<LoanResultRecord>(result);
        }

        public async Task<RevivalResultRecord> DownloadRevivalAsync(string url, PolicyStatusRecord policyStatus, CancellationTokenSource token = null)
        {
            string result = await DownloadAsync(url, policyStatus, token);
            return _jsonConverter.DeserializeObject<RevivalResultRecord>(result);
        }

        public async Task<VestedBonusResultRecord> DownloadVestedBonusAsync(string url, PolicyStatusRecord policyStatus, CancellationTokenSource token = null)
        {
            string result = await DownloadAsync(url, policyStatus, token);
            return _jsonConverter.DeserializeObject<VestedBonusResultRecord>(result);
        }

        /// <summary>
        /// Sends the request through the premium-statement helper but reads the reply as a
        /// PolicyStatusResultRecord, the same shape DownloadPolicyStatusAsync returns.
        /// </summary>
        public async Task<PolicyStatusResultRecord> DownloadPremiumStatementAsync(string url, PremiumStatementRecord premiumStatement, CancellationTokenSource token = null)
        {
            string result = await DownloadStatementAsync(url, premiumStatement, token);
            return _jsonConverter.DeserializeObject<PolicyStatusResultRecord>(result);
        }

        /// <summary>
        /// Does the POST and the deserialisation in one step. On a failed status it throws with
        /// exceptionMessage alone, without the message and fixed-text fallbacks that DownloadAsync
        /// applies.
        /// </summary>
        private async Task<PolicyStatusResultRecord> DiscontinuedDownloadAsync(string url, PolicyStatusRecord policyStatus, CancellationTokenSource token = null)
        {
            PolicyStatusResultRecord result = null;
            // A null token gets a fresh source, which is still stored so that CancelCurrent can
            // reach it.
            _currentToken = token ?? new CancellationTokenSource();
            string policyStatusString = _jsonConverter.SerializeObject(policyStatus);
            StringContent content = new StringContent(policyStatusString, Encoding.UTF8, "application/json");

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            HttpResponseMessage response = await httpClient.PostAsync(url, content, _currentToken.Token);

            if (response.IsSuccessStatusCode == false)
            {
                string resultMsg = response.Content.ReadAsStringAsync().Result;
                DownloadErrorRecord errorResult = _jsonConverter.DeserializeObject<DownloadErrorRecord>(resultMsg);
                throw new Exception(errorResult.exceptionMessage);
            }

            string jsonResult = response.Content.ReadAsStringAsync().Result;
            result = _jsonConverter.DeserializeObject<PolicyStatusResultRecord>(jsonResult);

            return result;
        }

        public void CancelCurrent()
        {
            // Before any download has started there is no stored source, so the call does nothing.
            if (_currentToken != null)
            {
                _currentToken.Cancel();
            }
        }

        /// <summary>
        /// With a null argument this falls back to the stored source, so Cancel(null) acts like
        /// CancelCurrent. Otherwise only the given source is cancelled and the stored one is left
        /// as it is.
        /// </summary>
        public void Cancel(CancellationTokenSource token)
        {
            if (token == null)
            {
                this.CancelCurrent();
                return;
            }

            token.Cancel();
        }

        /// <summary>
        /// Returns the raw reply body for the public methods to deserialise. The stored source is
        /// replaced before the POST, so CancelCurrent called while this call awaits the response
        /// cancels this request.
        /// </summary>
        private async Task<string> DownloadAsync(string url, PolicyStatusRecord policyStatus, CancellationTokenSource token = null)
        {
            string result = string.Empty;
            _currentToken = token ?? new CancellationTokenSource(); 
            string policyStatusString = _jsonConverter.SerializeObject(policyStatus);
            StringContent content = new StringContent(policyStatusString, Encoding.UTF8, "application/json");

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // The token passed here belongs to the source that was just stored, so cancelling that
            // source aborts the POST.
            HttpResponseMessage response = await httpClient.PostAsync(url, content, _currentToken.Token);

            if (response.IsSuccessStatusCode == false)
            {
                // On a failed status the body is expected to hold a DownloadErrorRecord, and its
                // text becomes the thrown message.
                string resultMsg = response.Content.ReadAsStringAsync().Result;
                DownloadErrorRecord errorResult = _jsonConverter.DeserializeObject<DownloadErrorRecord>(resultMsg);

                string value = string.Empty;

                // Picks the error text in priority order: exceptionMessage, then message, then the
                // fixed fallback. Example: a blank exceptionMessage with message "Policy not
                // found" throws Exception("Policy not found").
                if (string.IsNullOrWhiteSpace(errorResult.exceptionMessage))
                {
                    if (string.IsNullOrWhiteSpace(errorResult.message))
                    {
                        value = "Error Downloading. Pl try later...";
                    }
                    else
                    {
                        value = errorResult.message;
                    }
                }
                else
                {
                    value = errorResult.exceptionMessage;
                }

                throw new Exception(value);
            }

            // Only a success status reaches this point, and the body is returned without parsing.
            result = response.Content.ReadAsStringAsync().Result;

            return result;
        }


        /// <summary>
        /// Same flow and error-text priority as DownloadAsync, but the request body is a serialised
        /// PremiumStatementRecord.
        /// </summary>
        private async Task<string> DownloadStatementAsync(string url, PremiumStatementRecord policyStatus, CancellationTokenSource token = null)
        {
            string result = string.Empty;
            _currentToken = token ?? new CancellationTokenSource();
            string policyStatusString = _jsonConverter.SerializeObject(policyStatus);
            StringContent content = new StringContent(policyStatusString, Encoding.UTF8, "application/json");

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            HttpResponseMessage response = await httpClient.PostAsync(url, content, _currentToken.Token);

            if (response.IsSuccessStatusCode == false)
            {
                string resultMsg = response.Content.ReadAsStringAsync().Result;
                DownloadErrorRecord errorResult = _jsonConverter.DeserializeObject<DownloadErrorRecord>(resultMsg);

                string value = string.Empty;

                if (string.IsNullOrWhiteSpace(errorResult.exceptionMessage))
                {
                    if (string.IsNullOrWhiteSpace(errorResult.message))
                    {
                        value = "Error Downloading. Pl try later...";
                    }
                    else
                    {
                        value = errorResult.message;
                    }
                }
                else
                {
                    value = errorResult.exceptionMessage;
                }

                throw new Exception(value);
            }

            result = response.Content.ReadAsStringAsync().Result;

            return result;
        }
    }
}
