using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Combination
{
    [Activity(Label = "Child Care")]
    public class ChildCareActivity : PolicyListActivity<ChildCareViewModel>
    {
        public ChildCareActivity() : base(Resource.Layout.child_care) { }
    }
}
