namespace TalsaRo.Droid.Views
{
    public class QuotationReportHealthPlanFragment : BindingFragment
    {
        public QuotationReportHealthPlanFragment() : base(Resource.Layout.quotation_report_health_plan) { }
    }
}
