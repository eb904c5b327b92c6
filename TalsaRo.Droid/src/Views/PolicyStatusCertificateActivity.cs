/*
 * Hosts the policy status certificate screen. The menu can share the downloaded result, clear the
 * policy number, or open the portal user and password dialog. The activity implements
 * IBaseDataEntry, so its dialogs call Save to close themselves. Save dismisses whichever of the
 * two tagged dialogs it finds. Pressing back cancels _cts before the default back handling.
 */
using System.Threading;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Plugin.Messenger;
using Google.Android.Material.Snackbar;
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Messages;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Policy Status")]
    public class PolicyStatusCertificateActivity : BaseActivity, IBaseDataEntry
    {
        /// <summary>
        /// Tags under which the dialogs are registered with SupportFragmentManager. Save and
        /// ShowUserPasswordFragment find the dialogs by these names.
        /// </summary>
        const string PORTAL_USER_PASSWORD_SETTING = "UserPasswordSetting";
        const string FILE_SAVE = "FileSave";

        CancellationTokenSource _cts = new CancellationTokenSource();

        PolicyStatusCertificateViewModel _viewModel;

        public new PolicyStatusCertificateViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = (PolicyStatusCertificateViewModel)base.ViewModel); }
        }


        protected override void OnViewModelSet()
        {
            // Reading the property caches the cast view model in _viewModel, which
            // ShowUserPasswordFragment reads directly.
            _viewModel = ViewModel;
            SetContentView(Resource.Layout.PolicyStatusCertificateActivityLayout);

        }

        /// <summary>
        /// The user-password dialog is checked first, so if both dialogs are present only that one
        /// is dismissed. If neither is present, the method does nothing.
        /// </summary>
        public void Save()
        {
            var fragment = (MvxDialogFragment)SupportFragmentManager.FindFragmentByTag(PORTAL_USER_PASSWORD_SETTING);
            if (fragment != null)
            {
                fragment.Dismiss();

                return;
            }

            fragment = (MvxDialogFragment)SupportFragmentManager.FindFragmentByTag(FILE_SAVE);
            if (fragment != null)
            {
                ((FileSaveFragment)fragment).Dismiss();

                return;
            }


        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.PolicyStatusCertificateMenu, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            switch (id)
            {
                case Resource.Id.action_share:
                    // Sharing is allowed only after a successful download; otherwise the user gets
                    // a toast.
                    if (ViewModel.DownloadSuccessful)
                        ViewModel.ShareCommand.Execute(null);
                    else
                        Toast.MakeText(this, "Last operation was unsuccessful. Nothing to share...", ToastLength.Long).Show();

                    return true;

                case Resource.Id.action_cancel:
                    // Clears the policy number before Refresh, so the screen reloads with an empty
                    // number.
                    ViewModel.PolicyNo = string.Empty;
                    ViewModel.Refresh();

                    return true;
            }

            // Handled after the switch but returns true just like a case, so the base class never
            // sees this item.
            if (id == Resource.Id.action_user_password_setting)
            {
                ShowUserPasswordFragment();

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        void ShowUserPasswordFragment()
        {
            // The dialog is refused while the view model reports busy.
            if (ViewModel.IsBusy)
            {
                Toast.MakeText(this, "Processing still in progress...", ToastLength.Long).Show();

                return;
            }

            var fragment = (PortalUserPasswordFragment)SupportFragmentManager.FindFragmentByTag(PORTAL_USER_PASSWORD_SETTING);
            // An existing dialog is reused as is. Only a new one is given the view model's
            // PortalUserPasswordViewModel.
            if (fragment == null)
            {
                fragment = new PortalUserPasswordFragment();
                fragment.ViewModel = _viewModel.PortalUserPasswordViewModel;
            }

            fragment.Show(SupportFragmentManager, PORTAL_USER_PASSWORD_SETTING);

        }

        public override void OnBackPressed()
        {
            if (_cts != null)
            {
                _cts.Cancel();
            }

            base.OnBackPressed();

        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {

            base.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
