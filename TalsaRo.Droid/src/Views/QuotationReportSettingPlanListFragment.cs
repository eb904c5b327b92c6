namespace TalsaRo.Droid.Views
{
    public class QuotationReportSettingPlanListFragment : BindingFragment
    {
        public QuotationReportSettingPlanListFragment() : base(Resource.Layout.quotation_report_setting_plan_list) { }
    }
}
