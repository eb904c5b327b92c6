
/*
 * Parameters handed to the quotation report screen after a quotation is saved.
 */
namespace TalsaRo.Core.ViewModels
{
    public class QuotationReportParam
    {
        public string Ids { get; set; }
        public string IncomeTax { get; set; }
        public DataEntryType DataEntryType { get; set; }
    }

}
