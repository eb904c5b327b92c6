using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    [Activity(Label = "Yield Calculator")]
    public class YieldCalculatorActivity : BaseActivity
    {
        private YieldCalculatorViewModel _viewModel;
        public new YieldCalculatorViewModel ViewModel => _viewModel ?? (_viewModel = (YieldCalculatorViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.yield_calculator);
        }
    }
}
