using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    [Activity(Label = "Premium Calculator")]
    public class PremiumCalculatorResultActivity : BaseActivity
    {
        private PremiumCalculatorResultViewModel _viewModel;
        public new PremiumCalculatorResultViewModel ViewModel => _viewModel ?? (_viewModel = (PremiumCalculatorResultViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.premium_calculator_result);
        }
    }
}
