namespace TalsaRo.Droid.Views
{
    public class QuotationReportSummaryFragment : BindingFragment
    {
        public QuotationReportSummaryFragment() : base(Resource.Layout.quotation_report_summary) { }
    }
}
