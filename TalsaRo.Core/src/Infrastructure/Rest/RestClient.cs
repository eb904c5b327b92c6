/*
 * Sends one HTTP request and deserializes the JSON response body into TResult using the injected
 * MvvmCross JSON converter. Each call creates and disposes its own HttpClient with a 60-second
 * timeout.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MvvmCross;

namespace TalsaRo.Core.Infrastructure.Rest
{
    public class RestClient : IRestClient
    {
        readonly MvvmCross.Base.IMvxJsonConverter _jsonConverter;
        public RestClient(MvvmCross.Base.IMvxJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }

        public async Task<TResult> MakeApiCall<TResult>(string url, HttpMethod method, object data = null) where TResult : class
        {
            using (var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) })
            using (var request = new HttpRequestMessage() { RequestUri = new Uri(url), Method = method })
            {
                // Any method other than GET sends data serialized as UTF-8 JSON.
                if (method != HttpMethod.Get)
                {
                    var serializedData = _jsonConverter.SerializeObject(data);
                    request.Content = new StringContent(serializedData, Encoding.UTF8, "application/json");
                }

                HttpResponseMessage response = new HttpResponseMessage();
                try
                {
                    response = await httpClient.SendAsync(request).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Send failures, including timeouts, surface as a plain Exception that carries
                    // only the original message.
                    throw new Exception(ex.Message);
                }

                // The body is read and deserialized whatever the status code.
                var responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                return _jsonConverter.DeserializeObject<TResult>(responseBody);
            }
        }
    }
}
