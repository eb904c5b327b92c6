using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using MvvmCross.ViewModels;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// The agency's new business from the old portal: the policies whose commencement falls in a
    /// date range, read page by page from the new business list (reached from the menu for general
    /// agents, by its page for CLIA agents). The context must be logged in. Results build up in
    /// Policies, stamped with the agency's user name as FupDownload does.
    /// </summary>
    public class NewPolicyDownload
    {
        private static readonly string CLIA_NEW_POLICY_PAGE = Constants.ServerUrl("https://customer.onlinelic.in/LICEPS/appmanager/CLIA/CLIAHome?_nfpb=true&_pageLabel=clia_search_own_policies_page");
        private const string MENU_LINK = "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr:nth-child(1) > td > div > span > div > table > tbody > tr:nth-child(3) > td > a";
        private const string TABLE = "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > table";
        private readonly IBrowsingContext _context;
        private readonly List<PortalDataImportPolicyRecord> _policies = new List<PortalDataImportPolicyRecord>();

        /// <summary>
        /// Unlike FupDownload's tracker, the list asks no captcha, so the view model is not needed.
        /// </summary>
        public NewPolicyDownload(MvxViewModel viewModel, IBrowsingContext context)
        {
            _context = context;
        }

        public IList<PortalDataImportPolicyRecord> Policies => _policies;

        public async Task DownloadAsync(DateTime startDate, DateTime endDate, Agency agency, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            var prefix = "Agent_new_business_portlet";
            if (PortalDownloadHelper.GetAgentType(_context.Active.Url) == AgencyType.Clia)
            {
                prefix = "cliaOwnPolPortlet_1";
                await _context.OpenAsync(CLIA_NEW_POLICY_PAGE, token);
            }
            else
            {
                var link = _context.Active.QuerySelector<IHtmlAnchorElement>(MENU_LINK) ?? throw new Exception("Link not found for New Policy Download");
                await link.NavigateAsync();
            }
            var form = _context.Active.QuerySelector<IHtmlFormElement>($"#{prefix}newBusinessInput") ?? throw new Exception("Unable to load New Business Criteria Page");
            await form.SubmitAsync(new Dictionary<string, string>
            {
                { prefix + "{actionForm.fromDate}", startDate.ToString("dd/MM/yyyy").Replace('-', '/') },
                { prefix + "{actionForm.toDate}", endDate.ToString("dd/MM/yyyy").Replace('-', '/') }
            });
            var totalPages = _context.Active.QuerySelector<IHtmlElement>($"#{prefix}pageSelectorForm > table > tbody > tr > td:nth-child(2) > span:nth-child(8)")
                ?? throw new Exception("Unable to load New Business Records");
            int.TryParse(totalPages.InnerHtml, out int pages);
            for (int page = 1; page <= pages; page++)
            {
                token.ThrowIfCancellationRequested();
                progress.Report(new ProgressRecord { Percentage = page * 100 / pages, DisplayText = $"Downloading Page {page} of Total Pages {pages}" });
                var table = _context.Active.QuerySelector<IHtmlTableElement>(TABLE) ?? throw new Exception("Unable to read data from New Business Table");
                var rows = table.Rows.Skip(1).Select(r => string.Join("\t", r.Cells.Select(c => c.TextContent.Replace("\n", string.Empty).Trim()))).ToList();
                foreach (var p in PortalDownloadHelper.FupString2PolicyRecord(rows))
                {
                    p.Agency = agency.UserName;
                    if (!_policies.Any(x => x.PolicyNo == p.PolicyNo))
                        _policies.Add(p);
                }
                if (page < pages)
                {
                    var pager = _context.Active.QuerySelector<IHtmlFormElement>($"#{prefix}pageSelectorForm")
                        ?? throw new Exception($"Could not download page {page} of Total Pages {pages}");
                    await pager.SubmitAsync(new Dictionary<string, string>
                    {
                        { prefix + "{actionForm.pageSelect}", "N" },
                        { prefix + "{actionForm.goToPage}", (page + 1).ToString() }
                    });
                }
            }
        }
    }
}
