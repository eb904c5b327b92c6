/*
 * Lets the user pick a tab-separated policy file and import it through DataImportNewViewModel, and
 * opens a login screen when that view model asks for one. OnCreate subscribes to the view model's
 * text and login messages and, for the syndication download type, opens the file picker once
 * storage permission allows it. The picker's result (request code 0) supplies the path that
 * ImportFromTalsaRo reads, checks against a fixed header and hands to the view model. The login
 * result (request code 1) either starts the download or records an error and cancels.
 * ViewModel.ProgressVisible is the shared state that blocks the settings dialogs and turns Back
 * into cancel while work runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TalsaRo.Core;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;
using TalsaRo.Droid.Views.DataImport;
using Google.Android.Material.Snackbar;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "New Data Import")]
    public class DataImportNewActivity : 
        BaseActivity,
        IBaseDataEntry
    {
        #region Private Variables
        /// <summary>
        /// Fragment manager tags; Save looks up open dialogs under the first two tags to dismiss
        /// them.
        /// </summary>
        private const string PORTAL_USER_PASSWORD_SETTING = "UserPasswordSetting";
        private const string PORTAL_CUSTOMIZE = "PortalCustomize";
        private const string CAPTCHA_DIALOG = "Captcha Dialog";
        private const string OTP_DIALOG = "OtpDialog";

        /// <summary>
        /// Request codes for RequestPermissions; OnRequestPermissionsResult acts only on the write
        /// code.
        /// </summary>
        private const int RC_WRITE_EXTERNAL_STORAGE_PERMISSION = 1000;
        private const int RC_READ_EXTERNAL_STORAGE_PERMISSION = 1100;

        /// <summary>
        /// Holds a single permission, so the result handler expects exactly one grant result.
        /// </summary>
        private static readonly String[] PERMISSIONS_TO_REQUEST = new String[] { Android.Manifest.Permission.WriteExternalStorage};

        private Button _btnImportFromTalsaRo;
        /// <summary>
        /// Holding these tokens keeps the messenger subscriptions made in OnCreate active until
        /// OnDestroy disposes them.
        /// </summary>
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _mvxMessageTokenShowMessage;
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _mvxMessageAttempLoginMessage;

        #endregion

        #region Public Properties

        private DataImportNewViewModel _viewModel;
        /// <summary>
        /// Casts the base view model once and caches it; other members read _viewModel directly,
        /// which is set only after this getter has run.
        /// </summary>
        public new DataImportNewViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = (DataImportNewViewModel)base.ViewModel); }
        }

        #endregion

        #region Overrriden Methods

        /// <summary>
        /// Inflates the layout and wires both buttons to open the file picker; the null checks let
        /// a layout leave out either view.
        /// </summary>
        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.main);
            _btnImportFromTalsaRo = FindViewById<Button>(Resource.Id.btnImportFromTalsaRo);
            if (_btnImportFromTalsaRo != null)
            {
                _btnImportFromTalsaRo.Click += ImportFromTalsaRoClicked;
            }

            var btnResetFilter = FindViewById<ImageView>(Resource.Id.btnResetFilter);
            if (btnResetFilter != null)
            {
                btnResetFilter.Click += delegate
                {
                    ImportFromTalsaRoMessageReceived();
                };
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Both handlers check the message sender themselves, so messages from other view
            // models are ignored.
            _mvxMessageTokenShowMessage = Messenger.Subscribe<TextMessage>((msg) => {
                TextMessageReceived(msg);
            });

            _mvxMessageAttempLoginMessage = Messenger.Subscribe<PerformLoginMessage>((msg) =>
            {
                PerformLogin(msg);
            });

            // Opens the picker at once only for the syndication option; if permission is still
            // pending, OnRequestPermissionsResult opens it after the grant instead.
            if (ViewModel.DownloadType == PortalDataImportOption.TalsaRoKekalSyndication)
            {
                if (RequestExternalStoragePermissionIfNecessary(RC_WRITE_EXTERNAL_STORAGE_PERMISSION))
                {
                    ImportFromTalsaRoMessageReceived();
                }
            }

            // Keeps the screen awake so a long import is not cut short by the display sleeping.
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_data_import, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Handled items return true to consume the selection; anything else falls through to the
        /// base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.actionPortalCustomize:
                    ShowPortalCustomizeFragment();
                    return true;
                case Resource.Id.actionUserPasswordSetting:
                    ShowUserPasswordFragment();
                    return true;
                case Resource.Id.actionDeleteCache:
                    ViewModel.DeleteCahceCommand.Execute();
                    return true;
                case Resource.Id.actionDeleteAccessToken:
                    ViewModel.DeleteAccessToken.Execute();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void ShowPortalCustomizeFragment()
        {
            // Settings dialogs are refused while an import or download is running.
            if (ViewModel.ProgressVisible)
            {
                Toast.MakeText(this, "Processing still in progress...", ToastLength.Long).Show();
                return;
            }

            // Reuses a fragment already in the manager, otherwise creates one sharing this
            // activity's view model.
            var fragment = (PortalDataImportCustomizeFragment)SupportFragmentManager.FindFragmentByTag(PORTAL_USER_PASSWORD_SETTING);
            if (fragment == null)
            {
                fragment = new PortalDataImportCustomizeFragment
                {
                    ViewModel = _viewModel
                };
            }

            fragment.Show(SupportFragmentManager, PORTAL_CUSTOMIZE);
        }

        private async void ShowUserPasswordFragment()
        {
            if (ViewModel.ProgressVisible)
            {
                Toast.MakeText(this, "Processing still in progress...", ToastLength.Long).Show();
                return;
            }
            else
            {
                // Shows no fragment here; the view model's command handles agency add or update.
                _viewModel.AddUpdateAgencyCommand.Execute();
            }
        }

        /// <summary>
        /// Dismisses whichever dialog is found, checking the user-password tag first and then the
        /// customize tag; does nothing if neither is open.
        /// </summary>
        public void Save()
        {
            var fragment = (MvvmCross.Droid.Support.V4.MvxDialogFragment)SupportFragmentManager.FindFragmentByTag(PORTAL_USER_PASSWORD_SETTING);

            if (fragment == null)
            {
                fragment = (MvvmCross.Droid.Support.V4.MvxDialogFragment)SupportFragmentManager.FindFragmentByTag(PORTAL_CUSTOMIZE);
            }

            if (fragment != null)
            {
                fragment.Dismiss();
            }
        }

        /// <summary>
        /// While progress shows, Back cancels the work and stays on screen; once progress clears,
        /// Back leaves normally.
        /// </summary>
        public override void OnBackPressed()
        {
            if (ViewModel.ProgressVisible)
            {
                ViewModel.DoCancel.Execute();
                return;
            }

            base.OnBackPressed();
        }

        /// <summary>
        /// Starts the picker at the external storage root; its result comes back to
        /// OnActivityResult under request code 0.
        /// </summary>
        private void ImportFromTalsaRoMessageReceived()
        {
            var fileSelectorActivity = new Intent(this, typeof(FileSelectorActivity));
            fileSelectorActivity.PutExtra("Directory", Android.OS.Environment.ExternalStorageDirectory.Path);
            fileSelectorActivity.PutExtra("ShowFile", true);
            StartActivityForResult(fileSelectorActivity, 0);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch (requestCode)
            {
                // Request code 0 is the file picker started in ImportFromTalsaRoMessageReceived.
                // Request code 1 is LoginActivity, started in PerformLogin.
                case 0:
                    {
                        // A cancelled picker may return no data, so this return comes before any
                        // extra is read.
                        if (resultCode != Result.Ok)
                        {
                            return;
                        }

                        // The chosen path comes back in the "Directory" extra; only an existing
                        // file is recorded as SourceFileName and imported.
                        if (!String.IsNullOrEmpty(data.GetStringExtra("Directory")) && System.IO.File.Exists(data.GetStringExtra("Directory")))
                        {
                            ViewModel.SourceFileName = data.GetStringExtra("Directory");
                            ImportFromTalsaRo(data.GetStringExtra("Directory"));
                        }

                    }
                    break;
                case 1:
                    {
                        // A successful login starts the download only when a non-empty AccessToken
                        // came back.
                        if (resultCode == Result.Ok)
                        {
                            if (!String.IsNullOrEmpty(data.GetStringExtra("AccessToken")))
                            {
                                ViewModel.DownloadCommand.Execute();
                            }
                        }
                        else if (resultCode == Result.Canceled)
                        {
                            // data can be null on cancel, hence the null-conditional; the message
                            // falls back to a default and is filed under the "StartDate" key
                            // before cancelling.
                            var message = data?.GetStringExtra("Message");
                            if (string.IsNullOrEmpty(message))
                            {
                                message = "Unknown Error";
                            }
                            ViewModel.Errors.Add(new ValidationError(message, "StartDate"));
                            ViewModel.DoCancel.Execute();
                        }
                    }
                    break;
            }
        }

        private async Task ImportFromTalsaRo(string fileName)
        {
            // Progress stays visible for the whole read and conversion, which blocks the menu
            // dialogs and redirects Back.
            ViewModel.ProgressVisible = true;
            try
            {
                IList<string> lines = System.IO.File.ReadLines(fileName).ToList();
                
                var header = "PolicyNo\tname\tDob\tFamilyName\tDoc\tPlanNo\tTerm\tPPT\tMode\tSumAssured\tPremium\tAgencyCode\tBranchNo\tFUP\tPolicyStatus\tFundName\tUnit";

                // The first line must match the 17 tab-separated column names exactly, case
                // included; an empty file makes lines[0] throw, and that exception is caught
                // below.
                if (lines[0].Equals(header))
                {
                    await ViewModel.TalsaRo2MiniPolicyAsync(lines);
                }
                else
                {
                    throw new System.IO.InvalidDataException("Invalid File Format");
                }
            }
            catch (Exception ex)
            {
                // Any failure from reading, the header check or the view model conversion is shown
                // as a long toast.
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
            finally
            {
                // Runs on success and failure alike, so progress never stays stuck on.
                ViewModel.ProgressVisible = false;
            }
        }

        #endregion

        #region Event Handler

        private void ImportFromTalsaRoClicked(object sender, EventArgs e)
        {
            ImportFromTalsaRoMessageReceived();
        }
        #endregion

        /// <summary>
        /// Returns true when the picker can open now, either below API 23 or when permission is
        /// already granted. Returns false when storage is not mounted or a request is pending; a
        /// pending request's answer arrives in OnRequestPermissionsResult.
        /// </summary>
        private bool RequestExternalStoragePermissionIfNecessary(int requestCode)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                var externalStorageState = Android.OS.Environment.ExternalStorageState;
                if ("mounted".Equals(externalStorageState))
                {
                    if (CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                    {
                        return true;
                    }

                    // When the user has denied before, an indefinite snackbar explains the need
                    // and repeats the request only after Ok is tapped.
                    if (ShouldShowRequestPermissionRationale(Android.Manifest.Permission.WriteExternalStorage))
                    {
                        // Explain why storage access is needed, then ask again.
                        Snackbar.Make(FindViewById(Android.Resource.Id.Content), "External Storage Permission Required to read file", Snackbar.LengthIndefinite)
                        .SetAction("Ok", delegate { RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode); }).Show();
                    }
                    else
                    {
                        RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
                    }

                    return false;
                }
                else
                {
                    // Unmounted storage returns false without asking, so no picker opens.
                    return false;
                }
            }

            return true;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == RC_WRITE_EXTERNAL_STORAGE_PERMISSION)
            {
                // One granted result opens the picker, the same step OnCreate takes when
                // permission already exists.
                if (grantResults.Length == 1 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    // Success
                    ImportFromTalsaRoMessageReceived();

                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        protected override void OnDestroy()
        {
            // The tokens are assigned in OnCreate, which runs before this.
            _mvxMessageTokenShowMessage.Dispose();
            _mvxMessageAttempLoginMessage.Dispose();
            base.OnDestroy();
        }

        private void TextMessageReceived(TextMessage msg)
        {
            // Only messages from a DataImportNewViewModel are shown, in an indefinite snackbar
            // whose Ok just dismisses it.
            if (msg.Sender is DataImportNewViewModel)
            {
                Snackbar.Make(FindViewById(Android.Resource.Id.Content), msg.Message, Snackbar.LengthIndefinite)
                .SetAction("Ok", delegate { }).Show();
            }
        }

        private void PerformLogin(PerformLoginMessage msg)
        {
            if (msg.Sender is DataImportNewViewModel)
            {
                Task.Run(()=> Task.Delay(500));
                // The login screen opens only when the view model reports a login is needed for
                // this id; it gets the credentials as extras and returns under request code 1.
                if (ViewModel.IsLoginRequired(msg.LoginId))
                {
                    Intent intent = new Intent(this, typeof(LoginActivity));
                    intent.PutExtra("LoginId", msg.LoginId);
                    intent.PutExtra("Password", msg.Password);
                    StartActivityForResult(intent, 1);
                }
            }
        }

        
    }
}
