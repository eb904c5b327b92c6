using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Combination
{
    [Activity(Label = "Retirement")]
    public class RetirementActivity : PolicyListActivity<RetirementViewModel>
    {
        public RetirementActivity() : base(Resource.Layout.retirement) { }
    }
}
