namespace TalsaRo.Droid.Views
{
    public class QuotationReportOtherPremiumFragment : BindingFragment
    {
        public QuotationReportOtherPremiumFragment() : base(Resource.Layout.quotation_report_other_premium) { }
    }
}
