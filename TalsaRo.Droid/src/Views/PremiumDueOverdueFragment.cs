namespace TalsaRo.Droid.Views
{
    public class PremiumDueOverdueFragment : BindingFragment
    {
        public PremiumDueOverdueFragment() : base(Resource.Layout.premium_due_overdue) { }
    }
}
