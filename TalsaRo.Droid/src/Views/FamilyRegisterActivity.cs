using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Families")]
    public class FamilyRegisterActivity : PagedRegisterActivity<FamilyRegisterViewModel>
    {
        public FamilyRegisterActivity() : base(Resource.Layout.family_register) { }
    }
}
