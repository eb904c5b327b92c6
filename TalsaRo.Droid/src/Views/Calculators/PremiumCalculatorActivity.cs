using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    /// <summary>
    /// The policy is entered in PolicyDetailFragment, whose save (once the policy validates) calls Save here.
    /// </summary>
    [Activity(Label = "Premium Calculator")]
    public class PremiumCalculatorActivity : BaseActivity, IBaseDataEntry
    {
        private PremiumCalculatorViewModel _viewModel;
        public new PremiumCalculatorViewModel ViewModel => _viewModel ?? (_viewModel = (PremiumCalculatorViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.premium_calculator);
            var frag = new PolicyDetailFragment { ViewModel = ViewModel.PolicyDetailViewModel };
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
        }

        public void Save() => ViewModel.SummaryCommand.Execute(null);
    }
}
