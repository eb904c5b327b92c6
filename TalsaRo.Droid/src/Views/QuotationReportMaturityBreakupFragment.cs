namespace TalsaRo.Droid.Views
{
    public class QuotationReportMaturityBreakupFragment : BindingFragment
    {
        public QuotationReportMaturityBreakupFragment() : base(Resource.Layout.quotation_report_maturity_breakup) { }
    }
}
