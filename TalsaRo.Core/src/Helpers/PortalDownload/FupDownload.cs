using AngleSharp;
using AngleSharp.Html.Dom;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Dom;
using MvvmCross;
using AngleSharp.Io;
using TalsaRo.Core.Entities;
using MvvmCross.ViewModels;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// Holds one download session. The captcha answer arrives through the messenger, and results
    /// build up in Policies across calls to DownloadAsync.
    /// </summary>
    public class FupDownload
    {
        /// <summary>
        /// The portal returns at most this many pages for one search. Reaching it means results
        /// were cut off and the search must be repeated from a later date.
        /// </summary>
        public const int FUP_MAX_PAGE_LIMIT = 52;
        private IBrowsingContext _context;
        private MvxViewModel _viewModel;
        private IMvxMessenger _messenger;
        private string _captchaText;
        private MvxSubscriptionToken _mvxMessageTokenCaptcha;
        private IList<PortalDataImportPolicyRecord> _policies;
        private DateTime lastExecutionDateTime = System.DateTime.Now;
        private ProgressRecord _progressRecord = new ProgressRecord();
        private string _agencyCode = string.Empty;
        private static readonly string CLIA_HOME_PAGE = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/appmanager/CLIA/CLIAHome");
        private static readonly string CLIA_NEW_POLICY_PAGE = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/appmanager/CLIA/CLIAHome?_nfpb=true&_pageLabel=clia_search_own_policies_page");
        private static readonly string CLIA_FUP_PAGE = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/appmanager/CLIA/CLIAHome?_nfpb=true&_pageLabel=clia_agt_pol_track");

        public FupDownload(MvxViewModel vm, IBrowsingContext context)
        {
            _viewModel = vm;
            _context = context;
            _messenger = MvvmCross.Mvx.Resolve<IMvxMessenger>();
            // The token is kept in a field because the messenger drops a subscription once its
            // token is collected. Without it, captcha answers would stop arriving.
            _mvxMessageTokenCaptcha = _messenger.Subscribe<CaptchaMessage>((msg) => CaptchaMessageReceived(msg));
            _policies = new List<PortalDataImportPolicyRecord>();

        }
        public IList<PortalDataImportPolicyRecord> Policies => _policies;
        /// <summary>
        /// The portal flavour is taken from the URL of the page already open, so the caller must be
        /// logged in first. Types other than General and Clia download nothing. Every collected
        /// record is then stamped with the agency's user name.
        /// </summary>
        public async Task DownloadAsync(DateTime startDate, DateTime endDate, Agency agency, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            AgencyType agentType = PortalDownloadHelper.GetAgentType(_context.Active.Url);
            _agencyCode = agency.UserName;
            if (agentType == AgencyType.General)
            {
                await DownloadForNormalAsync(_context, startDate, endDate, token, progress);
            }
            else if (agentType == AgencyType.Clia)
            {
                await DownloadForCliaAsync(_context, startDate, endDate, token, progress);
            }
            foreach (var item in _policies)
            {
                item.Agency = agency.UserName;
            }
        }

        private async Task DownloadForNormalAsync(IBrowsingContext context, DateTime startDate, DateTime endDate, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            var linkCss = "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr:nth-child(1) > td > div > span > div > table > tbody > tr:nth-child(1) > td > a";
            // This first lookup only confirms the menu link exists before any work starts. It is
            // looked up again on each pass because the page changes between passes.
            var linkElement = context.Active.QuerySelector<IHtmlAnchorElement>(linkCss); // Onlinelic menu.. Select Policy
            if (linkElement == null)
            {
                throw new Exception("Link not found for FUP Download");
            }
            var downloadMore = true;
            int noOfPages = 0;
            int pageCompleted = 0;
            int totalLoop = 0;
            var maxFup = DateTime.MinValue;
            var start = startDate;
            var end = endDate;
            // Each pass runs one search from start to end and reads all its result pages. Pages
            // are counted cumulatively across passes so progress and the stop test span the whole
            // run.
            while (downloadMore && !token.IsCancellationRequested)
            {
                totalLoop++;
                _progressRecord.DisplayText = "Retrieving Pages from portal...";
                _progressRecord.Percentage = 1;
                progress.Report(_progressRecord);
                linkElement = context.Active.QuerySelector<IHtmlAnchorElement>(linkCss);
                if (linkElement == null)
                {
                    throw new Exception("Link not found for FUP Download");
                }
                await Task.Delay(1000);
                await context.OpenAsync(linkElement.Href);
                var form = context.Active.QuerySelector<IHtmlFormElement>("#Agent_policy_tracker_portletagentPolicyTrackerInput");
                if (form == null)
                {
                    throw new Exception("Unable to load Premium Calendar Criteria Page");
                }
                var imgCaptcha = context.Active.QuerySelector<IHtmlImageElement>("#Agent_policy_tracker_portletagentPolicyTrackerInput > table > tbody > tr:nth-child(2) > td > table > tbody > tr:nth-child(4) > td:nth-child(3) > img");
                if (imgCaptcha == null)
                {
                    throw new Exception("Captcha Image Not Found");
                }
                // This blocks until the user answers or about two minutes pass. A timeout gives an
                // empty string, which is treated as not entered.
                var capchaText = await GetCaptchaValueAsync(context, imgCaptcha, token);
                if (capchaText == string.Empty)
                {
                    throw new Exception("Captcha Value not entered");
                }
                var formDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // A "/" in a .NET format string becomes the culture's date separator. The replace
                // makes sure the portal always gets slashes, for example "05/03/2024" rather than
                // "05-03-2024".
                formDictionary.Add("Agent_policy_tracker_portlet{actionForm.FUPFromDate}", start.ToString("dd/MM/yyyy").Replace('-', '/')); // LIC Website Bug, accepts only single format
                formDictionary.Add("Agent_policy_tracker_portlet{actionForm.FUPToDate}", end.ToString("dd/MM/yyyy").Replace('-', '/'));
                // "F" picks the search-by-due-date option of the radio group.
                formDictionary.Add("Agent_policy_tracker_portletwlw-radio_button_group_key:{actionForm.radioSelectOption}", "F");
                formDictionary.Add("Agent_policy_tracker_portlet{actionForm.captchaNo}", capchaText);
                if (form != null)
                {
                    await form.SubmitAsync(formDictionary);
                    lastExecutionDateTime = System.DateTime.Now;
                }
                else
                {
                    throw new Exception("Unable to load Premium Calendar Criteria Page");
                }
                await Task.Delay(1000);
                var pageCss = "#Agent_policy_tracker_portletpageSelectorForm > table > tbody > tr > td:nth-child(2) > span:nth-child(8)";
                var totalPages = context.Active.QuerySelector<IHtmlElement>(pageCss);
                if (totalPages == null)
                {
                    throw new Exception("Unable to load Fup Records");
                }
                int pages = 0;
                // A non-numeric page count parses as 0, and then this pass reads no pages.
                int.TryParse(totalPages.InnerHtml, out pages);
                noOfPages += pages;
                if (noOfPages > 0)
                {
                    // The index keeps counting from earlier passes. On a second pass after a full
                    // first pass, it runs from 53 up to the new total.
                    for (int icount = pageCompleted + 1; icount <= noOfPages; icount++)
                    {
                        if (token.IsCancellationRequested)
                        {
                            token.ThrowIfCancellationRequested();
                        }
                        _progressRecord.DisplayText = $"{_policies.Count} Policies downloaded";
                        // Page 13 of 52 reports 25 percent.
                        _progressRecord.Percentage = (icount * 100) / noOfPages;
                        progress.Report(_progressRecord);
                        var tableCss = "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > table";
                        foreach (var p in PortalDownloadHelper.FupString2PolicyRecord(ReadTable(context, tableCss)))
                        {
                            p.Agency = _agencyCode;
                            // Later passes start at the latest due date already seen, so their
                            // first pages repeat policies. Only the first record for each policy
                            // number is kept.
                            if (_policies.Where(x => x.PolicyNo == p.PolicyNo).FirstOrDefault() == null)
                            {
                                _policies.Add(p);
                            }
                            // Tracks the latest due date read, which becomes the start date of the
                            // next pass.
                            maxFup = new DateTime(Math.Max(maxFup.Ticks, p.Fup.Ticks));
                        }
                        pageCompleted++;
                        // click next icon
                        form = context.Active.QuerySelector<IHtmlFormElement>("#Agent_policy_tracker_portletpageSelectorForm");
                        if (form != null)
                        {
                            formDictionary.Clear();
                            formDictionary.Add("Agent_policy_tracker_portlet{actionForm.pageSelect}", "N");
                            // "N" requests the next page, with goToPage carrying the page number
                            // after the current one.
                            formDictionary.Add("Agent_policy_tracker_portlet{actionForm.goToPage}", (icount - (noOfPages - pages) + 1).ToString());
                            await Task.Delay(1000);
                            await form.SubmitAsync(formDictionary);
                            lastExecutionDateTime = System.DateTime.Now;
                        }
                        else
                        {
                            throw new Exception($"Could not download page {icount} of Total Pages {noOfPages}");
                        }
                    }
                }
                // The run stops when a pass is not full. For example, 52 pages then 10 gives 62,
                // which is below 104, so it stops. Each full pass resubmits the search starting
                // from maxFup.
                if (noOfPages < (FUP_MAX_PAGE_LIMIT * totalLoop))
                {
                    downloadMore = false;
                }
                else
                {
                    start = maxFup;
                }
            }
        }
        /// <summary>
        /// Same pass-and-page scheme as DownloadForNormalAsync, with the Clia portlet's field
        /// prefix and a longer pause between pages.
        /// </summary>
        private async Task DownloadForCliaAsync(IBrowsingContext context, DateTime startDate, DateTime endDate, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            // The tracker page is first fetched with the home page as Referer and loaded into the
            // context, before the loop opens it directly on each pass.
            var searchFUPAdvanceRequest = DocumentRequest.Get(Url.Create(CLIA_FUP_PAGE));
            searchFUPAdvanceRequest.Referer = CLIA_HOME_PAGE;
            var response = await context.GetService<IDocumentLoader>().FetchAsync(searchFUPAdvanceRequest).Task;
            await context.OpenAsync(response,token);

            var downloadMore = true;
            int noOfPages = 0;
            int pageCompleted = 0;
            int totalLoop = 0;
            var maxFup = DateTime.MinValue;
            var start = startDate;
            var end = endDate;
            while (downloadMore && !token.IsCancellationRequested)
            {
                totalLoop++;
                _progressRecord.DisplayText = "Retrieving Pages from portal...";
                _progressRecord.Percentage = 1;
                progress.Report(_progressRecord);
                await context.OpenAsync(CLIA_FUP_PAGE);
                await Task.Delay(1000);
                var form = context.Active.QuerySelector<IHtmlFormElement>("#cliaAgtPolTrackPortlet_1agentPolicyTrackerInput");
                if (form == null)
                {
                    throw new Exception("Unable to load Premium Calendar Criteria Page");
                }
                var imgCaptcha = context.Active.QuerySelector<IHtmlImageElement>("#cliaAgtPolTrackPortlet_1agentPolicyTrackerInput > table > tbody > tr:nth-child(2) > td > table > tbody > tr:nth-child(4) > td:nth-child(3) > img");
                if (imgCaptcha == null)
                {
                    throw new Exception("Captcha Image Not Found");
                }
                var capchaText = await GetCaptchaValueAsync(context, imgCaptcha, token);
                if (capchaText == string.Empty)
                {
                    throw new Exception("Captcha Value not entered");
                }
                var formDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                formDictionary.Add("cliaAgtPolTrackPortlet_1{actionForm.FUPFromDate}", start.ToString("dd/MM/yyyy").Replace('-', '/')); // LIC Website Bug, accepts only single format
                formDictionary.Add("cliaAgtPolTrackPortlet_1{actionForm.FUPToDate}", end.ToString("dd/MM/yyyy").Replace('-', '/'));
                formDictionary.Add("cliaAgtPolTrackPortlet_1wlw-radio_button_group_key:{actionForm.radioSelectOption}", "F");
                formDictionary.Add("cliaAgtPolTrackPortlet_1{actionForm.captchaNo}", capchaText);
                if (form != null)
                {
                    await form.SubmitAsync(formDictionary);
                    lastExecutionDateTime = System.DateTime.Now;
                }
                else
                {
                    throw new Exception("Unable to load Premium Calendar Criteria Page");
                }
                await Task.Delay(1000);
                var pageCss = "#cliaAgtPolTrackPortlet_1pageSelectorForm > table > tbody > tr > td:nth-child(2) > span:nth-child(8)";
                var totalPages = context.Active.QuerySelector<IHtmlElement>(pageCss);
                if (totalPages == null)
                {
                    throw new Exception("Unable to load Fup Records");
                }
                int pages = 0;
                int.TryParse(totalPages.InnerHtml, out pages);
                noOfPages += pages;
                if (noOfPages > 0)
                {
                    for (int icount = pageCompleted + 1; icount <= noOfPages; icount++)
                    {
                        if (token.IsCancellationRequested)
                        {
                            token.ThrowIfCancellationRequested();
                        }
                        _progressRecord.DisplayText = $"Downloading Page {icount} of Total Pages {noOfPages}";
                        _progressRecord.Percentage = (icount * 100) / noOfPages;
                        progress.Report(_progressRecord);
                        var tableCss = "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > table";
                        foreach (var p in PortalDownloadHelper.FupString2PolicyRecord(ReadTable(context, tableCss)))
                        {
                            p.Agency = _agencyCode;
                            if (_policies.Where(x => x.PolicyNo == p.PolicyNo).FirstOrDefault() == null)
                            {
                                _policies.Add(p);
                            }
                            maxFup = new DateTime(Math.Max(maxFup.Ticks, p.Fup.Ticks));
                        }
                        pageCompleted++;
                        // click next icon
                        form = context.Active.QuerySelector<IHtmlFormElement>("#cliaAgtPolTrackPortlet_1pageSelectorForm");
                        if (form != null)
                        {
                            formDictionary.Clear();
                            formDictionary.Add("cliaAgtPolTrackPortlet_1{actionForm.pageSelect}", "N");
                            formDictionary.Add("cliaAgtPolTrackPortlet_1{actionForm.goToPage}", (icount - (noOfPages - pages) + 1).ToString());
                            // This pause paces page requests to the portal.
                            await Task.Delay(1500);
                            await form.SubmitAsync(formDictionary);
                            lastExecutionDateTime = System.DateTime.Now;
                        }
                        else
                        {
                            throw new Exception($"Could not download page {icount} of Total Pages {noOfPages}");
                        }
                    }
                }
                if (noOfPages < (FUP_MAX_PAGE_LIMIT * totalLoop))
                {
                    downloadMore = false;
                }
                else
                {
                    start = maxFup;
                }
            }
        }
        /// <summary>
        /// Returns one tab-joined string per data row, with cell newlines removed and text trimmed.
        /// The first row is skipped as the header. A missing table throws rather than returning an
        /// empty list.
        /// </summary>
        private IList<string> ReadTable(IBrowsingContext context, string tableCssPath)
        {
            var lstRows = new List<string>();
            var tab = context.Active.QuerySelector<IHtmlTableElement>(tableCssPath);
            if (tab != null)
            {
                var rowCount = 0;
                var lstCols = new List<string>();
                foreach (var row in tab.Rows)
                {
                    foreach (var col in row.Cells)
                    {
                        lstCols.Add(col.Text().Replace("\n", string.Empty).Trim());
                    }
                    if (rowCount > 0)
                    {
                        lstRows.Add(string.Join("\t", lstCols));
                    }
                    rowCount++;
                    lstCols.Clear();
                }
                return lstRows;
            }
            else
            {
                throw new Exception("Unable to read data from FUP Table");
            }
        }
        /// <summary>
        /// The image is fetched through a loader bound to the same context, so the request carries
        /// the current session. It is sent as Base64 for the view model to show, and the method
        /// then waits up to 120 seconds for the answer.
        /// </summary>
        private async Task<string> GetCaptchaValueAsync(IBrowsingContext context, IHtmlImageElement captcha, CancellationToken token)
        {
            var captchaText = string.Empty;
            var loader = new DefaultDocumentLoader(context);
            var bytes = Array.Empty<byte>();
            using (var ms = new System.IO.MemoryStream())
            {
                var request = new DocumentRequest(new Url(captcha.Source));
                using (var response = await loader.FetchAsync(request).Task)
                {
                    await response.Content.CopyToAsync(ms);
                }
                bytes = ms.ToArray();
            }
            string data64 = System.Convert.ToBase64String(bytes);
            // This is cleared before publishing so the wait cannot end on the previous page's
            // answer.
            _captchaText = string.Empty;
            var msg = new CaptchaImageSavedMessage(_viewModel, data64);
            _messenger.Publish(msg);
            await Task.Factory.StartNew(() => WaitForPageLoad(120), token);
            return _captchaText;
        }
        /// <summary>
        /// This spins until an answer arrives or the time limit passes. It runs on a pool thread so
        /// the caller's context is not blocked. The token is only checked before the spin starts.
        /// </summary>
        private void WaitForPageLoad(int seconds = 20)
        {
            DateTime now = System.DateTime.Now;
            while (_captchaText == string.Empty)
            {
                var diff = System.DateTime.Now - now;
                if (diff.TotalSeconds >= seconds)
                {
                    break;
                }
            }
        }
        private void WaitForSeconds(int seconds)
        {
            DateTime now = System.DateTime.Now;
            TimeSpan diff;
            do
            {
                diff = System.DateTime.Now - now;
            }
            while (diff.TotalSeconds < seconds);
        }
        /// <summary>
        /// This runs on the messenger's thread and sets the field that WaitForPageLoad polls.
        /// </summary>
        private void CaptchaMessageReceived(CaptchaMessage msg)
        {
            _captchaText = msg.Captcha;
            // An empty reply would leave the wait spinning until timeout, so a single space is
            // stored instead and submitted as the answer.
            if (msg.Captcha == string.Empty)
            {
                _captchaText = " "; // OCR fails and returns null.  Space is valid for LIC.
            }
        }

    }
}
