using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Agency")]
    public class AgencyActivity : BaseActivity
    {
        private AgencyViewModel _viewModel;
        public new AgencyViewModel ViewModel => _viewModel ?? (_viewModel = (AgencyViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.agency);
        }
    }
}
