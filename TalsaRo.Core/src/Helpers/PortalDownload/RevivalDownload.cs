/*
 * Scrapes revival policy rows from an agent portal that is already loaded in an AngleSharp
 * browsing context. DownloadAsync reads the agent type from the active URL and runs the General or
 * the Clia path. Each path follows a menu link and reads the page count. Then, for each page, it
 * reads the results table, turns its rows into PortalDataImportPolicyRecord objects and submits
 * the page-selector form to load the next page. One ProgressRecord is updated in place and
 * reported at each step, and cancellation is checked after the link navigation and at the start of
 * each page.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using AngleSharp;
using TalsaRo.Core.NavigationEntities;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    public class RevivalDownload
    {
        /// <summary>
        /// Every method reads and navigates this context's Active document; it must already be on
        /// the portal page that holds the revival link.
        /// </summary>
        private IBrowsingContext _context;

        /// <summary>
        /// Starts at construction time and is reset after each successful page-form submit.
        /// </summary>
        DateTime lastExecutionDateTime = DateTime.Now;

        /// <summary>
        /// Shared by both download paths and updated in place before each Report call.
        /// </summary>
        ProgressRecord _progressRecord = new ProgressRecord();

        public RevivalDownload(IBrowsingContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Picks the download path from the agent type in the current portal URL. Only General and
        /// Clia have a path, so any other type throws an exception naming the unsupported type.
        /// Records are returned with the first one per policy number kept.
        /// </summary>
        public async Task<IList<PortalDataImportPolicyRecord>> DownloadAsync(CancellationToken token, IProgress<ProgressRecord> progress)
        {
            IList<PortalDataImportPolicyRecord> result = new List<PortalDataImportPolicyRecord>();

            IList<PortalDataImportPolicyRecord> temp = null;

            var biAgencyCode = PortalDownloadHelper.GetAgentType(_context.Active.Url);

            if (biAgencyCode == AgencyType.General)
            {
                temp = await DownloadForNormalAsync(_context, token, progress);
            }
            else if (biAgencyCode == AgencyType.Clia)
            {
                temp = await DownloadForCliaAsync(_context, token, progress);
            }
            else
            {
                throw new Exception(string.Format("Revival download is not supported for agent type {0}", biAgencyCode));
            }

            // Where scans result once per item, so the cost grows with the square of the count;
            // 500 records mean up to about 124,750 comparisons. Records whose PolicyNo is null
            // also match each other, so only the first of them survives.
            foreach (var item in temp)
            {
                var record = result.Where(x => x.PolicyNo == item.PolicyNo).FirstOrDefault();
                if (record == null)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the General portal layout. After the revival link it walks the paged table; for
        /// page icount it merges new policy numbers into result and submits the selector asking for
        /// page icount+1. It throws if the link, the page-count element, the table or the page form
        /// is missing.
        /// </summary>
        private async Task<IList<PortalDataImportPolicyRecord>> DownloadForNormalAsync(IBrowsingContext context, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            var result = new List<PortalDataImportPolicyRecord>();

            // An absolute CSS path to the link in row 2 of the menu table; any change to the
            // layout makes it null, which leads to the exception below.
            var anchorRevival = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr:nth-child(1) > td > div > span > div > table > tbody > tr:nth-child(2) > td > a");

            if (anchorRevival == null)
            {
                throw new Exception("Unable to locate link for Revival");
            }

            // Reported before navigating, so the caller shows activity at 1% while the first page
            // loads.
            _progressRecord.DisplayText = "Retrieving Pages from portal...";
            _progressRecord.Percentage = 1;
            progress.Report(_progressRecord);

            await anchorRevival.NavigateAsync();

            // Checked after navigation, so a cancel during the request stops before any parsing;
            // the throw is an OperationCanceledException.
            if (token.IsCancellationRequested) { token.ThrowIfCancellationRequested(); }

            // The eighth span of the page-selector form holds the total page count as text.
            var totalPages = context.Active.QuerySelector<IHtmlElement>("#Agent_laps_policy_portletpageSelectorForm > table > tbody > tr > td:nth-child(2) > span:nth-child(8)");

            if (totalPages == null)
            {
                throw new Exception("Unable to load Fup Records");
            }

            int noOfPages = 0;

            // If the text is not an integer, TryParse leaves 0, so the loop is skipped and an
            // empty list comes back instead of an error.
            int.TryParse(totalPages.InnerHtml, out noOfPages);

            int pageCompleted = 0;
            if (noOfPages > 0)
            {
                for (int icount = 1; icount <= noOfPages; icount++)
                {
                    if (token.IsCancellationRequested) { token.ThrowIfCancellationRequested(); }

                    _progressRecord.DisplayText = string.Format("Downloading Page {0} of Total Pages {1}", icount, noOfPages);
                    // An integer percentage of pages started: page 3 of 8 gives 300/8 = 37. It is
                    // set before the page is read, so 100 appears as the last page begins.
                    _progressRecord.Percentage = icount * 100 / noOfPages;
                    progress.Report(_progressRecord);
                    var lst = ReadTable(context, "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > table");

                    var tempdata = String2PolicyRecord(lst);

                    foreach (var item in tempdata)
                    {
                        // Keeps only the first record for each PolicyNo across all pages.
                        var record = result.Where(x => x.PolicyNo == item.PolicyNo).FirstOrDefault();
                        if (record == null)
                        {
                            result.Add(item);
                        }
                    }
                    pageCompleted++;

                    var parentForm = context.Active.QuerySelector<IHtmlFormElement>("#Agent_laps_policy_portletpageSelectorForm");

                    // On the last page this asks for page noOfPages+1; the loop then ends, so that
                    // response is never read.
                    var formData = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "Agent_laps_policy_portlet{actionForm.pageSelect}", "N" },
                    { "Agent_laps_policy_portlet{actionForm.goToPage}", (icount + 1).ToString() },
                };

                    if (parentForm != null)
                    {
                        // The response becomes the active document, which the next iteration's
                        // ReadTable and form lookup read.
                        await parentForm.SubmitAsync(formData, false);
                        lastExecutionDateTime = DateTime.Now;
                    }
                    else
                    {
                        // A missing form aborts the whole download, and the pages already read are
                        // lost with the exception.
                        throw new Exception(string.Format("Could not download page {0} of Total Pages {1}", icount, noOfPages));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The same flow as DownloadForNormalAsync, but with the Clia layout's link in menu row 3
        /// and the inscliaAgtLapPol form and field names; no 1% progress is reported before
        /// navigating.
        /// </summary>
        private async Task<IList<PortalDataImportPolicyRecord>> DownloadForCliaAsync(IBrowsingContext context, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            var result = new List<PortalDataImportPolicyRecord>();

            var anchorRevival = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr > td > div > span > div > table > tbody > tr:nth-child(3) > td > a");

            if (anchorRevival == null)
            {
                throw new Exception("Unable to locate link for Revival");
            }

            await anchorRevival.NavigateAsync();

            if (token.IsCancellationRequested) { token.ThrowIfCancellationRequested(); }

            var totalPages = context.Active.QuerySelector<IHtmlElement>("#inscliaAgtLapPolpageSelectorForm > table > tbody > tr > td:nth-child(2) > span:nth-child(8)");

            if (totalPages == null)
            {
                throw new Exception("Unable to load Fup Records");
            }

            int noOfPages = 0;

            int.TryParse(totalPages.InnerHtml, out noOfPages);

            int pageCompleted = 0;
            if (noOfPages > 0)
            {
                for (int icount = 1; icount <= noOfPages; icount++)
                {
                    if (token.IsCancellationRequested) { token.ThrowIfCancellationRequested(); }

                    _progressRecord.DisplayText = string.Format("Downloading Page {0} of Total Pages {1}", icount, noOfPages);
                    _progressRecord.Percentage = icount * 100 / noOfPages;
                    progress.Report(_progressRecord);
                    // Uses the same table path as the General layout.
                    var lst = ReadTable(context, "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > table");

                    foreach (var item in String2PolicyRecord(lst))
                    {
                        var record = result.Where(x => x.PolicyNo == item.PolicyNo).FirstOrDefault();
                        if (record == null)
                        {
                            result.Add(item);
                        }
                    }
                    pageCompleted++;

                    var parentForm = context.Active.QuerySelector<IHtmlFormElement>("#inscliaAgtLapPolpageSelectorForm");

                    var formData = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                {
                    { "inscliaAgtLapPol{actionForm.pageSelect}", "N" },
                    { "inscliaAgtLapPol{actionForm.goToPage}", (icount + 1).ToString() },
                };

                    if (parentForm != null)
                    {
                        await parentForm.SubmitAsync(formData, false);
                        lastExecutionDateTime = DateTime.Now;
                    }
                    else
                    {
                        throw new Exception(string.Format("Could not download page {0} of Total Pages {1}", icount, noOfPages));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Flattens a table into one string per data row: cell text has its newlines removed, is
        /// trimmed and is joined with tabs, and row 0 is skipped as the header. A table with only a
        /// header gives an empty list, and a missing table throws.
        /// </summary>
        private IList<string> ReadTable(IBrowsingContext context, string tableCssPath)
        {
            var result = new List<string>();
            IHtmlTableElement table = context.Active.QuerySelector<IHtmlTableElement>(tableCssPath);

            if (table != null)
            {
                var cellText = new List<string>();
                int iRow = 0;
                foreach (IHtmlTableRowElement row in table.Rows)
                {
                    foreach (IHtmlTableCellElement cell in row.Cells)
                    {
                        // Newlines are removed but tabs are not, so a cell that contains a tab
                        // splits into extra fields later and fails the 8-field check in
                        // String2PolicyRecord.
                        cellText.Add(cell.Text().Replace("\n", string.Empty).Trim());
                    }

                    if (iRow > 0)
                    {
                        result.Add(string.Join("\t", cellText));
                    }
                    iRow++;
                    // Cleared after each row so the same list collects the next row's cells.
                    cellText.Clear();
                }
                return result;
            }
            else
            {
                throw new Exception("Unable to read data from FUP Table");
            }
        }

        /// <summary>
        /// Turns tab-joined rows into records, and rows without exactly 8 fields are dropped
        /// without notice. Field 1 gives policy number and name, 2 the premium, 3 the Fup date and
        /// 4 the mode; fields 0, 5, 6 and 7 are not read. Every record is marked Selected.
        /// </summary>
        public IList<PortalDataImportPolicyRecord> String2PolicyRecord(IList<string> lst)
        {
            IList<PortalDataImportPolicyRecord> result = new List<PortalDataImportPolicyRecord>();
            int iRow = 0;
            foreach (var row in lst)
            {
                iRow++;
                var items = row.Split('\t');

                if (items.Count() == 8)
                {
                    // For example, "123456 SOME NAME" gives the policy number "123456" and the
                    // name "SOME NAME".
                    var policynoWithName = items[1].Trim();
                    var policyno = GetPolicyNoFromPolicyWithNo(policynoWithName);
                    var name = GetNameFromPolicyWithNo(policynoWithName);

                    PortalDataImportPolicyRecord r = new PortalDataImportPolicyRecord();
                    r.PolicyNo = policyno;
                    r.Selected = true;
                    if (!string.IsNullOrEmpty(items[1]) && string.IsNullOrEmpty(r.HolderName))
                    {
                        r.HolderName = name;
                    }

                    if (!string.IsNullOrEmpty(items[2]) && r.Premium == 0)
                    {
                        decimal dtemp = decimal.Zero;
                        // Commas are removed first, so "12,345.50" becomes 12345.50; a value that
                        // does not parse leaves Premium unset.
                        if (decimal.TryParse(items[2].Trim().Replace(",", string.Empty), out dtemp))
                        {
                            r.Premium = dtemp;
                        }
                    }

                    if (!string.IsNullOrEmpty(items[3]) && r.Fup == DateTime.MinValue)
                    {
                        DateTime dtemp = DateTime.MinValue;
                        // A date that fails to parse leaves Fup untouched.
                        if (Helper.DateParse(items[3].Trim(), out dtemp))
                        {
                            r.Fup = dtemp;
                        }
                    }

                    if (!string.IsNullOrEmpty(items[4]))
                    {
                        // The trimmed mode text is mapped by PortalDownloadHelper.String2Mode.
                        r.Mode = PortalDownloadHelper.String2Mode(items[4].Trim());
                    }

                    result.Add(r);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the text before the first space when the string has one, otherwise the whole
        /// string; the input is already trimmed, so the first part is not empty.
        /// </summary>
        private string GetPolicyNoFromPolicyWithNo(string s)
        {
            var splitedString = s.Split(' ');

            if (splitedString.Count() > 1)
            {
                return splitedString[0].Trim();
            }

            return s;
        }

        /// <summary>
        /// Removes the policy number and trims, so "123 X Y" gives "X Y". Replace removes every
        /// occurrence, and a string with no space gives an empty name because the whole string is
        /// the policy number.
        /// </summary>
        private string GetNameFromPolicyWithNo(string s)
        {
            var policyno = GetPolicyNoFromPolicyWithNo(s);
            return s.Replace(policyno, string.Empty).Trim();
        }
    }
}
