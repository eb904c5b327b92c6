/*
 * Shows a premium certificate as HTML in a WebView and lets the user share it as a PNG image,
 * reset the form or edit portal credentials in a dialog. HTML arrives through
 * ShowStringInBrowserMessage; the handler loads it and then publishes
 * PolicyDownloadSuccessMessage. HideKeyboardMessage closes the soft keyboard over the policy
 * number field. OnCreate subscribes to both messages and OnDestroy removes the subscriptions.
 * OnViewModelSet sets the layout and finds the views, so the message handlers and sharing depend
 * on it having run, and sharing may pause for the storage permission under request code 11.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels.PremiumCertificate;
using Google.Android.Material.Snackbar;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Droid.Support.V4;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace TalsaRo.Droid.Views.PremiumCertificate {
    [Activity(Label = "Premium Certificate")]
    public class PremiumCertificateActivity : BaseActivity, IBaseDataEntry {
        /// <summary>
        /// Fragment tag used to find, reuse and dismiss the portal credentials dialog.
        /// </summary>
        private const string PORTAL_USER_PASSWORD_SETTING = "UserPasswordSetting";
        /// <summary>
        /// Fragment tag that Save looks up to dismiss a file save dialog when no credentials dialog
        /// is open.
        /// </summary>
        private const string FILE_SAVE = "FileSave";
        private WebView _webView;
        private static readonly string[] PERMISSIONS_TO_REQUEST = {Manifest.Permission.WriteExternalStorage};
        private EditText _policyNoView;
        private LinearLayout _webViewContainer;
        private MvxSubscriptionToken _mvxMessageTokenShowStringInBrowserMessage;
        /// <summary>
        /// Created with the activity and cancelled when the user presses back.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private MvxSubscriptionToken _mvxMessageTokenHideKeyboardMessage;

        private PremiumCertificateViewModel _viewModel;

        /// <summary>
        /// Casts the base view model once and caches it in _viewModel, which DoShare and the dialog
        /// code read directly.
        /// </summary>
        public new PremiumCertificateViewModel ViewModel =>
            _viewModel ?? (_viewModel = (PremiumCertificateViewModel) base.ViewModel);
        
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);

            _mvxMessageTokenShowStringInBrowserMessage =
                Messenger.Subscribe<ShowStringInBrowserMessage>(msg => ShowStringInBrowserMessageReceived(msg));
            _mvxMessageTokenHideKeyboardMessage =
                Messenger.Subscribe<HideKeyboardMessage>(msg => HideKeyboardMessageReceived(msg));
        }

        

        protected override void OnViewModelSet() {
            // Assigning through the getter fills the cache before any menu action or message
            // handler reads _viewModel.
            _viewModel = ViewModel;
            // The layout is set here rather than in OnCreate, so the WebView and policy number
            // field exist only after the view model is set.
            SetContentView(Resource.Layout.premiumCertificateView);
            _webView = FindViewById<WebView>(Resource.Id.detailbox);
            // The settings below fit the whole page into the view. Overview mode with a wide
            // viewport zooms out to the page width, and an initial scale of 1 percent asks for the
            // smallest zoom. Pinch zoom stays available while the on-screen zoom buttons are
            // hidden.
            _webView.Settings.JavaScriptEnabled = false;
            _webView.Settings.LoadWithOverviewMode = true;
            _webView.Settings.UseWideViewPort = true;
            _webView.Settings.BuiltInZoomControls = true;
            _webView.Settings.DisplayZoomControls = false;
            _webView.SetInitialScale(1);
            _webViewContainer = FindViewById<LinearLayout>(Resource.Id.webViewContainer);

            _policyNoView = FindViewById<EditText>(Resource.Id.editTextPolicyNoView);
        }
        
        public override bool OnCreateOptionsMenu(IMenu menu) {
            MenuInflater.Inflate(Resource.Menu.PremiumCertificateMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        private void ShowUserPasswordFragment() {
            // Refuses to open the dialog while the view model shows progress.
            if (ViewModel.ProgressVisible) {
                Toast.MakeText(this, "Processing still in progress...", ToastLength.Long).Show();
                return;
            }
            // Reuses a dialog already found under the tag. Only a newly created one is given the
            // nested portal credentials view model.
            var frag = (PortalUserPasswordFragment) SupportFragmentManager.FindFragmentByTag(
                       PORTAL_USER_PASSWORD_SETTING);
            if (frag == null) {
                frag = new PortalUserPasswordFragment {ViewModel = _viewModel.PortalUserPasswordViewModel};
            }
            frag.Show(SupportFragmentManager, PORTAL_USER_PASSWORD_SETTING);
        }

        public override void OnBackPressed() {
            
            _cts?.Cancel();
            base.OnBackPressed();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public void Save() {
            // Dismisses the credentials dialog if it is open, and otherwise the file save dialog.
            // If neither is present, nothing happens.
            var portalUserPasswordDialogFragment =
                (MvxDialogFragment) SupportFragmentManager.FindFragmentByTag(PORTAL_USER_PASSWORD_SETTING);
            if (portalUserPasswordDialogFragment != null)  {
                portalUserPasswordDialogFragment.Dismiss();
            } else {
                var fileSaveDialogFragment = SupportFragmentManager.FindFragmentByTag(FILE_SAVE);
                if (fileSaveDialogFragment != null) ((FileSaveFragment) fileSaveDialogFragment).Dismiss();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            var id = item.ItemId;
            switch (id) {
                case Resource.Id.menu_share:
                    if (ViewModel.DownloadSuccessful) {
                        // DoShare starts and returns control here at its first await or when it
                        // stops to ask for the permission.
                        DoShare();
                    }
                    else {
                        Toast.MakeText(this, "Last operation was unsuccessful. Nothing to share...", ToastLength.Long).Show();
                    }
                    return true;
                case Resource.Id.menu_reset:
                    ViewModel.PolicyNo = string.Empty;
                    ViewModel.Refresh();
                    return true ;
                case Resource.Id.menu_user:
                    ShowUserPasswordFragment();
                    return true ;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void ShowStringInBrowserMessageReceived(ShowStringInBrowserMessage msg) {
            // An empty HTML string clears the page and skips the success message.
            if (msg.Html == string.Empty) {
                _webView.LoadUrl("about:blank");
                return;
            }
            // Loads the HTML as UTF-8 with an empty base URL and an empty history URL.
            _webView.LoadDataWithBaseURL(string.Empty, msg.Html, "text/html", "UTF-8", string.Empty);
            _webView.Settings.UseWideViewPort = true;
            // Publishes success only after non-empty HTML has been loaded; this activity is the
            // sender and both strings are empty.
            Messenger.Publish(new PolicyDownloadSuccessMessage(this, string.Empty, string.Empty));
        }


        protected override void OnDestroy() {
            Messenger.Unsubscribe<ShowStringInBrowserMessage>(_mvxMessageTokenShowStringInBrowserMessage);
            Messenger.Unsubscribe<HideKeyboardMessage>(_mvxMessageTokenHideKeyboardMessage);
            base.OnDestroy();
        }

        /// <summary>
        /// Captures the visible WebView as a PNG in the cache directory, named after the policy
        /// number, and then offers it through a share chooser.
        /// </summary>
        private async Task DoShare() {

            if (!RequestExternalStoragePermissionIfNecessary(11)) return;

            var path = CacheDir.Path;
            var filename = _viewModel.PolicyNo + ".png";
            var fullName = System.IO.Path.Combine(path, filename);

            // The old file is deleted first because FileMode.CreateNew below throws when the file
            // already exists.
            if (System.IO.File.Exists(fullName)) {
                System.IO.File.Delete(fullName);
            }
            // The bitmap is 90 percent of the view's width and its full height, using 4 bytes per
            // pixel. For example, a 1080-pixel-wide view gives a 972-pixel-wide bitmap, so the
            // rightmost tenth of the view falls outside the image.
            Bitmap bitmap = Bitmap.CreateBitmap((int)(_webView.Width * 0.9), _webView.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            // Toggles overview mode and resets the scale to the default of 0, and the delay lets
            // the view lay out again before it is drawn into the canvas.
            _webView.Settings.LoadWithOverviewMode = false;
            _webView.Settings.LoadWithOverviewMode = true;
            _webView.SetInitialScale(0);
            await Task.Delay(1000); //to prevent image to black paint
            _webView.Draw(canvas);

            using (System.IO.FileStream stream = new System.IO.FileStream(fullName, System.IO.FileMode.CreateNew)) {
                // PNG is lossless, so the quality value of 100 has no effect on the output.
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            }
            // Frees the bitmap's native memory once the file is written.
            bitmap.Dispose();
            var image = new Java.IO.File(fullName);

            image.SetReadable(true, false);

            try {
                // Wraps the file in a content URI from the app's file provider; the read-grant
                // flag below lets the receiving app open it.
                var photoURI = FileProvider.GetUriForFile(ApplicationContext,
                    $"com.mitevel.ult.fileprovider",
                    image);

                Intent sendIntent = new Intent(Intent.ActionSend);
                sendIntent.PutExtra(Intent.ExtraStream, photoURI);
                sendIntent.SetType("image/*");
                sendIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                sendIntent.AddFlags(ActivityFlags.NoHistory);
                sendIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
                Intent chooser = Intent.CreateChooser(sendIntent, "Share image via...");

                // Resolving the plain send intent first shows a toast when no app accepts images,
                // instead of opening an empty chooser.
                if (sendIntent.ResolveActivity(PackageManager) != null) {
                    StartActivity(chooser);
                }
                else {
                    Toast.MakeText(this, "No Image viewer available", ToastLength.Long).Show();
                }
            }
            catch (ActivityNotFoundException) {
                Toast.MakeText(this, "No Image viewer available", ToastLength.Short).Show();
            }
        }



        private bool RequestExternalStoragePermissionIfNecessary(int requestCode) {

            // The image is written to the app's own cache directory, which needs no storage
            // permission unless that directory lies on external storage.
            if (!CacheDir.Path.StartsWith(Android.OS.Environment.ExternalStorageDirectory.Path)) return true;

            // Runtime permissions do not exist below API 23, so the permission granted at install
            // time is enough there.
            if ((int) Build.VERSION.SdkInt < 23) return true;

            if (!Android.OS.Environment.ExternalStorageState.Equals(Android.OS.Environment.MediaMounted)) return false;

            if (CheckSelfPermission(PERMISSIONS_TO_REQUEST[0]) == Permission.Granted) return true;

            // If the user declined before, a snackbar explains the need and the request is sent
            // only when Ok is tapped.
            if (ShouldShowRequestPermissionRationale(PERMISSIONS_TO_REQUEST[0])) {
                Snackbar.Make(FindViewById(Android.Resource.Id.Content),
                        "External Storage Permission Required to Generate Image File",
                        Snackbar.LengthIndefinite)
                    .SetAction("Ok", b => {
                            RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
                        }
                    ).Show();
            }
            else {
                RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
            }
            // Returning false stops the share now; it resumes from OnRequestPermissionsResult if
            // the permission is granted.
            return false;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults) {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only request code 11 belongs to sharing; other codes are left to the base class.
            if (requestCode != 11) {
                
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                return;
            }
            // Exactly one permission was requested, so anything other than a single granted result
            // abandons the share.
            if (grantResults.Length != 1 || grantResults[0] != Permission.Granted) return;
            DoShare();
        }

        private void HideKeyboardMessageReceived(HideKeyboardMessage msg) {
            var imm = (InputMethodManager) GetSystemService(InputMethodService);
            // Uses the policy number field's window token, so the field must have been found in
            // OnViewModelSet.
            imm.HideSoftInputFromWindow(_policyNoView.WindowToken, 0);
        }
    }
}
