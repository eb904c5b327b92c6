namespace TalsaRo.Droid.Views
{
    public class QuotationReportCoverPageFragment : BindingFragment
    {
        public QuotationReportCoverPageFragment() : base(Resource.Layout.quotation_report_cover_page) { }
    }
}
