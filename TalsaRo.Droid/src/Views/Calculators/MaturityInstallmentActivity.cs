using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    [Activity(Label = "Maturity Installment")]
    public class MaturityInstallmentActivity : BaseActivity
    {
        private MaturityInstallmentViewModel _viewModel;
        public new MaturityInstallmentViewModel ViewModel => _viewModel ?? (_viewModel = (MaturityInstallmentViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.maturity_installment);
        }
    }
}
