namespace TalsaRo.Droid.Views
{
    public class PremiumDuePreviousMonthFragment : BindingFragment
    {
        public PremiumDuePreviousMonthFragment() : base(Resource.Layout.premium_due_previous_month) { }
    }
}
