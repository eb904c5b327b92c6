using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    [Activity(Label = "BMI Calculator")]
    public class BmiCalculatorActivity : BaseActivity
    {
        private BmiCalculatorViewModel _viewModel;
        public new BmiCalculatorViewModel ViewModel => _viewModel ?? (_viewModel = (BmiCalculatorViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.bmi_calculator);
        }
    }
}
