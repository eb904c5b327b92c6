namespace TalsaRo.Droid.Views
{
    public class QuotationReportPermanentDisabilityFragment : BindingFragment
    {
        public QuotationReportPermanentDisabilityFragment() : base(Resource.Layout.quotation_report_permanent_disability) { }
    }
}
