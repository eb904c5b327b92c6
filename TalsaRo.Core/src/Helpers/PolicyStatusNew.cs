/*
 * Logs each agency into the portal in turn through one AngleSharp browsing context. The context
 * keeps cookies, so session state carries across requests. Progress reports from the login step
 * are routed to ReportProgress.
 */
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Io;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaRo.Core.Helpers
{
    public class PolicyStatusNew
    {
        private async Task DownloadNormal(IList<Agency> lstAgency, IList<PortalDataImportPolicyRecord> policies, bool imageOnly, CancellationToken token)
        {
            var cookieProvider = new ImprovedMemoryCookieProvider();
            // WithDefaultCookies gives the context a cookie store, so cookies set by one response
            // are sent on later requests.
            IConfiguration config = Configuration.Default.WithDefaultLoader().WithDefaultCookies();

            // Provide a shared browsing context, AngleSharp handles the rest
            IBrowsingContext context = BrowsingContext.New(config);

            // Create a default document loader for the context
            DefaultDocumentLoader loader = new DefaultDocumentLoader(context, null);

            // Progress<T> captures the current synchronization context when it is created and
            // posts each report there.
            var progress = new Progress<string>(ReportProgress);

            foreach (Agency objAgency in lstAgency)
            {
                // Each login is awaited before the next begins. Every agency uses the same context
                // and therefore the same cookie store.
                await Login.LoginToPortal(context, objAgency.UserName, objAgency.Password, progress);
            }
        }
        private void ReportProgress(string s)
        {

        }
    }
}
