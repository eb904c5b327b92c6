/*
 * Scrapes policy birthdate listings from a portal page that is already loaded in an AngleSharp
 * browsing context and turns them into policy import records. DownloadAsync reads the agency type
 * from the active URL and picks one of two page flows, which differ only in their CSS paths and
 * form field prefixes. Each flow follows the Premium Calendar link, reads the page count, and then
 * walks the pages in order. On each page, ReadTable flattens the HTML table into tab-joined rows,
 * String2PolicyRecord maps those rows to records, and the pager form is submitted to load the next
 * page. Progress goes through one shared ProgressRecord, and cancellation is checked before each
 * page.
 */
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using TalsaRo.Core.Entities;
using TalsaRo.Core.NavigationEntities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalsaRo.Core.Helpers.PortalDownload
{
    /// <summary>
    /// Works on the page that is currently active in the given context, so a caller must already
    /// have the portal's logged-in start page loaded before calling DownloadAsync.
    /// </summary>
    public class BirthdateDownload
    {
        /// <summary>
        /// Every lookup and navigation goes through this one context, so each step changes the
        /// document that the next step reads.
        /// </summary>
        private IBrowsingContext _context = null;
        /// <summary>
        /// The same instance is changed and reported again for every progress step, not created
        /// anew each time.
        /// </summary>
        private ProgressRecord _progressRecord = new ProgressRecord();

        public BirthdateDownload(IBrowsingContext context)
        {
            _context = context;
        }

        #region Async
        /// <summary>
        /// Returns the scraped records with Agency set to the agency's UserName, keeping only the
        /// first record for each PolicyNo. An agency type other than General or Clia throws before
        /// any page is read.
        /// </summary>
        public async Task<IList<PortalDataImportPolicyRecord>> DownloadAsync(Agency agency, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            IList<PortalDataImportPolicyRecord> lstPolicy = new List<PortalDataImportPolicyRecord>();
            IList<PortalDataImportPolicyRecord> lstPolicyHeader = null;

            // The branch depends on the URL of the page active right now, so this has to run
            // before any navigation moves the context away from the start page.
            AgencyType agentType = PortalDownloadHelper.GetAgentType(_context.Active.Url);
            if (agentType == AgencyType.General)
            {
                lstPolicyHeader = await DownloadForNormalAsync(_context, token, progress);
            } else if (agentType == AgencyType.Clia)
            {
                lstPolicyHeader = await DownloadForCliaAsync(_context, token, progress);
            }
            else
            {
                throw new Exception(string.Format("Birthdate download is not supported for agent type {0}", agentType));
            }

            // Each flow already removes repeated policy numbers. This pass removes them again
            // while it stamps the agency name. The linear search makes the pass quadratic in the
            // number of records.
            foreach (PortalDataImportPolicyRecord item in lstPolicyHeader)
            {
                item.Agency = agency.UserName;
                if (lstPolicy.Where(x => x.PolicyNo == item.PolicyNo).FirstOrDefault() == null)
                {
                    lstPolicy.Add(item);
                }                
            }
            return lstPolicy;
        }

        /// <summary>
        /// General-agency flow. It clicks through to the calendar, reads the total page count, and
        /// collects the records from every page in order. If the page count text does not parse,
        /// the loop does not run and the list comes back empty.
        /// </summary>
        private async Task<IList<PortalDataImportPolicyRecord>> DownloadForNormalAsync(IBrowsingContext context, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            List<PortalDataImportPolicyRecord> lstPolicyHeader = new List<PortalDataImportPolicyRecord>();

            // This is an absolute path into the portal's layout, so any change to the portal
            // markup makes it return null, and the method then throws.
            IHtmlAnchorElement premiumCalendar = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(3) > div > table > tbody > tr:nth-child(1) > td > div > span > div > table > tbody > tr:nth-child(5) > td > a");            
            if (premiumCalendar == null)
            {
                throw new Exception("Unable to locate link for Premium Calendar");
            }
            // The 1% report tells the caller that work has started, before the first page's
            // percentage is known.
            _progressRecord.DisplayText = $"Retrieving Pages from portal...";
            _progressRecord.Percentage = 1;
            progress.Report(_progressRecord);

            // Navigation replaces context.Active. The later selectors read the calendar page, not
            // the start page.
            await premiumCalendar.NavigateAsync();
            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }
            
            // The total page count is taken from the eighth span in the pager form's second cell.
            IHtmlElement totalPages = context.Active.QuerySelector<IHtmlElement>("#portlet_30_1pageSelectorForm > table > tbody > tr > td:nth-child(2) > span:nth-child(8)");
            if (totalPages == null)
            {
                throw new Exception("Unable to load Fup Records");
            }
            int noOfPages = 0;
            // If the text is not a whole number, TryParse sets noOfPages to 0, and the method
            // returns an empty list instead of throwing.
            int.TryParse(totalPages.InnerHtml, out noOfPages);
            int pageCompleted = 0;

            if (noOfPages > 0)
            {
                for (int icount = 1; icount <= noOfPages; icount++)
                {                    
                    if (token.IsCancellationRequested)
                    {
                        token.ThrowIfCancellationRequested();
                    }

                    _progressRecord.DisplayText = $"Downloading Page {icount} of Total Pages {noOfPages}";
                    // Integer division. On page 2 of 3, 200 / 3 gives 66, and the last page always
                    // gives 100.
                    _progressRecord.Percentage = (icount * 100) / noOfPages;
                    progress.Report(_progressRecord);

                    // The table is read from whichever page the previous form submission left
                    // active. The first pass reads the page the calendar link opened.
                    IList<String> lstPolicy = ReadTable(context, "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > div > table > tbody > tr > td > div > table > tbody > tr > td > div > div > table");
                    foreach (PortalDataImportPolicyRecord item in String2PolicyRecord(lstPolicy))
                    {
                        // Skips a policy number already collected from an earlier page, so the
                        // first occurrence wins.
                        if (lstPolicyHeader.Where(x => x.PolicyNo == item.PolicyNo).FirstOrDefault() == null)
                        {
                            lstPolicyHeader.Add(item);
                        }
                    }
                    pageCompleted++;
                                        
                    //Go To Next Page
                    IHtmlFormElement form = context.Active.QuerySelector<IHtmlFormElement>("#portlet_30_1pageSelectorForm");
                    Dictionary<string, string> formDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    if (form != null)
                    {
                        formDictionary.Clear();
                        // The pager is asked for page icount + 1. This also happens after the last
                        // page, when it requests noOfPages + 1.
                        formDictionary.Add("portlet_30_1{actionForm.pageSelect}", "N");
                        formDictionary.Add("portlet_30_1{actionForm.goToPage}", (icount + 1).ToString());
                        await form.SubmitAsync(formDictionary);
                    }
                    else
                    {
                        throw new Exception($"Could not download page {icount} of Total Pages {noOfPages}");
                    }
                }
            }
            return lstPolicyHeader;

        }

        /// <summary>
        /// Clia-agency flow. It is the same sequence as the General flow, but the calendar link
        /// sits in a different cell and the pager uses the clia_cust_bday_list_portlet_1 prefix.
        /// </summary>
        private async Task<IList<PortalDataImportPolicyRecord>> DownloadForCliaAsync(IBrowsingContext context, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            List<PortalDataImportPolicyRecord> lstPolicyHeader = new List<PortalDataImportPolicyRecord>();

            // This differs from the General path only in td:nth-child(1) and tr:nth-child(2),
            // which point at the Clia layout's menu cell.
            IHtmlAnchorElement premiumCalendar = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(1) > div > table > tbody > tr:nth-child(2) > td > div > span > div > table > tbody > tr:nth-child(5) > td > a");
            if (premiumCalendar == null)
            {
                throw new Exception("Unable to locate link for Premium Calendar");
            }
            _progressRecord.DisplayText = $"Retrieving Pages from portal...";
            _progressRecord.Percentage = 1;
            progress.Report(_progressRecord);

            await premiumCalendar.NavigateAsync();
            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            // Same page-count rule as the General flow: the eighth span of the second cell, where
            // unparsable text leads to zero pages and an empty result.
            IHtmlElement totalPages = context.Active.QuerySelector<IHtmlElement>("#clia_cust_bday_list_portlet_1pageSelectorForm > table > tbody > tr > td:nth-child(2) > span:nth-child(8)");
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
                    if (token.IsCancellationRequested)
                    {
                        token.ThrowIfCancellationRequested();
                    }

                    _progressRecord.DisplayText = $"Downloading Page {icount} of Total Pages {noOfPages}";
                    _progressRecord.Percentage = (icount * 100) / noOfPages;
                    progress.Report(_progressRecord);

                    // The Clia table sits under span:nth-child(4) and one extra span, so the
                    // General table path would not match here.
                    IList<String> lstPolicy = ReadTable(context, "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > span:nth-child(4) > div > table > tbody > tr > td > div > table > tbody > tr > td > div > span > div > table");
                    foreach (PortalDataImportPolicyRecord item in String2PolicyRecord(lstPolicy))
                    {
                        if (lstPolicyHeader.Where(x => x.PolicyNo == item.PolicyNo).FirstOrDefault() == null)
                        {
                            lstPolicyHeader.Add(item);
                        }
                    }
                    pageCompleted++;

                    //Go To Next Page
                    IHtmlFormElement form = context.Active.QuerySelector<IHtmlFormElement>("#clia_cust_bday_list_portlet_1pageSelectorForm");
                    Dictionary<string, string> formDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    if (form != null)
                    {
                        formDictionary.Clear();
                        // The field names must carry the pager's portlet prefix, or the form posts
                        // fields the portal does not recognise.
                        formDictionary.Add("clia_cust_bday_list_portlet_1{actionForm.pageSelect}", "N");
                        formDictionary.Add("clia_cust_bday_list_portlet_1{actionForm.goToPage}", (icount + 1).ToString());
                        await form.SubmitAsync(formDictionary);
                    }
                    else
                    {
                        throw new Exception($"Could not download page {icount} of Total Pages {noOfPages}");
                    }
                }
            }
            return lstPolicyHeader;

        }


        #endregion

        /// <summary>
        /// Turns the table at tableCssPath into one string per row, with the cells joined by tabs.
        /// The row at index 0 is left out. If no table matches, it throws. A table with only that
        /// first row gives an empty list.
        /// </summary>
        private IList<String> ReadTable(IBrowsingContext context, string tableCssPath)
        {
            List<String> rows = new List<String>();
            IHtmlTableElement table = context.Active.QuerySelector<IHtmlTableElement>(tableCssPath);
            if (table != null)
            {
                var cells = new List<string>();
                var count = 0;
                foreach (IHtmlTableRowElement row in table.Rows)
                {
                    foreach (IHtmlTableCellElement cell in row.Cells)
                    {
                        // Newlines are removed and the text is trimmed so that a cell spread over
                        // several lines becomes one field. A tab inside a cell's text would still
                        // add an extra field when the row is split later.
                        cells.Add(cell.Text().Replace("\n", string.Empty).Trim());
                    }

                    // count is 0 only for the first row, so that row is dropped. Cells are still
                    // collected for it and then cleared below.
                    if (count > 0)
                    {
                        rows.Add(string.Join("\t", cells));
                    }
                    count++;
                    cells.Clear();
                }
                return rows;
            }
            // This is reached only when the selector matches no table element on the active page.
            throw new Exception($"Unable to read data from FUP Table");
        }

        #region Mapping From String to Entity
        /// <summary>
        /// Maps each tab-joined row to a selected record carrying a policy number, a name and
        /// possibly a date of birth. Rows that do not split into exactly four fields are dropped
        /// without any error.
        /// </summary>
        public IList<PortalDataImportPolicyRecord> String2PolicyRecord(IList<string> lst)
        {
            IList<PortalDataImportPolicyRecord> lstPolicy = new List<PortalDataImportPolicyRecord>();
            int row = 0;
            foreach (string s in lst)
            {
                row++;
                string[] line = s.Split('\t');
                // For example, "1\tHOLDER\t<date>\t12345" splits into four fields. A row with an
                // extra tab inside a cell splits into five and is skipped.
                if (line.Count() == 4)
                {                    
                    // Field 3 holds the policy number and field 1 the name. Field 0 is not read.
                    string policyNo = line[3].Trim();
                    string name = line[1].Trim();

                    PortalDataImportPolicyRecord polHeader = new PortalDataImportPolicyRecord();
                    polHeader.PolicyNo = policyNo;
                    polHeader.HolderName = name;
                    polHeader.PrintName = name;
                    polHeader.Selected = true;
                    // The date of birth is set only when field 2 is non-empty and Helper.DateParse
                    // accepts it. Otherwise Dob stays at the new record's value.
                    if (!String.IsNullOrEmpty(line[2]))
                    {
                        if (polHeader.Dob == DateTime.MinValue)
                        {
                            DateTime dtTemp = DateTime.MinValue;
                            if (Helper.DateParse(line[2].Trim(), out dtTemp))
                            {
                                polHeader.Dob = dtTemp;
                            }
                        }

                    }
                    lstPolicy.Add(polHeader);
                }                
            }
            return lstPolicy;
        }
        #endregion
    };
}
