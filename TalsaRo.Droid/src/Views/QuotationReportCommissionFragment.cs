namespace TalsaRo.Droid.Views
{
    public class QuotationReportCommissionFragment : BindingFragment
    {
        public QuotationReportCommissionFragment() : base(Resource.Layout.quotation_report_commission) { }
    }
}
