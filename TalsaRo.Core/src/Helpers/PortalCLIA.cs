using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Io;
using TalsaRo.Core.NavigationEntities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// The progress record and step counter are static and reused on every call, so all callers
    /// receive the same ProgressRecord instance and one download's steps overwrite another's.
    /// </summary>
    public static class PortalCLIA
    {
        private static ProgressRecord _progressRecord = new ProgressRecord();
        private static int _totalSteps = 6;
        private static int _currentStep = 0;
        public static int TotalSteps => _totalSteps;

        /// <summary>
        /// Returns the downloaded document as Base64, or an empty string when the lookup form or
        /// the security question is not on the page.
        /// </summary>
        public static async Task<string> DownloadPolicyImage(IBrowsingContext context, IDocumentLoader loader, string policyno, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            var result = string.Empty;
            // Field names are matched case-insensitively when the dictionary is applied to the
            // form.
            Dictionary<string, string> formDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            formDictionary.Add("cliaPolicyLookupPortlet_1{actionForm.policyNo}", policyno);
            _currentStep = 1;
            _progressRecord.DisplayText = $"Downloading Policy No {policyno}";
            // Integer division: step 1 of 6 gives 16, step 3 gives 50, step 6 gives 100.
            _progressRecord.Percentage = _currentStep * 100 / _totalSteps;
            progress.Report(_progressRecord);
            var form = context.Active.QuerySelector<IHtmlFormElement>("#cliaPolicyLookupPortlet_1polInputForm");
            if (form != null)
                await form.SubmitAsync(formDictionary);
            else
                return result;

            // The session id is the cookie text with the JSESSIONID= prefix removed. It is put
            // into the URL path because the next pages are opened as new addresses.
            var sessionid = context.Active.Cookie.ToString();
            sessionid = sessionid.Replace("JSESSIONID=", string.Empty);
            string licstageurl = Constants.ServerUrl($"http://services.onlinelic.in/LICEPS/appmanager/PolicyLookup/PolicyLookupHome;jsessionid={sessionid}?policyNo={policyno}");
            _currentStep++;
            _progressRecord.Percentage = _currentStep * 100 / _totalSteps;
            progress.Report(_progressRecord);
            await context.OpenAsync(licstageurl);
            // The session id is read again after navigation, since the server may have issued a
            // new one.
            sessionid = context.Active.Cookie.ToString();
            sessionid = sessionid.Replace("JSESSIONID=", string.Empty);
            _currentStep++;
            _progressRecord.Percentage = _currentStep * 100 / _totalSteps;
            progress.Report(_progressRecord);
            licstageurl = Constants.ServerUrl($"http://services.onlinelic.in/LICEPS/portlets/util/polView/getPolData.do;jsessionid={sessionid}?polNo={policyno}");
            await context.OpenAsync(licstageurl);
            _currentStep++;
            _progressRecord.Percentage = _currentStep * 100 / _totalSteps;
            progress.Report(_progressRecord);
            // This selector depends on the page layout. If it matches nothing, the method ends
            // with an empty result.
            var qelement = context.Active.QuerySelector<IHtmlElement>("body > table > tbody > tr > td > form > span.inputFieldLabel");
            string secAnswer = string.Empty;
            if (qelement != null)
                secAnswer = SecretQuestion.Answer(qelement.InnerHtml);
            else
                return result;

            // The reused dictionary is cleared so the policy number field is not sent again with
            // the answer.
            formDictionary.Clear();
            formDictionary.Add("{actionForm.qreply}", secAnswer);
            form = context.Active.QuerySelector<IHtmlFormElement>("body > table > tbody > tr > td > form");
            if (form != null)
            {
                _currentStep++;
                _progressRecord.Percentage = _currentStep * 100 / _totalSteps;
                progress.Report(_progressRecord);
                // GetSubmission builds the request without navigating. The loader then fetches the
                // raw response bytes instead of a parsed page.
                var submission = form.SetValues(formDictionary)
                                      .GetSubmission();
                if (submission != null)
                {
                    using (var response = await loader.FetchAsync(submission).Task)
                    {
                        using (var stream = new MemoryStream())
                        {
                            // This raises the percentage to 100 but does not call Report, so
                            // callers see it only through the shared record.
                            _currentStep++;
                            _progressRecord.Percentage = _currentStep * 100 / _totalSteps;
                            await response.Content.CopyToAsync(stream);
                            var bytes = stream.ToArray();
                            result = Convert.ToBase64String(bytes);
                        }
                    }
                }
            }
            return result;
        }
    }
}
