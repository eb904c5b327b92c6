/*
 * Fetches a policy's details from a web portal's premium-paid certificate page by driving an
 * AngleSharp browsing context and scraping the resulting HTML tables into a
 * PortalDataImportPolicyRecord. DownloadAsync reads the active page's URL to pick the agency type.
 * It then hands the shared context to one of two static routines, which differ mainly in how they
 * reach the certificate form, the form field prefixes and one selector. Each routine tries up to
 * two financial years: it submits a policy form, then a second form, reads a details table and a
 * payment table, and stops at the first year that yields details. The context's current document
 * carries state between steps, so each step works on whatever page the previous one left open.
 */
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Io;
using TalsaRo.Core.NavigationEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// Wraps a caller-supplied browsing context that must already show the portal page, because
    /// both the agency type and the first link are read from the document active when DownloadAsync
    /// runs.
    /// </summary>
    public class PremiumCertificateDownload
    {
        IBrowsingContext _context;
        private int _currentStep;
        private int _totalSteps = 5;
        private ProgressRecord _progressRecord = new ProgressRecord();
        static readonly string CLIA_HOME_PAGE = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/appmanager/CLIA/CLIAHome");
        static readonly string CLIA_NEW_POLICY_PAGE = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/appmanager/CLIA/CLIAHome?_nfpb=true&_pageLabel=clia_search_own_policies_page");
        static readonly string CLIA_FUP_PAGE = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/appmanager/CLIA/CLIAHome?_nfpb=true&_pageLabel=clia_agt_pol_track");
        /// <summary>
        /// The CLIA path uses this page for its first fetch and again for each year's reload.
        /// </summary>
        static readonly string CLIA_PREMIUM_CERTIFICATE_PAGE = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/appmanager/CLIA/CLIAHome?_nfpb=true&_pageLabel=cliaPremPaidCertPage");
        static readonly string CLIA_POLICY_STATUS_PAGE = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/appmanager/CLIA/CLIAHome?_nfpb=true&_pageLabel=cliaPolicyLookupPage");

        public PremiumCertificateDownload(IBrowsingContext context)
        {
            _context = context;
        }
        /// <summary>
        /// Returns null when the active URL maps to neither General nor Clia, so callers must
        /// handle a null record. Exceptions from either routine (missing form, missing records,
        /// cancellation) propagate unchanged.
        /// </summary>
        public async Task<PortalDataImportPolicyRecord> DownloadAsync(string policyno,List<int> lstYears ,CancellationToken token,
            IProgress<ProgressRecord> progress)
        {
            _totalSteps = 10;
            // The agency type comes from the URL of the document currently open, so the dispatch
            // follows wherever the context was last navigated.
            var aginfo = PortalDownloadHelper.GetAgentType(_context.Active.Url);
            if(aginfo == AgencyType.General)
            {
                return await DownloadForNormalAsync(_context, policyno, lstYears, token, progress);

            }
            else if(aginfo == AgencyType.Clia)
            {
                return await DownloadForCliaAsync(_context, policyno, lstYears, token, progress);
            }
            
            return null;
        }

        /// <summary>
        /// Drives the general-agent portal from its active page. The certificate link is found once
        /// and followed again for each year, so the page must contain it when the method starts.
        /// </summary>
        private static async Task<PortalDataImportPolicyRecord> DownloadForNormalAsync(IBrowsingContext context, string policyno, List<int> lstYears, 
            CancellationToken token,
            IProgress<ProgressRecord> progress)
        {
            // Candidates are the current financial year's start year and the one before, tried
            // newest first. A non-empty lstYears filters them: with a start year of 2023 and
            // lstYears = [2022], only 2022 remains. If lstYears holds neither year the list ends
            // empty, the loop never runs and an empty record is returned. A null or empty lstYears
            // keeps both years.
            List<int> years = new List<int>();
            var finYearStart = Helper.FinancialYearStartDate(DateTime.Now).Year;
            years.Add(finYearStart);
            years.Add(finYearStart -1);
            for (int i = 0; i < 2; i++)
            {
                if (lstYears != null && lstYears.Count > 0)
                {
                    if (lstYears.IndexOf(finYearStart - i) == -1)
                        years.Remove(finYearStart - i);
                }
            }
            var policy = new PortalDataImportPolicyRecord();
            // The link is found by its position in the page layout, so a layout change makes this
            // null and raises the exception below.
            var anchor = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr:nth-child(1) > td > div > span > div > table > tbody > tr:nth-child(8) > td > a");

            if (anchor == null)
                throw new Exception("Unable to get link for Premium Certificate");

            // Counts attempts so the last year can be told apart: missing details on an earlier
            // year move on to the next year, while missing details on the final year throw.
            int totalLoop = 0;
            foreach (var year in years)
            {
                totalLoop++;
                // Following the same anchor on each pass returns to the certificate form before
                // the next year is submitted.
                await anchor.NavigateAsync();
                if (token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }
                var form1 = context.Active?.QuerySelector<IHtmlFormElement>("#Agent_Tax_Certificate_1CallTaxCertiCtrl");
                if (form1 == null)
                    throw new Exception("Unable to get Form to enter policy details");

                // The policy number and the year go into the Agent_Tax_Certificate_1-prefixed
                // fields; a fresh dictionary is built on each pass.
                var formDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                formDictionary.Add("Agent_Tax_Certificate_1{actionForm.policyNo}", policyno);
                formDictionary.Add("Agent_Tax_Certificate_1wlw-select_key:{actionForm.fromYear}OldValue", "true");
                formDictionary.Add("Agent_Tax_Certificate_1wlw-select_key:{actionForm.fromYear}", year.ToString());
                await form1.SubmitAsync(formDictionary);

                #region ----Footer ----


                // The policy form's result holds a second form, located by layout position. It is
                // posted with an empty dictionary, so its existing field values are sent
                // unchanged, and the page it returns holds the statement.
                var form2 = context.Active?.QuerySelector<IHtmlFormElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > span:nth-child(1) > div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > form");
                if (form2 == null)
                    throw new Exception("Unable to get policy details");
                formDictionary.Clear();
                await form2.SubmitAsync(formDictionary);

                if (token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }
                // The eighth child of #premiumPaidStatement is read as the details table; its
                // absence means no statement for this year.
                var tableProposalDetails = context.Active?.QuerySelector<IHtmlTableElement>("#premiumPaidStatement > table:nth-child(8)");
                if (tableProposalDetails == null)
                {
                    if (totalLoop >= years.Count)
                        throw new Exception("Policy Records not available");
                    continue;
                }
                // Only the second cell of each row is kept, giving one value per row in row order.
                List<string> lst = new List<string>();
                foreach (var row in tableProposalDetails.Rows)
                {
                    int totalIndex = 0;
                    foreach (var cell in row.Cells)
                    {
                        totalIndex++;

                        if (totalIndex == 2)
                        {
                            lst.Add(cell.TextContent);
                        }
                    }
                }
                // Values are mapped by position: 0 name, 1 policy number, 2 plan (first four
                // characters), 3 term, 4 Ppt, 5 Doc, 6 premium, 7 mode. Any rows beyond these are
                // ignored.
                var count = 0;
                foreach (var s in lst)
                {
                    if (count == 0)
                    {
                        //name
                        policy.HolderName = s.Trim();
                        policy.PrintName = policy.HolderName;
                    }
                    else if (count == 1)
                    {
                        //policy no
                        policy.PolicyNo = s.Trim();
                    }

                    else if (count == 2)
                    {
                        //plan
                        policy.PlanNo = s.Trim().Substring(0, 4).Trim();
                    }
                    else if (count == 3)
                    {
                        //term
                        int term = 0;
                        // A cell that is not a plain integer leaves term at 0.
                        int.TryParse(s, out term);
                        policy.Term = term;
                    }
                    else if (count == 4)
                    {
                        //ppt
                        int ppt = 0;
                        int.TryParse(s, out ppt);

                        policy.Ppt = ppt;
                    }
                    else if (count == 5)
                    {
                        //doc
                        DateTime doc;
                        // The success flag of DateParse is ignored, so Doc takes whatever value
                        // DateParse outputs even on failure.
                        Helper.DateParse(s, out doc);
                        policy.Doc = doc;

                    }
                    else if (count == 6)
                    {
                        //premium
                        decimal premium = 0;
                        // A cell that does not parse as a decimal, for example one with a currency
                        // symbol, leaves the premium at 0.
                        decimal.TryParse(s, out premium);
                        policy.Premium = premium;
                    }
                    else if (count == 7)
                    {
                        //mode
                        policy.Mode = PortalDownloadHelper.String2Mode(s.Trim());
                    }
                    count++;
                }

                // The eleventh child is read as the payment table. Without it the method stops
                // with the details already read and Fup unchanged.
                tableProposalDetails = context.Active?.QuerySelector<IHtmlTableElement>("#premiumPaidStatement > table:nth-child(11)");
                if (tableProposalDetails == null)
                    break;

                // Only the last row of the payment table is read.
                var rw = tableProposalDetails.Rows[tableProposalDetails.Rows.Count() - 1];
                var totalC = 0;
                lst.Clear();
                lst = new List<string>();
                if (rw != null)
                {
                    foreach (var cell in rw.Cells)
                    {
                        totalC++;
                        if (totalC == 2)
                        {
                            // The cell text is prefixed with Doc's day and a slash to form a full
                            // date. With Doc on the 15th and a cell reading 03/2024, the string
                            // becomes 15/03/2024.
                            lst.Add(policy.Doc.Day + "/" + cell.TextContent);
                        }

                    }

                }
                foreach (var s in lst)
                {
                    DateTime dt = DateTime.MinValue;
                    if (Helper.DateParse(s, out dt))
                    {
                        // The later of the current Fup and the parsed date is kept, then passed
                        // with Doc and Mode to NextFup, whose result becomes the stored Fup.
                        dt = new DateTime(Math.Max(policy.Fup.Ticks, dt.Ticks));
                        policy.Fup = Helper.NextFup(policy.Doc, dt, policy.Mode);
                    }

                }
                // The first year that yields a details table ends the search, so the older year is
                // read only when the newer one had none.
                break;
            }

            #endregion
            return policy;
        }
        /// <summary>
        /// Performs the same scraping as the general path, but reaches the certificate page by URL
        /// rather than by a link. It uses the portlet_59_1 field prefix and looks for the second
        /// form under the third span instead of the first.
        /// </summary>
        private static async Task<PortalDataImportPolicyRecord> DownloadForCliaAsync(IBrowsingContext context, string policyno, List<int> lstYears,
            CancellationToken token,
            IProgress<ProgressRecord> progress)
        {
            List<int> years = new List<int>();
            var finYearStart = Helper.FinancialYearStartDate(DateTime.Now).Year;
            years.Add(finYearStart);
            years.Add(finYearStart - 1);
            for (int i = 0; i < 2; i++)
            {
                if (lstYears != null && lstYears.Count > 0)
                {
                    if (lstYears.IndexOf(finYearStart - i) == -1)
                        years.Remove(finYearStart - i);
                }
            }
            var policy = new PortalDataImportPolicyRecord();

            // The first request goes through the document loader so the Referer header can be set
            // to the home page before the certificate page is opened.
            var req = DocumentRequest.Get(Url.Create(CLIA_PREMIUM_CERTIFICATE_PAGE));

            req.Referer = CLIA_HOME_PAGE;
            var resp = await context.GetService<IDocumentLoader>().FetchAsync(req).Task;
            // The cancellation token is passed only to this open; the steps inside the loop below
            // do not check it.
            await context.OpenAsync(resp, token);

            int iTotalLoop = 0;
            foreach (var year in years)
            {
                iTotalLoop++;
                // Each year reopens the certificate page by URL, so every submission starts from
                // the form page.
                await context.OpenAsync(CLIA_PREMIUM_CERTIFICATE_PAGE);

                // The policy form here carries the portlet_59_1 prefix, and its field names below
                // must use the same prefix.
                var form1 = context.Active?.QuerySelector<IHtmlFormElement>("#portlet_59_1CallTaxCertiCtrl");
                if (form1 == null)
                    throw new Exception("Unable to get Form to enter policy details");

                var formDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                formDictionary.Add("portlet_59_1{actionForm.policyNo}", policyno);
                formDictionary.Add("portlet_59_1wlw-select_key:{actionForm.fromYear}OldValue", "true");
                formDictionary.Add("portlet_59_1wlw-select_key:{actionForm.fromYear}", year.ToString());
                await form1.SubmitAsync(formDictionary);

                #region ----Footer ----

                // This form is reached through span:nth-child(3), whereas the general portal uses
                // the first span.
                var form2 = context.Active?.QuerySelector<IHtmlFormElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > span:nth-child(3) > div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > form");
                if (form2 == null)
                    throw new Exception("Unable to get policy details");
                formDictionary.Clear();
                // The empty dictionary posts the second form with its own current values.
                await form2.SubmitAsync(formDictionary);
                
                var tableProposalDetails = context.Active?.QuerySelector<IHtmlTableElement>("#premiumPaidStatement > table:nth-child(8)");
                if (tableProposalDetails == null)
                {
                    // As in the general path, a missing table throws only on the last candidate
                    // year; otherwise the next year is tried.
                    if (iTotalLoop >= years.Count)
                        throw new Exception("Policy Records not available");
                    continue;
                }
                List<string> lst = new List<string>();
                foreach (var row in tableProposalDetails.Rows)
                {
                    int totalIndex = 0;
                    foreach (var cell in row.Cells)
                    {
                        totalIndex++;

                        if (totalIndex == 2)
                        {
                            lst.Add(cell.TextContent);
                        }
                    }
                }
                // Uses the same positional mapping as the general path: name, policy number, plan,
                // term, Ppt, Doc, premium, mode.
                var count = 0;
                foreach (var s in lst)
                {
                    if (count == 0)
                    {
                        //name
                        policy.HolderName = s.Trim();
                        policy.PrintName = policy.HolderName;
                    }
                    else if (count == 1)
                    {
                        //policy no
                        policy.PolicyNo = s.Trim();
                    }

                    else if (count == 2)
                    {
                        //plan
                        policy.PlanNo = s.Trim().Substring(0, 4).Trim();
                    }
                    else if (count == 3)
                    {
                        //term
                        int term = 0;
                        int.TryParse(s, out term);
                        policy.Term = term;
                    }
                    else if (count == 4)
                    {
                        //ppt
                        int ppt = 0;
                        int.TryParse(s, out ppt);

                        policy.Ppt = ppt;
                    }
                    else if (count == 5)
                    {
                        //doc
                        DateTime doc;
                        Helper.DateParse(s, out doc);
                        policy.Doc = doc;

                    }
                    else if (count == 6)
                    {
                        //premium
                        decimal premium = 0;
                        decimal.TryParse(s, out premium);
                        policy.Premium = premium;
                    }
                    else if (count == 7)
                    {
                        //mode
                        policy.Mode = PortalDownloadHelper.String2Mode(s.Trim());
                    }
                    count++;
                }

                // Without the payment table, the details already read are returned with Fup
                // unchanged.
                tableProposalDetails = context.Active?.QuerySelector<IHtmlTableElement>("#premiumPaidStatement > table:nth-child(11)");
                if (tableProposalDetails == null)
                    break;

                var rw = tableProposalDetails.Rows[tableProposalDetails.Rows.Count() - 1];
                var totalC = 0;
                lst.Clear();
                lst = new List<string>();
                if (rw != null)
                {
                    foreach (var cell in rw.Cells)
                    {
                        totalC++;
                        if (totalC == 2)
                        {
                            // Prefixes Doc's day so that a month-and-year cell becomes a full date
                            // for DateParse.
                            lst.Add(policy.Doc.Day + "/" + cell.TextContent);
                        }

                    }

                }
                foreach (var s in lst)
                {
                    DateTime dt = DateTime.MinValue;
                    if (Helper.DateParse(s, out dt))
                    {
                        // The later date wins, so Fup never moves earlier than its current value
                        // before NextFup is applied.
                        dt = new DateTime(Math.Max(policy.Fup.Ticks, dt.Ticks));
                        policy.Fup = Helper.NextFup(policy.Doc, dt, policy.Mode);
                    }

                }
                // Stops after the first year that produced details.
                break;
            }


            #endregion
            return policy;
        }

        private static async Task<PortalDataImportPolicyRecord> DownloadForNormalUsingOldPortal(IBrowsingContext context, string policyno, List<int> lstYears,
            CancellationToken token,
            IProgress<ProgressRecord> progress)
        {

            var policy = new PortalDataImportPolicyRecord();

            return policy;
        }
        
    }

    public class PremiumCertificateOldPortal : IDisposable
    {
        OldPortalHttpClientHelper _portalHelper;
        private ProgressRecord _progressRecord = new ProgressRecord();

        /// <summary>
        /// Each instance creates its own OldPortalHttpClientHelper when it is constructed.
        /// </summary>
        public PremiumCertificateOldPortal()
        {
            _portalHelper = new OldPortalHttpClientHelper();
        }

        public void Dispose()
        {
        }

        public async Task<PortalDataImportPolicyRecord> DownloadAsync(string policyno, List<int> lstYears, CancellationToken token,
            IProgress<ProgressRecord> progress)
        {
            return new PortalDataImportPolicyRecord();
        }
    }
}
