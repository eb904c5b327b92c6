namespace TalsaRo.Droid.Views
{
    public class FragmentPremiumDue : BindingFragment
    {
        public FragmentPremiumDue() : base(Resource.Layout.fragment_premium_due) { }
    }
}
