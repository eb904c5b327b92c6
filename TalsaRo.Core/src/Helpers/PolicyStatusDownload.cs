using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Io;

namespace TalsaRo.Core.Helpers
{
    public static class PolicyStatusDownload
    {
        private static AngleSharp.Io.IDocumentLoader _loader;

        public async static Task<IList<String>> Download(IBrowsingContext context, IList<String> policies, IProgress<String> progress)
        {
            var result = new List<string>();
            var type = GetAgentType(context.Active.Url);
            if (type == AgencyType.General)
            {
                // The casts work because both helpers build and return a List. A Merchant agent
                // matches neither branch and gets an empty list.
                result = (List<string>) await DownloadForNormal(context, policies, progress);
            }
            else if (type == AgencyType.Clia)
            {
                result =(List<string>) await DownloadForClia(context, policies, progress);
            }
            return result;
        }

        private async static Task<IList<String>> DownloadForNormal(IBrowsingContext context, IList<String> policies, IProgress<String> progress)
        {
            var result = new List<string>();
            var link = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr:nth-child(1) > td > div > span > div > table > tbody > tr:nth-child(7) > td > a");
            if (link != null)
            {
                progress.Report("Policy Status Link Found");
                int index = 0;
                var loader = new DefaultDocumentLoader(context);
                foreach (var policy in policies)
                {
                    index ++;
                    // Following the status link again before each policy brings the lookup form
                    // back on the active page. The previous policy's pages replace it, so without
                    // this only the first policy would find the form.
                    if (link != null) await link.NavigateAsync();
                    var doc = await DownloadImage(context, loader,policy, progress);
                    if (!string.IsNullOrWhiteSpace(doc))
                    {
                        result.Add(doc);
                        // The index counts every policy tried, including skipped ones. With five
                        // policies where the second fails, the reports read 1/5, 3/5, 4/5, 5/5.
                        progress.Report(String.Format("{0} - Status Download Successful {1}/{2}", DateTime.Now.ToString(), index, policies.Count()));  
                    }
                }
                  
            }
            return result;
        }

        private async static Task<IList<String>> DownloadForClia(IBrowsingContext context, IList<String> policies, IProgress<String> progress)
        {
            var result = new List<string>();
            var link = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr > td > div > span > div > table > tbody > tr:nth-child(5) > td > a");
            if (link != null)
            {
                progress.Report("Policy Status Link Found");
                int index = 0;
                var loader = new DefaultDocumentLoader(context);
                foreach (var policy in policies)
                {
                    index ++;
                    if (link != null) await link.NavigateAsync();
                    var doc = await DownloadImageForClia(context, loader, policy, progress);
                    if (!string.IsNullOrWhiteSpace(doc))
                    {
                        result.Add(doc);
                        progress.Report(String.Format("{0} - Status Download Successful {1}/{2}", DateTime.Now.ToString(), index, policies.Count()));  
                    }
                }
            }
            return result;
        }

        private static AgencyType GetAgentType(string url)
        {
            // The URL is matched by substring, and "/CLIA/" is tested first. Any URL with neither
            // marker counts as a General agent.
            if (url.Contains("/CLIA/"))
            {
                return AgencyType.Clia;
            }
            else if (url.Contains("/MERCHANT/"))
            {
                return AgencyType.Merchant;
            }

            return AgencyType.General;

        }

        private async static Task<String> DownloadImage(IBrowsingContext context, AngleSharp.Io.IDocumentLoader loader, String policyno, IProgress<String> progress)
        {
            var doc = String.Empty;
            // The field name carries the portlet prefix and is matched case-insensitively. A
            // missing form means no document for this policy, and the loop moves on.
            var details = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "PolicyLookupportlet_51_1{actionForm.policyNo}", policyno } };
            var navigation = context.Active.QuerySelector<IHtmlFormElement>("#PolicyLookupportlet_51_1polInputForm");

            if (navigation != null) await navigation.SubmitAsync(details);
            else return doc;

            var cookie = context.Active.Cookie.ToString();
            // Only the "JSESSIONID=" prefix is stripped. The rest of the cookie text goes into the
            // path as the ;jsessionid= segment of the next two requests.
            cookie = cookie.Replace("JSESSIONID=", string.Empty);
            var url = Constants.ServerUrl(String.Format("https://customer.onlinelic.in/LICEPS/appmanager/PolicyLookup/PolicyLookupHome;jsessionid={0}?policyNo={1}", cookie, policyno));
            await context.OpenAsync(url);

            // The cookie is read again because the previous page may have issued a new session id.
            cookie = context.Active.Cookie.ToString();
            cookie = cookie.Replace("JSESSIONID=", string.Empty);
            url = Constants.ServerUrl(String.Format("https://customer.onlinelic.in/LICEPS/portlets/util/polView/getPolData.do;jsessionid={0}?polNo={1}", cookie, policyno));
            await context.OpenAsync(url);

            // This span holds the security question text. If the page has no question, this policy
            // yields an empty string and is left out of the result.
            var labelElem = context.Active.QuerySelector<IHtmlElement>("body > table > tbody > tr > td > form > span.inputFieldLabel");
            String label = String.Empty;
            if (labelElem != null)
            {
                label = SecretQuestion.Answer(labelElem.InnerHtml);
            }
            else
            {
                return String.Empty;
            }

            // The same dictionary is cleared so the policy number field is not sent with the
            // question reply.
            details.Clear();
            details.Add("{actionForm.qreply}", label);

            var questionElem = context.Active.QuerySelector<IHtmlFormElement>("body > table > tbody > tr > td > form");
            if (questionElem == null) return doc;
            // The submission is built and not navigated to. The loader then returns the raw
            // response body, so binary content is not parsed as HTML.
            var request = questionElem.SetValues(details).GetSubmission();
            if (request != null)
            {
                    using (var response = await loader.FetchAsync(request).Task)
                    {
                        using (var memory = new MemoryStream())
                        {
                            await response.Content.CopyToAsync(memory);
                            var image = memory.ToArray();
                            // The whole response body is encoded with no check of its content
                            // type. An error page would also come back as base64 text.
                            doc = Convert.ToBase64String(image);
                        }
                    }
            }
            return doc;
        }

        private async static Task<String> DownloadImageForClia(IBrowsingContext context, AngleSharp.Io.IDocumentLoader loader ,String policyno, IProgress<String> progress)
        {
            var doc = String.Empty;
            // This is the CLIA variant of the same flow. Only the portlet field name and the form
            // id differ from DownloadImage.
            var details = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "cliaPolicyLookupPortlet_1{actionForm.policyNo}", policyno } };
            var navigation = context.Active.QuerySelector<IHtmlFormElement>("#cliaPolicyLookupPortlet_1polInputForm");
            if (navigation != null) await navigation.SubmitAsync(details);
            else return doc;

            // As in DownloadImage, the session id is reused in the path of both follow-up requests
            // and is read again after the first one.
            var cookie = context.Active.Cookie.ToString();
            cookie = cookie.Replace("JSESSIONID=", string.Empty);
            var url = Constants.ServerUrl(String.Format("https://customer.onlinelic.in/LICEPS/appmanager/PolicyLookup/PolicyLookupHome;jsessionid={0}?policyNo={1}", cookie, policyno));
            await context.OpenAsync(url);

            cookie = context.Active.Cookie.ToString();
            cookie = cookie.Replace("JSESSIONID=", string.Empty);
            url = Constants.ServerUrl(String.Format("https://customer.onlinelic.in/LICEPS/portlets/util/polView/getPolData.do;jsessionid={0}?polNo={1}", cookie, policyno));
            await context.OpenAsync(url);

            var labelElem = context.Active.QuerySelector<IHtmlElement>("body > table > tbody > tr > td > form > span.inputFieldLabel");
            String label = String.Empty;
            if (labelElem != null)
            {
                label = SecretQuestion.Answer(labelElem.InnerHtml);
            }
            else
            {
                return String.Empty;
            }

            details.Clear();

            details.Add("{actionForm.qreply}", label);

            
            // Without the question form this policy yields an empty string, and the caller skips
            // it.
            var questionElem = context.Active.QuerySelector<IHtmlFormElement>("body > table > tbody > tr > td > form");
            if (questionElem == null) return doc;
            var request = questionElem.SetValues(details).GetSubmission();
            if (request != null)
            {
                        using (var response = await loader.FetchAsync(request).Task)
                        {
                            using (var memory = new MemoryStream())
                            {
                                // The body is copied in full into memory before encoding, so the
                                // whole document is held twice while this runs.
                                await response.Content.CopyToAsync(memory);
                                var image = memory.ToArray();
                                doc = Convert.ToBase64String(image);
                            }
                        }
            }
            return doc;
        }
        
    }
}
