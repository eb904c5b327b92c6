using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    /// <summary>
    /// The policy is entered in PolicyDetailFragment, whose save (once the policy validates) calls Save here.
    /// </summary>
    [Activity(Label = "Vested Bonus")]
    public class VestedBonusCalculatorActivity : BaseActivity, IBaseDataEntry
    {
        private VestedBonusCalculatorViewModel _viewModel;
        public new VestedBonusCalculatorViewModel ViewModel => _viewModel ?? (_viewModel = (VestedBonusCalculatorViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.policy_calculator);
            var frag = new PolicyDetailFragment { ViewModel = ViewModel.PolicyDetailViewModel };
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
        }

        public void Save() => ViewModel.SummaryCommand.Execute(null);
    }
}
