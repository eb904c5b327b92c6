/*
 * Logs into a web portal through an AngleSharp browsing context, works out the agent type from the
 * URL reached after login, follows that type's policy status link, downloads policy images as
 * base64 strings and posts them as JSON to an OCR endpoint that returns OcrPolicy objects.
 * DownloadPoliciesAndOcrAsync logs in once and reuses that context for every policy, while
 * DownloadPolicyImageAsync logs in again on each call. The agent type chooses both the CSS
 * selector for the status link and whether PortalNormal or PortalCLIA downloads the image. Only
 * General and Clia accounts can download; any other type ends in an exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Io;

using TalsaRo.Core.Services;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers
{
    public static class PortalManager
    {
        /// <summary>
        /// Returns one OcrPolicy per policy whose download and OCR both succeeded, in input order,
        /// so the result can be shorter than the input. An empty policies list still logs in and
        /// returns an empty list.
        /// </summary>
        public static async Task<IList<OcrPolicy>> DownloadPoliciesAndOcrAsync(IList<string> policies
            , string username
            , string password
            , string systemId
            , string registrationKey
            , CancellationToken token
            , IProgress<ProgressRecord> progress)
        {
            var result = new List<OcrPolicy>();

            // Setup the configuration to support document loading
            var requesters = new ImprovedMemoryCookieProvider();
            // Cookie support lets cookies set during login be sent on the context's later
            // navigations, which use this same context.
            var config = Configuration.Default.WithDefaultLoader().WithDefaultCookies();

            // Create a new context for evaluating webpages with the given config
            var context = BrowsingContext.New(config);

            // The download helpers receive this loader together with the context.
            var loader = new DefaultDocumentLoader(context, null);

            // Loaing and checking user name,passowrd.
            if (await Login.LoginToPortal(context, username, password, progress))
            {
                // The agent type comes only from the active URL after login (see GetAgentType),
                // not from any field on the page.
                var agencyType = GetAgentType(context.Active.Url);

                // Load Policy status page
                var link = await GotoPolicyStatusPage(context, agencyType);

                // The link check runs before the agent type check. A Merchant account whose link
                // is found still fails on the next line, and a missing link of any type reports
                // this page error first.
                if (link == null) throw new Exception("Unable to load Policy Status Page");
                if (agencyType != AgencyType.General && agencyType != AgencyType.Clia) throw new Exception(string.Format("Policy download is not supported for agent type {0}", agencyType));

                foreach (var policyCode in policies)
                {
                    try
                    {
                        // Navigating at the start of each iteration puts the context back on the
                        // status page, so each policy starts from the same page wherever the
                        // previous download ended.
                        await link.NavigateAsync();

                        var imageBase64 = string.Empty;

                        if (agencyType == AgencyType.General)
                        {
                            //build url for portal view policy status page and post
                            imageBase64 = await PortalNormal.DownloadPolicyImage(context, loader, policyCode, token, progress);
                        }
                        else if (agencyType == AgencyType.Clia)
                        {
                            imageBase64 = await PortalCLIA.DownloadPolicyImage(context, loader, policyCode, token, progress);
                        }

                        //send to cloud for ocr
                        var policy = await OcrAsync(imageBase64
                                                     , systemId
                                                     , registrationKey
                                                     , token
                                                     , progress);

                        result.Add(policy);
                    }
                    catch
                    {
                        // Any failure for one policy is swallowed and the loop moves on. Only when
                        // cancellation was requested does this rethrow, as
                        // OperationCanceledException, which ends the whole batch and discards the
                        // results gathered so far.
                        token.ThrowIfCancellationRequested();
                        continue;
                    }
                }
            }
            else
            {
                throw new Exception("Unable to login to LIC Portal");
            }

            return result;
        }

        /// <summary>
        /// Returns the raw base64 image of one policy without OCR. It builds its own context and
        /// logs in on every call, so it shares no session with other calls.
        /// </summary>
        public static async Task<string> DownloadPolicyImageAsync(string policyNo
                                                        , string username
                                                        , string password
                                                        , CancellationToken token
                                                        , IProgress<ProgressRecord> progress)
        {
            // Setup the configuration to support document loading
            var requesters = new ImprovedMemoryCookieProvider();
            var config = Configuration.Default.WithDefaultLoader().WithDefaultCookies();

            // Create a new context for evaluating webpages with the given config
            var context = BrowsingContext.New(config);

            var loader = new DefaultDocumentLoader(context, null);

            // Loaing and checking user name,passowrd.
            if (await Login.LoginToPortal(context, username, password, progress))
            {
                var agencyType = GetAgentType(context.Active.Url);

                // Load Policy status page
                var link = await GotoPolicyStatusPage(context, agencyType);

                if (link == null) throw new Exception("Unable to load Policy Status Page");
                if (agencyType != AgencyType.General && agencyType != AgencyType.Clia) throw new Exception(string.Format("Policy download is not supported for agent type {0}", agencyType));

                var imageBase64 = string.Empty;

                await link.NavigateAsync();

                if (agencyType == AgencyType.General)
                {
                    //build url for portal view policy status page and post
                    imageBase64 = await PortalNormal.DownloadPolicyImage(context, loader, policyNo, token, progress);
                }
                else if (agencyType == AgencyType.Clia)
                {
                    imageBase64 = await PortalCLIA.DownloadPolicyImage(context, loader, policyNo, token, progress);
                }

                return imageBase64;
            }
            else
            {
                throw new Exception("Unable to login to LIC Portal");
            }
        }

        /// <summary>
        /// Chains a fresh login and download with OCR. Unlike the batch method, any failure here
        /// reaches the caller instead of being skipped.
        /// </summary>
        public static async Task<OcrPolicy> DownloadPolicyAndOcrAsync(string policyNo
                                                        , string username
                                                        , string password
                                                        , string systemId
                                                        , string registrationKey
                                                        , CancellationToken token
                                                        , IProgress<ProgressRecord> progress)
        {
            var imageBase64 = await PortalManager.DownloadPolicyImageAsync(policyNo
                                                                            , username
                                                                            , password
                                                                            , token
                                                                            , progress);

            var result = await PortalManager.OcrAsync(imageBase64, systemId, registrationKey, token, progress);

            return result;
        }

        public static async Task<OcrPolicy> OcrAsync(string imageBase64
                                                    , string systemId
                                                    , string registrationKey
                                                    , CancellationToken token
                                                    , IProgress<ProgressRecord> progress)
        {
            // Removes a PNG data URI prefix, so "data:image/png;base64,abc123" becomes "abc123". A
            // string without that exact prefix, such as a JPEG data URI, is sent unchanged.
            var base64 = imageBase64.Replace("data:image/png;base64,", string.Empty);

            // The property names of the anonymous object become the JSON keys:
            // {"base64":...,"systemId":...,"registrationKey":...}.
            var data = new { base64, systemId, registrationKey };

            progress.Report(new ProgressRecord { DisplayText = "Converting Policy Image to text", Percentage = 10 });
            var serializedObject = JsonConvert.SerializeObject(data);

            // A non-success response throws from DownloadAsync, so deserialization runs only on a
            // successful body.
            var result = await DownloadAsync(Constants.ServerUrl($"http://{Constants.FIXED_IP}/api/ocr/policy"), serializedObject, token);

            // A body of JSON null yields a null policy, which the batch method would add to its
            // result as is.
            var policy = JsonConvert.DeserializeObject<OcrPolicy>(result);

            return policy;
        }

        /// <summary>
        /// The checks run in order: "/CLIA/" first, then "/MERCHANT/", and General otherwise.
        /// Contains is case-sensitive, so ".../clia/..." falls through to General, as does any
        /// landing URL with neither segment.
        /// </summary>
        private static AgencyType GetAgentType(string url)
        {
            if (url.Contains("/CLIA/"))
            {
                return AgencyType.Clia;
            }
            else if (url.Contains("/MERCHANT/"))
            {
                return AgencyType.Merchant;
            }
            else
            {
                return AgencyType.General;
            }
        }

        /// <summary>
        /// Posts the JSON string with an Accept header for JSON and returns the response body as a
        /// string on success.
        /// </summary>
        private static async Task<string> DownloadAsync(string url, string serialzedObject, CancellationToken token)
        {
            var result = string.Empty;
            {
                var data = new StringContent(serialzedObject, Encoding.UTF8, "application/json");

                var client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var response = await client.PostAsync(url, data, token);
                // On failure, the message comes from the error body: exceptionMessage if it is not
                // blank, otherwise message, otherwise a fixed text. For example,
                // {"message":"Invalid key"} throws "Invalid key".
                if (!response.IsSuccessStatusCode)
                {
                    var message = response.Content.ReadAsStringAsync().Result;

                    // An empty body deserializes to null, and the null-conditional checks below
                    // then choose the fixed text. A body that is not JSON makes this call throw a
                    // JSON parse error instead.
                    var errorRecord = JsonConvert.DeserializeObject<DownloadErrorRecord>(message);

                    var e = string.Empty;

                    if (string.IsNullOrWhiteSpace(errorRecord?.exceptionMessage))
                    {
                        if (string.IsNullOrWhiteSpace(errorRecord?.message))
                        {
                            e = "Error Downloading. Pl try later...";
                        }
                        else
                        {
                            e = errorRecord.message;
                        }
                    }
                    else
                    {
                        e = errorRecord.exceptionMessage;
                    }

                    throw new Exception(e);
                }

                result = response.Content.ReadAsStringAsync().Result;
            }

            return result;
        }

        /// <summary>
        /// Finds the status link by a fixed CSS path in the active document and returns null when
        /// the page layout does not match. General and Merchant differ only in the last row index
        /// of the menu table, 7 against 1. The Clia fallback picks row 5 and does not pin the outer
        /// row index. The Merchant link can be found here, but both download methods reject
        /// Merchant afterwards.
        /// </summary>
        private static async Task<IHtmlAnchorElement> GotoPolicyStatusPage(IBrowsingContext context, AgencyType agencyType)
        {
            IHtmlAnchorElement link = null;

            if (agencyType == AgencyType.General)
            {
                link = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr:nth-child(1) > td > div > span > div > table > tbody > tr:nth-child(7) > td > a");
            }
            else if (agencyType == AgencyType.Merchant)
            {
                link = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr:nth-child(1) > td > div > span > div > table > tbody > tr:nth-child(1) > td > a");
            }
            else
            {
                //From portletdefault.jsp
                link = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr > td > div > span > div > table > tbody > tr:nth-child(5) > td > a");
            }

            return link;
        }
    }
}
