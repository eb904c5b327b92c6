using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    /// <summary>
    /// The policy is entered in PolicyDetailFragment, whose save (once the policy validates) calls Save here.
    /// </summary>
    [Activity(Label = "Back Dating")]
    public class BackDatingCalculatorActivity : BaseActivity, IBaseDataEntry
    {
        private BackDatingCalculatorViewModel _viewModel;
        public new BackDatingCalculatorViewModel ViewModel => _viewModel ?? (_viewModel = (BackDatingCalculatorViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.policy_calculator);
            var frag = new PolicyDetailFragment { ViewModel = ViewModel.PolicyDetailViewModel };
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
        }

        public void Save() => ViewModel.SummaryCommand.Execute(null);
    }
}
