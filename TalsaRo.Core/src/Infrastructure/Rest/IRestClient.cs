/*
 * Sends one HTTP request to url with the given method and optional data, returning a
 * reference-type TResult.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace TalsaRo.Core.Infrastructure.Rest
{
    public interface IRestClient
    {
        Task<TResult> MakeApiCall<TResult>(string url, HttpMethod method, object data = null) where TResult : class;
    }
}
