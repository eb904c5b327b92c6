using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Combination
{
    [Activity(Label = "Combinations")]
    public class CombinationRegisterActivity : PagedRegisterActivity<CombinationRegisterViewModel>
    {
        public CombinationRegisterActivity() : base(Resource.Layout.combination_register) { }
    }
}
