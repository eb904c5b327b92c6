using Android.App;
using Android.Widget;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Combination
{
    /// <summary>
    /// A plan row opens in PolicyDetailFragment, as in the quotation; its save (once the policy validates)
    /// puts the row in the list through Save here.
    /// </summary>
    [Activity(Label = "Child Care")]
    public class ChildCareActivity : BaseActivity, IBaseDataEntry
    {
        private const string POLICY_DETAIL_DIALOG = "PolicyDetail";
        private MvxSubscriptionToken _showPolicyDetailToken;
        private ChildCareViewModel _viewModel;
        public new ChildCareViewModel ViewModel => _viewModel ?? (_viewModel = (ChildCareViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.child_care);
            _showPolicyDetailToken = Messenger.Subscribe<ShowPolicyDetailMessage>(msg =>
            {
                if (msg.Sender == ViewModel)
                    ShowPolicyDetail();
            });
            var add = FindViewById<Button>(Resource.Id.btnAdd);
            if (add != null)
                add.Click += (s, e) =>
                {
                    ViewModel.ValidateForNewPolicyDetail();
                    if (ViewModel.ErrorCount != 0)
                        return;
                    ViewModel.AddNewPolicyCommand.Execute(null);
                    ShowPolicyDetail();
                };
        }

        private void ShowPolicyDetail()
        {
            var frag = SupportFragmentManager.FindFragmentByTag(POLICY_DETAIL_DIALOG) as PolicyDetailFragment ?? new PolicyDetailFragment();
            frag.ViewModel = ViewModel.PolicyDetailViewModel;
            frag.Show(SupportFragmentManager, POLICY_DETAIL_DIALOG);
        }

        public void Save()
        {
            ViewModel.AddToList();
            (SupportFragmentManager.FindFragmentByTag(POLICY_DETAIL_DIALOG) as PolicyDetailFragment)?.Dismiss();
        }
    }
}
