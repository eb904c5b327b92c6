namespace TalsaRo.Droid.Views
{
    public class QuotationReportCashFlowFragment : BindingFragment
    {
        public QuotationReportCashFlowFragment() : base(Resource.Layout.quotation_report_cash_flow) { }
    }
}
