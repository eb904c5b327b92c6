namespace TalsaRo.Droid.Views
{
    public class QuotationReportCashFlowWithoutSurrenderFragment : BindingFragment
    {
        public QuotationReportCashFlowWithoutSurrenderFragment() : base(Resource.Layout.quotation_report_cash_flow) { }
    }
}
