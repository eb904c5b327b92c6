/*
 * Looks up a registration on the remote API by posting the caller's input record. It returns the
 * injected REST client's result, typed as RegistrationApiResult.
 */
using TalsaRo.Core.Infrastructure.Rest;
using TalsaRo.Core.NavigationEntities;
using System.Threading.Tasks;
using System.Net.Http;

namespace TalsaRo.Core.RestApi.Registration
{
    public class RegistrationService : IRegistrationService
    {
        private readonly IRestClient _restClient;

        public RegistrationService(IRestClient restClient)
        {
            _restClient = restClient;
        }

        public Task<RegistrationApiResult> GetRegistrationAsyn(RegistrationInputRecord registrationInput)
        {
            // The URL is built from the fixed host in Constants on port 21021, then passed through
            // Constants.ServerUrl.
            string registrationUrl = Constants.ServerUrl($"http://{Constants.FIXED_IP}:21021/api/services/app/Registration/FindRegistrationBySystemId");
            // The task is returned without awaiting, so the caller observes the result and any
            // failure.
            return _restClient.MakeApiCall<RegistrationApiResult>(registrationUrl, HttpMethod.Post, registrationInput);
        }
    }
}
