using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Agencies")]
    public class AgencyRegisterActivity : PagedRegisterActivity<AgencyRegisterViewModel>
    {
        public AgencyRegisterActivity() : base(Resource.Layout.agency_register) { }
    }
}
