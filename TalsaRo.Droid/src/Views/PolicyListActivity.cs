using Android.Widget;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// A form with a list of plans (combinations, medical calculator): a plan row opens in PolicyDetailFragment, as in the
    /// quotation; its save (once the policy validates) puts the row in the list through Save here.
    /// </summary>
    public abstract class PolicyListActivity<TViewModel> : BaseActivity, IBaseDataEntry where TViewModel : BaseEntryFormViewModel
    {
        private const string POLICY_DETAIL_DIALOG = "PolicyDetail";
        private readonly int _layoutId;
        private MvxSubscriptionToken _showPolicyDetailToken;
        private TViewModel _viewModel;

        protected PolicyListActivity(int layoutId) => _layoutId = layoutId;

        public new TViewModel ViewModel => _viewModel ?? (_viewModel = (TViewModel)base.ViewModel);

        // CombinationViewModel and MedicalCalculatorViewModel share these members by name, not through a type.
        private dynamic Form => ViewModel;

        protected override void OnViewModelSet()
        {
            SetContentView(_layoutId);
            _showPolicyDetailToken = Messenger.Subscribe<ShowPolicyDetailMessage>(msg =>
            {
                if (msg.Sender == ViewModel)
                    ShowPolicyDetail();
            });
            var add = FindViewById<Button>(Resource.Id.btnAdd);
            if (add != null)
                add.Click += (s, e) =>
                {
                    Form.ValidateForNewPolicyDetail();
                    if (ViewModel.ErrorCount != 0)
                        return;
                    Form.AddNewPolicyCommand.Execute(null);
                    ShowPolicyDetail();
                };
        }

        private void ShowPolicyDetail()
        {
            var frag = SupportFragmentManager.FindFragmentByTag(POLICY_DETAIL_DIALOG) as PolicyDetailFragment ?? new PolicyDetailFragment();
            frag.ViewModel = Form.PolicyDetailViewModel;
            frag.Show(SupportFragmentManager, POLICY_DETAIL_DIALOG);
        }

        public void Save()
        {
            Form.AddToList();
            (SupportFragmentManager.FindFragmentByTag(POLICY_DETAIL_DIALOG) as PolicyDetailFragment)?.Dismiss();
        }
    }
}
