/*
 * Shows a downloaded policy's status in two tabs and lets the user reset it, export it as a PDF or
 * share it. OnCreate builds a pager whose two fragments share this activity's view model, and
 * subscribes to login requests published on the messenger. Each login request opens LoginActivity
 * under request code 1; its result either starts the download or records an error and cancels. PDF
 * export runs only when nothing is busy and the last download succeeded, and it may pause for the
 * storage permission under request code 11, which OnRequestPermissionsResult resumes. OnDestroy
 * drops the login subscription.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;
using TalsaRo.Droid.Views.DataImport;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using AndroidX.Fragment.App;
using Android.OS;
using AndroidX.Core.Content;
using MvvmCross.Droid.Support.V4;

namespace TalsaRo.Droid.Views.PolicyStatus {
    [Activity(Label = "Policy Status")]
    public class PolicyStatusNewPortalActivity : BaseActivity, IBaseDataEntry {
        /// <summary>
        /// Holds the PerformLoginMessage subscription so that OnDestroy can remove it.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageAttempLoginMessage;
        /// <summary>
        /// Created with the activity and cancelled when the user presses back.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Only the first entry is checked against the granted permissions, but the whole array is
        /// passed to RequestPermissions.
        /// </summary>
        private static readonly string[] PERMISSIONS_TO_REQUEST = {Manifest.Permission.WriteExternalStorage};

        private PolicyStatusNewPortalViewModel _viewModel;

        /// <summary>
        /// Casts the base view model once and caches it in _viewModel. ExportPdf and GeneratePdf
        /// read _viewModel directly, so they rely on this getter having run first, as it does in
        /// OnCreate and OnViewModelSet.
        /// </summary>
        public new PolicyStatusNewPortalViewModel ViewModel =>
            _viewModel ?? (_viewModel = (PolicyStatusNewPortalViewModel) base.ViewModel);

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PolicyStatusNewPortalView);
            _mvxMessageAttempLoginMessage = Messenger.Subscribe<PerformLoginMessage>(msg => PerformLogin(msg));

            // Both tabs get an instance request for the same view model object, so a value changed
            // in one tab is seen in the other without extra wiring.
            var fragments = new List<MvxViewPagerFragmentInfo> {
                new MvxViewPagerFragmentInfo("Plan Details", null, typeof(PolicyStatusNewPortalPlanDetailFragment),
                    new MvxViewModelInstanceRequest(ViewModel)),
                new MvxViewPagerFragmentInfo("Address & Nominee", null,
                    typeof(PolicyStatusNewPortalAddressDetailFragment), new MvxViewModelInstanceRequest(ViewModel))
            };

            var pager = FindViewById<ViewPager>(Resource.Id.pager);

            if (pager != null) {
                // The pager has only two pages, so a limit of 3 keeps both alive and neither
                // fragment is torn down when switching tabs.
                pager.OffscreenPageLimit = 3;
                pager.Adapter = new MvxFragmentPagerAdapter(this, SupportFragmentManager, fragments);
            }

            var tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);

            if (tabLayout != null) {
                // The tabs take their labels from the pager adapter's page titles and follow the
                // pager's current page.
                tabLayout.SetupWithViewPager(pager);
            }
        }

        protected override void OnViewModelSet() {
            base.OnViewModelSet();
            // Uses the app's cache directory as the export folder only when none was set, so a
            // folder chosen earlier is kept.
            if (string.IsNullOrWhiteSpace(ViewModel.DestinationDirectory)) {
                ViewModel.DestinationDirectory = CacheDir.Path;
            }
        }


        public override bool OnCreateOptionsMenu(IMenu menu) {
            // Inflates the menu resource shared with the premium certificate screen; the item ids
            // it carries are dispatched in OnOptionsItemSelected.
            MenuInflater.Inflate(Resource.Menu.PremiumCertificateMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            var id = item.ItemId;
            switch (id) {
                case Resource.Id.menu_reset:
                    // Reset clears the policy number and then asks the view model to refresh.
                    ViewModel.PolicyNo = string.Empty;
                    ViewModel.Refresh();
                    return true;
                case Resource.Id.menu_print:
                    ExportPdf();
                    return true;
                case Resource.Id.menu_share:
                    // Sharing is offered only after a successful download; otherwise a toast says
                    // why nothing happens.
                    if (ViewModel.DownloadSuccessful) {
                        ViewModel.ShareCommand.Execute();
                    }
                    else {
                        Toast.MakeText(this, "Last operation was unsuccessful. Nothing to share...", ToastLength.Long)
                            .Show();
                    }
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed() {
            // Cancels the activity's token before leaving the screen.
            _cts?.Cancel();
            base.OnBackPressed();
        }

        /// <summary>
        /// Satisfies IBaseDataEntry and does nothing on this screen.
        /// </summary>
        public void Save() {
        }

        /// <summary>
        /// The checks run in order: busy, then download success, then permission. When the
        /// permission is not yet granted this returns, and GeneratePdf is called later from
        /// OnRequestPermissionsResult under the same request code 11.
        /// </summary>
        private void ExportPdf() {
            if (_viewModel.IsBusy) {
                Toast.MakeText(this, "Processing still in progress...", ToastLength.Long).Show();
                return;
            }

            if (!_viewModel.DownloadSuccessful) {
                Toast.MakeText(this, "Either Policy is not downloaded or is not successful", ToastLength.Long).Show();
                return;
            }
            if (!RequestExternalStoragePermissionIfNecessary(11)) return;
            GeneratePdf();
        }

        private void GeneratePdf() {
            // For example, policy number 123456 gives the file name PolicyStatus123456.pdf.
            var filename = "PolicyStatus" + _viewModel.PolicyNo + ".pdf";
            if (!Directory.Exists(ViewModel.DestinationDirectory))
                Directory.CreateDirectory(ViewModel.DestinationDirectory);

            var fullName = Path.Combine(_viewModel.DestinationDirectory, filename);

            // When the destination directory is absolute, as the cache-directory default is,
            // fullName is already rooted and Path.Combine returns it unchanged. The delete
            // therefore targets the file the report is about to write.
            var tofile = System.IO.Path.Combine(ViewModel.DestinationDirectory, fullName);
            if (File.Exists(tofile)) File.Delete(tofile);


            var report = new Report.PolicyStatusReport();

            // The report writes the PDF from the view model's data to fullName.
            report.Run(_viewModel, fullName);

            Toast.MakeText(this, "File " + fullName + " Saved...", ToastLength.Long).Show();

            var image = new Java.IO.File(fullName);

            // Passing false for ownerOnly makes the file readable by everyone, not only the owner.
            image.SetReadable(true, false);

            try {
                // Wraps the file in a content URI from the app's file provider, so the viewer app
                // reads it through that URI rather than through a file path.
                var photoURI = FileProvider.GetUriForFile(this.ApplicationContext,
                    $"com.mitevel.ult.fileprovider",
                    image);
                Intent sendIntent = new Intent(Intent.ActionView);
                sendIntent.SetDataAndType(photoURI, "application/pdf");
                // Without this flag the viewer app could not open the content URI.
                sendIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                sendIntent.AddFlags(ActivityFlags.NoHistory);
                sendIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
                StartActivity(sendIntent);
            }
            catch (ActivityNotFoundException) {
                Toast.MakeText(this, "No PDF viewer available", ToastLength.Short).Show();
            }
        }



        private bool RequestExternalStoragePermissionIfNecessary(int requestCode) {

            // Runtime permissions do not exist below API 23, so the permission granted at install
            // time is enough there.
            if ((int) Build.VERSION.SdkInt < 23) return true;

            // If external storage is not mounted, this returns false without prompting and the
            // export stops.
            if (!Android.OS.Environment.ExternalStorageState.Equals(Android.OS.Environment.MediaMounted)) return false;

            if (CheckSelfPermission(PERMISSIONS_TO_REQUEST[0]) == Permission.Granted) return true;

            // If the user declined before, a snackbar explains the need and the request is sent
            // only when Ok is tapped. Both paths return false, and the export continues from
            // OnRequestPermissionsResult.
            if (ShouldShowRequestPermissionRationale(PERMISSIONS_TO_REQUEST[0])) {
                Snackbar.Make(FindViewById(Android.Resource.Id.Content),
                        "External Storage Permission Required to export file",
                        Snackbar.LengthIndefinite)
                    .SetAction("Ok", b => {
                            RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
                        }
                    ).Show();
            }
            else {
                RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
            }
            return false;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults) {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only request code 11 belongs to the PDF export; other codes are left to the base
            // class.
            if (requestCode != 11) {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                return;
            }

            // Exactly one permission was requested, so anything other than a single granted result
            // abandons the export.
            if (grantResults.Length != 1 || grantResults[0] != Permission.Granted) return;
            GeneratePdf();
        }


        /// <summary>
        /// Passes the credentials from the message to LoginActivity as extras and waits for its
        /// result under request code 1.
        /// </summary>
        private void PerformLogin(PerformLoginMessage msg) {
            var loginIntent = new Intent(this, typeof(LoginActivity));
            loginIntent.PutExtra("LoginId", msg.LoginId);
            loginIntent.PutExtra("Password", msg.Password);
            StartActivityForResult(loginIntent, 1);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode) {
                case 0:
                    break;
                // Ok with a non-empty access token runs the download. Ok without a token falls
                // through to break and does nothing.
                case 1: {
                    switch (resultCode) {
                        case Result.Ok:
                            var accessToken = data.GetStringExtra("AccessToken");
                            if (!string.IsNullOrEmpty(accessToken)) {
                                ViewModel.DownloadCommand.Execute();
                                return;
                            }

                            break;
                        case Result.Canceled: {
                            // The result data may be null when the login is cancelled, hence the
                            // null-conditional call; a missing message becomes "Unknown Error".
                            var resultMsg = data?.GetStringExtra("Message");
                            if (string.IsNullOrEmpty(resultMsg)) {
                                resultMsg = "Unknown Error";
                            }

                            // The error is stored under the "StartDate" key, and then the view
                            // model's cancel command runs.
                            ViewModel.Errors.Add(new ValidationError(resultMsg, "StartDate"));
                            ViewModel.DoCancel.Execute();
                            break;
                        }
                    }

                    break;
                }
            }
        }

        protected override void OnDestroy() {
            // Removes the login subscription so the messenger no longer calls into this destroyed
            // activity.
            Messenger.Unsubscribe<PerformLoginMessage>(_mvxMessageAttempLoginMessage);
            base.OnDestroy();
        }
    }
}
