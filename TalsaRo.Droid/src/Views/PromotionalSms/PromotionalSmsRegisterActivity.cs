/*
 * Hosts the promotional SMS register fragment and opens an edit dialog when the register view
 * model announces a non-empty selection. OnViewModelSet sets the layout, subscribes to
 * SelectedMessage and places the fragment. Save closes the dialog and shares the view model's Sms
 * text.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Android.OS;
using AndroidX.Fragment.App;

namespace TalsaRo.Droid.Views.PromotionalSms
{
    /// <summary>
    /// Rotation and screen-size changes are handled without recreating the activity, so the
    /// subscription and the fragment stay in place.
    /// </summary>
    [Activity(Label = "Promotional SMS", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class PromotionalSmsRegisterActivity : BaseActivity, IBaseDataEntry
    {
        private IMvxMessenger _messenger;
        private MvxSubscriptionToken _mvxMessageTokenSelectedMessage;
        /// <summary>
        /// Fragment tag used to find, reuse and dismiss the edit dialog.
        /// </summary>
        private const string PROMOTIONAL_SMS_EDIT_DIALOG = "PromotionalSmsEditDialog";


        private PromotionalSmsRegisterViewModel _viewModel;

        /// <summary>
        /// Casts the base view model once and caches it in _viewModel, which ShowSmsEditDialog
        /// reads directly.
        /// </summary>
        public PromotionalSmsRegisterViewModel ViewModel
            => _viewModel ?? (_viewModel = (PromotionalSmsRegisterViewModel) base.ViewModel);

        protected override void OnViewModelSet()
        {   
            SetContentView(Resource.Layout.BaseEntryLayout);
            // The messenger is resolved from the IoC container rather than taken from the base
            // class.
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _mvxMessageTokenSelectedMessage = _messenger.Subscribe<SelectedMessage>(msg => SelectedMessageReceived(msg));
            var frag = new FragmentPromotionalSmsRegister {ViewModel = ViewModel};
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
            
        }
        
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_share) {
                // Runs the share command with an argument of 0.
                ViewModel.ShareCommand.Execute(0);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void SelectedMessageReceived(SelectedMessage msg)
        {
            // Ignores messages from other senders and selections whose value is blank.
            if (msg.Sender is PromotionalSmsRegisterViewModel && !string.IsNullOrWhiteSpace(msg.StringValue))
            {
                ShowSmsEditDialog();
            }
        }
        
        
        private void ShowSmsEditDialog() {
            // Reuses a dialog already registered under the tag and gives it the current view model
            // each time. The IsAdded check keeps the dialog from being shown twice.
            var frag = (PromotionalSmsEditFragment) SupportFragmentManager.FindFragmentByTag(PROMOTIONAL_SMS_EDIT_DIALOG);
            if (frag == null)  {
                frag = new PromotionalSmsEditFragment();
            }
            frag.ViewModel = _viewModel;
            if (!frag.IsAdded) {
                frag.Show(SupportFragmentManager, PROMOTIONAL_SMS_EDIT_DIALOG);
            }
        }

        public void Save() {
            var frag = (PromotionalSmsEditFragment) SupportFragmentManager.FindFragmentByTag(PROMOTIONAL_SMS_EDIT_DIALOG);
            // When no dialog is open, frag is null and nothing is dismissed, but the SMS is still
            // shared.
            frag?.Dismiss();
            ViewModel.ShareSms(ViewModel.Sms);
        }

    }
}
