using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// Base of the new portal's clients: JSON requests to PORTAL_URL (moved by Constants.ServerUrl)
    /// over one HttpClient, with the agent's token as a bearer token. A 4xx reply carries a
    /// PortalErrorResponse and is thrown as the exception that <c>fail</c> makes of its message
    /// (by default InvalidTokenException for 401); any other failure as a plain Exception.
    /// </summary>
    public abstract class NewPortalClient : IDisposable
    {
        /// <summary>
        /// The new portal's API; its real address is not in the app, so this is a placeholder.
        /// </summary>
        public const string PORTAL_URL = "https://agentportal.example";

        protected readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        protected async Task<T> SendAsync<T>(HttpMethod method, string path, object body, string token, CancellationToken cancellationToken,
            Func<string, Exception> fail = null)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(await SendForBytesAsync(method, path, body, token, cancellationToken, fail)));
        }

        protected async Task<byte[]> SendForBytesAsync(HttpMethod method, string path, object body, string token, CancellationToken cancellationToken,
            Func<string, Exception> fail = null)
        {
            using (var request = new HttpRequestMessage(method, Constants.ServerUrl(PORTAL_URL + path)))
            {
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                if (!string.IsNullOrEmpty(token))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using (var response = await _client.SendAsync(request, cancellationToken))
                {
                    var bytes = await response.Content.ReadAsByteArrayAsync();
                    if (response.IsSuccessStatusCode)
                        return bytes;
                    PortalErrorResponse error = null;
                    try { error = JsonConvert.DeserializeObject<PortalErrorResponse>(Encoding.UTF8.GetString(bytes)); } catch (JsonException) { }
                    var message = error?.Message ?? error?.Error ?? $"Portal error {(int)response.StatusCode}";
                    var status = (int)response.StatusCode;
                    if (status >= 400 && status < 500 && (fail != null || status == 401))
                        throw (fail ?? (m => new Exceptions.InvalidTokenException(m)))(message);
                    throw new Exception(message);
                }
            }
        }

        protected static void Report(IProgress<ProgressRecord> progress, int percentage, string text)
        {
            progress?.Report(new ProgressRecord { Percentage = percentage, DisplayText = text });
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
