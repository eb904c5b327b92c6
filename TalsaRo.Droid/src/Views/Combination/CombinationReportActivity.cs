using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Combination
{
    [Activity(Label = "Combination Report")]
    public class CombinationReportActivity : BaseActivity
    {
        private CombinationReportViewModel _viewModel;
        public new CombinationReportViewModel ViewModel => _viewModel ?? (_viewModel = (CombinationReportViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.combination_report);
        }
    }
}
