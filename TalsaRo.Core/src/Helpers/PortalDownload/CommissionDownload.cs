/*
 * Scrapes the commission calendar for a date range from a portal page that is already open in an
 * AngleSharp browsing context, and builds policy import records from it. DownloadAsync picks a
 * flow by the agency type in the active URL. The General flow follows the calendar link, submits
 * the criteria form with the two dates, then reads the page count. After that it alternates
 * between ReadTable, String2PolicyRecord and a pager form submission for each page. Progress goes
 * through one shared ProgressRecord, cancellation is checked between steps, and records are kept
 * once per policy number.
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
    public class CommissionDownload
    {
        /// <summary>
        /// The one context that all navigation and form submissions go through. Each submission
        /// replaces the page that the next selector reads.
        /// </summary>
        private IBrowsingContext _context = null;        
        /// <summary>
        /// Set at construction and updated after each form submission to the time it returned.
        /// </summary>
        private DateTime lastExecutionDateTime = DateTime.Now;
        /// <summary>
        /// The same instance is changed and reported again at every progress step.
        /// </summary>
        private ProgressRecord _progressRecord = new ProgressRecord();

        public CommissionDownload(IBrowsingContext context)
        {
            _context = context;
        }

        #region Async
        /// <summary>
        /// Returns the records for the range with Agency set to agency.UserName, keeping only the
        /// first record per PolicyNo. Agency types other than General and Clia throw.
        /// </summary>
        public async Task<IList<PortalDataImportPolicyRecord>> DownloadAsync(DateTime startDate, DateTime endDate, Agency agency, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            IList<PortalDataImportPolicyRecord> lstPolicy = new List<PortalDataImportPolicyRecord>();
            IList<PortalDataImportPolicyRecord> lstPolicyHeader = null;
            
            // The agency type comes from the URL active when the call is made, so this must run
            // before any navigation.
            AgencyType agentType = PortalDownloadHelper.GetAgentType(_context.Active.Url);
            if (agentType == AgencyType.General)
            {
                lstPolicyHeader = await DownloadForNormalAsync(_context, startDate, endDate, token, progress);
            } else if (agentType == AgencyType.Clia)
            {
                lstPolicyHeader = await DownloadForCliaAsync(_context, startDate, endDate, token, progress);
            }
            else
            {
                throw new Exception(string.Format("Commission download is not supported for agent type {0}", agentType));
            }

            // The agency name is stamped on each record, and a second duplicate pass runs over the
            // records already de-duplicated in the flow. The Where/FirstOrDefault search makes the
            // pass quadratic.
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
        /// The order matters: follow the calendar link, post the date criteria, read the page
        /// count, then read and page through the results. Each step reads the document the step
        /// before it produced.
        /// </summary>
        private async Task<IList<PortalDataImportPolicyRecord>> DownloadForNormalAsync(IBrowsingContext context, DateTime startDate, DateTime endDate, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            List<PortalDataImportPolicyRecord> lstPolicyHeader = new List<PortalDataImportPolicyRecord>();

            // This is an absolute layout path. If the portal's menu markup changes, it no longer
            // matches and the method throws.
            IHtmlAnchorElement commCalendar = context.Active.QuerySelector<IHtmlAnchorElement>("body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(1) > div > table > tbody > tr:nth-child(2) > td > div > span > div > table > tbody > tr:nth-child(1) > td > a");
            if (commCalendar == null)
            {
                throw new Exception("Unable to locate link for Commission Calendar");
            }
            _progressRecord.DisplayText = $"Retrieving Pages from portal...";
            _progressRecord.Percentage = 1;
            progress.Report(_progressRecord);

            await commCalendar.NavigateAsync();
            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }
            
            // This finds the first radio input in the third row of the criteria table.
            IHtmlInputElement typeDateCreate = context.Active.QuerySelector<IHtmlInputElement>("#Agent_comm_cal_portletagentCommCalInput > table > tbody > tr:nth-child(3) > td > input[type=\"radio\"]:nth-child(1)");
            if (typeDateCreate != null)
            {
                // Setting the checked attribute marks the radio in the DOM before the form is
                // submitted. If the radio is not found, the form is submitted without it.
                typeDateCreate.SetAttribute("checked", "");
            }
            Dictionary<string, string> formDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Inside a .NET format string, "/" stands for the culture's date separator, so a
            // culture using "-" would produce dashes. Replace puts the slashes back. A date with
            // day 5 and month 3 becomes "05/03/" followed by the four-digit year.
            formDictionary.Add("Agent_comm_cal_portlet{actionForm.fromDate}", startDate.ToString("dd/MM/yyyy").Replace('-','/') );
            formDictionary.Add("Agent_comm_cal_portlet{actionForm.toDate}", endDate.ToString("dd/MM/yyyy").Replace('-', '/') );
            // The criteria form is submitted with just the two date fields added to the
            // dictionary. After the call, context.Active is the results page.
            IHtmlFormElement form = context.Active.QuerySelector<IHtmlFormElement>("#Agent_comm_cal_portletagentCommCalInput");
            if (form != null)
            {
                await form.SubmitAsync(formDictionary);
                lastExecutionDateTime = DateTime.Now;
            }
            else
            {
                throw new Exception("Unable to load Commission Calendar Criteria Page");
            }

            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }

            // The total page count sits in the eighth span of the results pager's second cell.
            IHtmlElement totalPages = context.Active.QuerySelector<IHtmlElement>("#Agent_comm_cal_portletpageSelectorForm > table > tbody > tr > td:nth-child(2) > span:nth-child(8)");
            if (totalPages == null)
            {
                throw new Exception("Unable to load Fup Records");
            }
            int noOfPages = 0;
            // If the text does not parse, noOfPages stays 0, the loop is skipped and an empty list
            // is returned.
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
                    // Integer percentage. Page 1 of 4 reports 25, page 3 of 4 reports 75, and the
                    // last page reports 100.
                    _progressRecord.Percentage = (icount * 100) / noOfPages;
                    progress.Report(_progressRecord);

                    // This reads the table from the page left by the previous submission: first
                    // the criteria result, then each pager result.
                    IList<String> lstPolicy = ReadTable(context, "body > div > div > div.bea-portal-book-primary > div > div > table > tbody > tr > td:nth-child(2) > div > table > tbody > tr > td > div > span > div > div > div > table > tbody > tr > td > div > table > tbody > tr > td > div > span > div > table");
                    foreach (PortalDataImportPolicyRecord item in String2PolicyRecord(lstPolicy))
                    {
                        if (lstPolicyHeader.Where(x => x.PolicyNo == item.PolicyNo).FirstOrDefault() == null)
                        {
                            lstPolicyHeader.Add(item);
                        }
                    }
                    pageCompleted++;
                                        
                    //Go To Next Page
                    form = context.Active.QuerySelector<IHtmlFormElement>("#Agent_comm_cal_portletpageSelectorForm");
                    if (form != null)
                    {
                        formDictionary.Clear();
                        formDictionary.Add("Agent_comm_cal_portlet{actionForm.pageSelect}", "N");
                        // This asks for page icount + 1, including once more after the final page.
                        formDictionary.Add("Agent_comm_cal_portlet{actionForm.goToPage}", (icount + 1).ToString());
                        await form.SubmitAsync(formDictionary);
                        lastExecutionDateTime = DateTime.Now;
                    }
                    else
                    {
                        throw new Exception($"Could not download page {icount} of Total Pages {noOfPages}");
                    }
                }
            }
            return lstPolicyHeader;

        }

        private async Task<IList<PortalDataImportPolicyRecord>> DownloadForCliaAsync(IBrowsingContext context, DateTime startDate, DateTime endDate, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            List<PortalDataImportPolicyRecord> lstPolicyHeader = new List<PortalDataImportPolicyRecord>();

            return lstPolicyHeader;
        }

        #endregion

        /// <summary>
        /// Flattens the table at tableCssPath into tab-joined strings, one per row, leaving out the
        /// row at index 0. If no table matches, it throws.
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
                        // Each cell's text has its newlines removed and is trimmed, so that a
                        // field that wraps onto several lines stays a single field.
                        cells.Add(cell.Text().Replace("\n", string.Empty).Trim());
                    }

                    // Only the row at index 0 is skipped. Its cells are still gathered and then
                    // cleared.
                    if (count > 0)
                    {
                        rows.Add(string.Join("\t", cells));
                    }
                    count++;
                    cells.Clear();
                }
                return rows;
            }
            throw new Exception($"Unable to read data from FUP Table");
        }

        #region Mapping From String to Entity
        /// <summary>
        /// Maps each tab-joined row to a selected record. Field 1 holds the policy number and name,
        /// 2 the commencement date, 3 the plan and term, 4 the mode, 5 the premium, and 7 the Fup
        /// date. Field 6 is not read. Unlike the birthdate mapping, field counts are not checked,
        /// so a row with fewer than eight fields throws IndexOutOfRangeException.
        /// </summary>
        public IList<PortalDataImportPolicyRecord> String2PolicyRecord(IList<string> lst)
        {
            IList<PortalDataImportPolicyRecord> lstPolicy = new List<PortalDataImportPolicyRecord>();
            int row = 0;
            foreach (string s in lst)
            {
                row++;
                string[] line = s.Split('\t');

                string firsttext = line[1].Trim();
                // For "123456 HOLDER NAME", the policy number is "123456" and the name is "HOLDER
                // NAME". If the text has no space, the whole text becomes the policy number and
                // the name is empty.
                string policyNo = GetPolicyNoFromPolicyWithNo(firsttext);
                string name = GetNameFromPolicyWithNo(firsttext);

                PortalDataImportPolicyRecord polHeader = new PortalDataImportPolicyRecord();
                polHeader.PolicyNo = policyNo;                
                polHeader.Selected = true;                
                if (!String.IsNullOrEmpty(line[1]))
                {
                    if (String.IsNullOrEmpty(polHeader.HolderName))
                    {
                        polHeader.HolderName = name;
                    }
                }
                if (!String.IsNullOrEmpty(line[2]))
                {
                    if (polHeader.Doc == DateTime.MinValue)
                    {
                        DateTime dtTemp = DateTime.MinValue;
                        // Doc is set only when Helper.DateParse accepts the trimmed text.
                        // Otherwise it keeps the new record's value.
                        if (Helper.DateParse(line[2].Trim(), out dtTemp))
                        {
                            polHeader.Doc = dtTemp;
                        }
                    }                    
                }
                if (!String.IsNullOrEmpty(line[3]))
                {
                    if (String.IsNullOrEmpty(polHeader.PlanNo))
                    {
                        // For "814 20", PlanNo becomes "814". Removing that text from the field
                        // leaves "20", which parses to a Term of 20. If what is left is not a
                        // number, Term is not set.
                        string[] planNoTerm = line[3].Trim().Split(' ');
                        polHeader.PlanNo = planNoTerm[0].Trim();
                        string Term = line[3].Replace(polHeader.PlanNo, string.Empty).Trim();
                        int iTemp = 0;
                        if (int.TryParse(Term, out iTemp))
                        {
                            polHeader.Term = iTemp;
                        }
                    }
                }
                if (!String.IsNullOrEmpty(line[4]))
                {
                    // How the mode text becomes a mode value is left to
                    // PortalDownloadHelper.String2Mode.
                    polHeader.Mode = PortalDownloadHelper.String2Mode(line[4].Trim());
                }
                if (!String.IsNullOrEmpty(line[5]))
                {
                    if (polHeader.Premium == 0)
                    {
                        decimal dtTemp;
                        dtTemp = 0;
                        // Commas are stripped first, so "12,345.50" parses as 12345.50. If parsing
                        // fails, Premium is not assigned.
                        if (decimal.TryParse(line[5].Trim().Replace(",", string.Empty), out dtTemp))
                        {
                            polHeader.Premium = dtTemp;
                        }
                    }
                }
                if (!String.IsNullOrEmpty(line[7]))
                {
                    if (polHeader.Fup == DateTime.MinValue)
                    {
                        DateTime dtTemp = DateTime.MinValue;
                        // Field 7 becomes Fup only when it is non-empty and Helper.DateParse
                        // accepts it.
                        if (Helper.DateParse(line[7].Trim(), out dtTemp))
                        {
                            polHeader.Fup = dtTemp;
                        }
                    }                    
                }                
                lstPolicy.Add(polHeader);
            }
            return lstPolicy;
        }

        /// <summary>
        /// Returns the text before the first space when the text has at least one space. Otherwise
        /// it returns the whole text unchanged.
        /// </summary>
        private string GetPolicyNoFromPolicyWithNo(string s)
        {
            string[] cnp = s.Split(' ');
            if (cnp.Count() > 1)
            {
                return cnp[0].Trim();
            }
            return s;
        }

        private string GetNameFromPolicyWithNo(string s)
        {
            string policyNo = GetPolicyNoFromPolicyWithNo(s);
            // Replace removes every occurrence of the policy number, not just the leading one, and
            // then the result is trimmed.
            return s.Replace(policyNo, string.Empty).Trim();
        }
        #endregion
    };
}
