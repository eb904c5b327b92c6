namespace TalsaRo.Droid.Views
{
    public class PremiumDueNextMonthFragment : BindingFragment
    {
        public PremiumDueNextMonthFragment() : base(Resource.Layout.premium_due_next_month) { }
    }
}
