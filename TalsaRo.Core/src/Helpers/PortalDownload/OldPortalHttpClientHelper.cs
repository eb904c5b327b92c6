using System;
using System.Net;
using System.Net.Http;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// A plain HTTP session with the old portal, keeping its cookies, for pages read without a
    /// browsing context.
    /// </summary>
    public class OldPortalHttpClientHelper
    {
        public OldPortalHttpClientHelper()
        {
            Client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies })
            {
                BaseAddress = new Uri(Constants.ServerUrl("https://customer.onlinelic.in/")),
                Timeout = TimeSpan.FromSeconds(60)
            };
        }

        public CookieContainer Cookies { get; } = new CookieContainer();

        public HttpClient Client { get; }
    }
}
