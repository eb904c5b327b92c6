using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    [Activity(Label = "Surrender / Loan")]
    public class SurrenderLoanCalculatorResultActivity : BaseActivity
    {
        private SurrenderLoanCalculatorResultViewModel _viewModel;
        public new SurrenderLoanCalculatorResultViewModel ViewModel => _viewModel ?? (_viewModel = (SurrenderLoanCalculatorResultViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.surrender_loan_calculator_result);
        }
    }
}
