using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Io;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Same flow as PortalCLIA but for a form whose field and element ids carry the
    /// PolicyLookupportlet_51_1 prefix. The progress state is likewise static and shared between
    /// calls.
    /// </summary>
    public static class PortalNormal
    {
        private static ProgressRecord _progressRecord = new ProgressRecord();
        private static int _totalSteps = 6;
        private static int _currentStep = 0;
        /// <summary>
        /// Returns the downloaded document as Base64, or an empty string when the lookup form or
        /// the question element is missing.
        /// </summary>
        public static async Task<string> DownloadPolicyImage(IBrowsingContext context, IDocumentLoader loader, string policyno, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            var result = string.Empty;
            // Keys are case-insensitive when the values are set on the form.
            Dictionary<string, string> formDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            formDictionary.Add("PolicyLookupportlet_51_1{actionForm.policyNo}", policyno);
            _currentStep = 1;
            _progressRecord.DisplayText = $"Downloading Policy No {policyno}";
            // Integer percentage: step 1 of 6 gives 16, step 4 gives 66.
            _progressRecord.Percentage = _currentStep * 100 / _totalSteps;
            progress.Report(_progressRecord);
            var form = context.Active.QuerySelector<IHtmlFormElement>("#PolicyLookupportlet_51_1polInputForm");
            if (form != null)
                await form.SubmitAsync(formDictionary);
            else
                return result;

            // The cookie text without the JSESSIONID= prefix goes into the URL path so the opened
            // pages stay in the same server session.
            var sessionid = context.Active.Cookie.ToString();
            sessionid = sessionid.Replace("JSESSIONID=", string.Empty);
            string licstageurl = Constants.ServerUrl($"http://services.onlinelic.in/LICEPS/appmanager/PolicyLookup/PolicyLookupHome;jsessionid={sessionid}?policyNo={policyno}");
            _currentStep++;
            _progressRecord.Percentage = _currentStep * 100 / _totalSteps;
            progress.Report(_progressRecord);
            await context.OpenAsync(licstageurl);
            // Read again after opening the page, because the session id may have changed.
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
            // Layout-dependent selector. If it is missing, the method ends with an empty result.
            var qelement = context.Active.QuerySelector<IHtmlElement>("body > table > tbody > tr > td > form > span.inputFieldLabel");
            string secAnswer = string.Empty;
            if (qelement != null)
                secAnswer = SecretQuestion.Answer(qelement.InnerHtml);
            else
                return string.Empty;

            // Cleared so only the answer field is submitted on the question form.
            formDictionary.Clear();
            formDictionary.Add("{actionForm.qreply}", secAnswer);
            form = context.Active.QuerySelector<IHtmlFormElement>("body > table > tbody > tr > td > form");
            if (form != null)
            {
                _currentStep++;
                _progressRecord.Percentage = _currentStep * 100 / _totalSteps;
                progress.Report(_progressRecord);
                // The request is built without navigating, so the loader returns the raw document
                // bytes.
                var submission = form.SetValues(formDictionary)
                                      .GetSubmission();
                if (submission != null)
                {
                    using (var response = await loader.FetchAsync(submission).Task)
                    {
                        using (var stream = new MemoryStream())
                        {
                            // The final step sets 100 percent but is not reported.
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
