using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "About Us")]
    public class AboutUsActivity : BaseActivity
    {
        private AboutUsViewModel _viewModel;
        public new AboutUsViewModel ViewModel => _viewModel ?? (_viewModel = (AboutUsViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.aboutus);
        }
    }
}
