/*
 * Downloads a premium certificate PDF through the portal and opens it. OnCreate subscribes to
 * three messenger messages (hide keyboard, download success, perform login), and OnDestroy
 * unsubscribes from them. On download success the activity stores the PDF path and makes sure
 * storage permission is held, using request code 11. It then copies the file into
 * DestinationDirectory, deletes the source and opens the copy in a PDF viewer through a
 * FileProvider URI. A login request starts LoginActivity with request code 1, and its result
 * either repeats the download or records an error and cancels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Core.Content;
using Java.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Net;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Plugin.Messenger;
using Google.Android.Material.Snackbar;
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Entities.Rules;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Premium Certificate")]
    public class PremiumCertificateNewPortalActivity : BaseActivity, IBaseDataEntry
    {
        /// <summary>
        /// The one permission requested at runtime before the PDF is copied and opened.
        /// </summary>
        private static readonly string[] PERMISSIONS_TO_REQUEST = {Manifest.Permission.WriteExternalStorage};

        CancellationTokenSource _cts = new CancellationTokenSource();

        EditText _policyNoView;

        /// <summary>
        /// Remembers the downloaded PDF's path while a permission request is pending, so
        /// OnRequestPermissionsResult can open it after the grant.
        /// </summary>
        string _pendingPdfFile;

        /// <summary>
        /// Kept in fields because an MvvmCross subscription ends once its token is collected.
        /// OnDestroy also needs them to unsubscribe.
        /// </summary>
        MvxSubscriptionToken _mvxMessageTokenHideKeyboardMessage;
        MvxSubscriptionToken _mvxMessageTokenPremiumCertificateDownloadMessage;
        MvxSubscriptionToken _mvxMessageAttempLoginMessage;

        PremiumCertificateNewPortalViewModel _viewModel;

        public new PremiumCertificateNewPortalViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = (PremiumCertificateNewPortalViewModel)base.ViewModel); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _mvxMessageTokenHideKeyboardMessage = Messenger.Subscribe<HideKeyboardMessage>((msg) =>
            {
                HideKeyboardMessageReceived(msg);
            });

            _mvxMessageTokenPremiumCertificateDownloadMessage = Messenger.Subscribe<PolicyDownloadSuccessMessage>((msg) =>
            {
                ShowDownloadPolicyCertificatePdf(msg);
            });

            _mvxMessageAttempLoginMessage = Messenger.Subscribe<PerformLoginMessage>((msg) =>
            {
                PerformLogin(msg);
            });
        }

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.PremiumCertificateNewPortalActivityLayout);

            _policyNoView = FindViewById<EditText>(Resource.Id.edtPolicyNo);

            // A blank destination falls back to the app's cache directory. ShowPdf copies the
            // downloaded file there.
            if (string.IsNullOrWhiteSpace(ViewModel.DestinationDirectory))
                ViewModel.DestinationDirectory = CacheDir.Path.ToString();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.PolicyStatusCertificateMenu, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override void OnBackPressed()
        {
            if (_cts != null)
            {
                _cts.Cancel();
            }

            base.OnBackPressed();

        }

        public void Save()
        {
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            switch (id)
            {
                case Resource.Id.action_share:
                    if (ViewModel.DownloadSuccessful)
                        DoShare();
                    else
                        Toast.MakeText(this, "Last operation was unsuccessful. Nothing to share...", ToastLength.Long).Show();

                    return true;

                case Resource.Id.action_cancel:
                    ViewModel.PolicyNo = string.Empty;
                    ViewModel.Refresh();

                    return true;

                case Resource.Id.action_user_password_setting:
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnDestroy()
        {
            Messenger.Unsubscribe<HideKeyboardMessage>(_mvxMessageTokenHideKeyboardMessage);
            Messenger.Unsubscribe<PolicyDownloadSuccessMessage>(_mvxMessageTokenPremiumCertificateDownloadMessage);
            Messenger.Unsubscribe<PerformLoginMessage>(_mvxMessageAttempLoginMessage);

            base.OnDestroy();
        }

        bool RequestExternalStoragePermissionIfNecessary(int requestCode)
        {
            // SDK levels above 22 grant this permission at runtime. Older levels grant it at
            // install, so they return true straight away.
            if ((int)Build.VERSION.SdkInt > 22)
            {
                // If external storage is not mounted, the method returns false and no request is
                // made, so the PDF is not shown.
                if (Android.OS.Environment.MediaMounted.Equals(Android.OS.Environment.ExternalStorageState))
                {
                    if (CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                    {
                        return true;
                    }

                    // After the user has denied once, an indefinite snackbar explains the need,
                    // and the request is made only when they tap Ok.
                    if (ShouldShowRequestPermissionRationale(Manifest.Permission.WriteExternalStorage))
                    {
                        Google.Android.Material.Snackbar.Snackbar.Make(FindViewById(Android.Resource.Id.Content), "External Storage Permission Required to Generate Image File", Google.Android.Material.Snackbar.Snackbar.LengthIndefinite).SetAction("Ok", (v) =>
                        {
                            RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
                        }).Show();
                    }
                    else
                    {
                        RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
                    }

                    // False means a request may be in progress. The caller stops, and
                    // OnRequestPermissionsResult continues the work with _pendingPdfFile.
                    return false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // 11 is the request code passed by ShowDownloadPolicyCertificatePdf. If the permission
            // is denied, the pending PDF is simply not opened.
            if (requestCode == 11)
            {
                if (grantResults.Length == 1 && grantResults[0] == Permission.Granted)
                {
                    ShowPdf(_pendingPdfFile);
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        void HideKeyboardMessageReceived(HideKeyboardMessage msg)
        {
            ((InputMethodManager)GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(_policyNoView.WindowToken, 0);
        }

        async Task DoShare()
        {
        }

        void ShowDownloadPolicyCertificatePdf(PolicyDownloadSuccessMessage message)
        {
            // The messenger is shared, so download messages sent by other view models are ignored.
            if (message.Sender != ViewModel) return;
            _pendingPdfFile = message.Content;
            if (!RequestExternalStoragePermissionIfNecessary(11)) return;

            ShowPdf(message.Content);
        }

        /// <summary>
        /// For example, for "x/cert.pdf" and DestinationDirectory "d", any existing "d/cert.pdf" is
        /// deleted, the file is copied there, the source is removed, and "d/cert.pdf" is opened. A
        /// missing source throws an exception instead.
        /// </summary>
        private void ShowPdf(string pdfFile)
                {
            if (System.IO.File.Exists(pdfFile))
                    {
                string fileName = System.IO.Path.GetFileName(pdfFile);

                if (!System.IO.Directory.Exists(_viewModel.DestinationDirectory))
                {
                    System.IO.Directory.CreateDirectory(_viewModel.DestinationDirectory);
                }

                var OutputPath = System.IO.Path.Combine(_viewModel.DestinationDirectory, fileName);
                if (System.IO.File.Exists(OutputPath))
                {
                    System.IO.File.Delete(OutputPath);
                }

                System.IO.File.Copy(pdfFile, OutputPath);

                if (System.IO.File.Exists(pdfFile))
                {
                    System.IO.File.Delete(pdfFile);
                }

                Java.IO.File file = new Java.IO.File(OutputPath);
                // Makes the copy readable by all, not only by its owner.
                file.SetReadable(true, false);
                try
                {
                    // The authority must match a FileProvider declared for the app. A file outside
                    // the provider's configured paths makes GetUriForFile throw
                    // IllegalArgumentException, which is caught below.
                    Android.Net.Uri path = AndroidX.Core.Content.FileProvider.GetUriForFile(ApplicationContext, "com.mitevel.ult.fileprovider", file);
                    Intent intent = new Intent(Intent.ActionView);
                    intent.SetDataAndType(path, "application/pdf");
                    // Lets the viewer app read the content URI even though it has no storage
                    // permission of its own.
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    intent.AddFlags(ActivityFlags.NoHistory);
                    intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
                    StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                    Toast.MakeText(this, "No PDF viewer available", ToastLength.Short).Show();
                }
                catch (Java.Lang.IllegalArgumentException)
                {
                    Toast.MakeText(this, "File cannot be opened from this folder", ToastLength.Short).Show();
                }
            }
            else
            {
                throw new global::System.Exception($"File does not exist {pdfFile}");
            }
        }

        void PerformLogin(TalsaRo.Core.Messages.PerformLoginMessage msg)
        {
            Intent intent = new Intent(this, typeof(Views.DataImport.LoginActivity));
            intent.PutExtra("LoginId", msg.LoginId);
            intent.PutExtra("Password", msg.Password);
            // Request code 1 is what OnActivityResult checks to recognise the login result.
            this.StartActivityForResult(intent, 1);
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == 1)   //Login
            {
                // -1 is Android's RESULT_OK. The download is repeated only when the login also
                // returned a non-empty AccessToken; the token itself is not used here.
                if ((int)resultCode == -1)
                {
                    if (!string.IsNullOrEmpty(data.GetStringExtra("AccessToken")))
                    {
                        ViewModel.DownloadCommand.Execute(null);
                    }
                }
                else if(resultCode == 0)
                {
                    string errorString = data?.GetStringExtra("Message");

                    if (string.IsNullOrEmpty(errorString))
                        errorString = "Unknown Error";

                    // The error is recorded against the "StartDate" field before DoCancel runs.
                    ViewModel.Errors.Add(new ValidationError(errorString, "StartDate"));
                    ViewModel.DoCancel.Execute(null);
                }
            }
        }
    }
}
