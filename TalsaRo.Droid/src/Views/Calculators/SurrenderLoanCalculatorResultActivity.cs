using Android.App;
using Android.Views;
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
            MenuId = Resource.Menu.calculator_result_menu;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.action_share)
                return base.OnOptionsItemSelected(item);
            ViewModel.DoShare();
            return true;
        }
    }
}
