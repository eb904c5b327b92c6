namespace TalsaRo.Droid.Views
{
    public class QuotationReportMedicalFragment : BindingFragment
    {
        public QuotationReportMedicalFragment() : base(Resource.Layout.quotation_report_medical) { }
    }
}
