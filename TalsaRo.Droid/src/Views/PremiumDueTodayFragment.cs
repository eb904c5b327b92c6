namespace TalsaRo.Droid.Views
{
    public class PremiumDueTodayFragment : BindingFragment
    {
        public PremiumDueTodayFragment() : base(Resource.Layout.premium_due_today) { }
    }
}
