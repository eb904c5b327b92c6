namespace TalsaRo.Droid.Views
{
    public class PremiumDueCurrentMonthFragment : BindingFragment
    {
        public PremiumDueCurrentMonthFragment() : base(Resource.Layout.premium_due_current_month) { }
    }
}
