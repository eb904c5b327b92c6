namespace TalsaRo.Droid.Views
{
    public class QuotationReportSettingReportListFragment : BindingFragment
    {
        public QuotationReportSettingReportListFragment() : base(Resource.Layout.quotation_report_setting_report_list) { }
    }
}
