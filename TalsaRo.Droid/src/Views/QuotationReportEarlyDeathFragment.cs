namespace TalsaRo.Droid.Views
{
    public class QuotationReportEarlyDeathFragment : BindingFragment
    {
        public QuotationReportEarlyDeathFragment() : base(Resource.Layout.quotation_report_early_death) { }
    }
}
