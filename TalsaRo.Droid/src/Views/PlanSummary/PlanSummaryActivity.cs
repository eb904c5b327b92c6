/*
 * Shows plans on two tabs, Active and Inactive, whose fragments share this activity's
 * PlanSummaryViewModel. A SelectedMessage tagged "PlanSummary" carries a plan number. The activity
 * then makes sure it has storage permission and a destination directory, copies the PDF embedded
 * under that number into the directory and opens it in an external viewer. When the directory is
 * blank, PathFragment is shown so one can be chosen. Save dismisses that dialog, stores the
 * setting and opens the PDF.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;
using TalsaRo.Droid.Views;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BaseActivity = TalsaRo.Droid.Views.BaseActivity;

namespace TalsaRo.Droid.Views.PlanSummary
{
    [Activity(Label = "Plan Summary", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class PlanSummaryActivity : BaseActivity, IBaseDataEntry
    {
        //Permission Constants
        private static readonly string[] PERMISSIONS_TO_REQUEST = new[]
        {
            Android.Manifest.Permission.WriteExternalStorage
        };

        /// <summary>
        /// Kept in a field because the MvvmCross messenger holds subscriptions weakly and drops one
        /// once its token is no longer referenced.
        /// </summary>
        private MvvmCross.Plugin.Messenger.MvxSubscriptionToken _mvxMessageTokenShowDetailMessage;


        /// <summary>
        /// Set from each selected message and read by OpenPdf, including later calls after a
        /// permission grant or from Save.
        /// </summary>
        private string _planNo;
        private const string EXPORT_PDF = "ExportPdf";
        private PlanSummaryViewModel _viewModel;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.PlanSummary);
            _mvxMessageTokenShowDetailMessage = this.Messenger.Subscribe<SelectedMessage>(msg =>
            {
                SelectedMessageReceived(msg);
            });

            // Reading this.ViewModel goes through the property below, which also fills _viewModel
            // before OnCreate uses it at the end.
            var fragments = new List<MvxViewPagerFragmentInfo>
            {
                new MvxViewPagerFragmentInfo(
                    "Active",
                    null,
                    typeof(ActivePlanFragment),
                    new MvxViewModelInstanceRequest(this.ViewModel)),
                new MvxViewPagerFragmentInfo(
                    "Inactive",
                    null,
                    typeof(InactivePlanFragment),
                    new MvxViewModelInstanceRequest(this.ViewModel))
            };

            var viewPager = FindViewById<ViewPager>(Resource.Id.planSummaryViewPager);
            if (viewPager != null)
            {
                // There are only two pages, so a limit of 2 keeps both tab fragments alive while
                // switching tabs.
                viewPager.OffscreenPageLimit = 2;
                viewPager.Adapter = new MvxFragmentPagerAdapter(this, this.SupportFragmentManager, fragments);
            }

            TabLayout tabLayout = FindViewById<TabLayout>(Resource.Id.planSummaryTabs);
            if (tabLayout != null)
            {
                tabLayout.SetupWithViewPager(viewPager);
            }

            // A blank destination defaults to the app cache folder, so the directory dialog
            // appears only if the directory becomes blank later.
            if (string.IsNullOrWhiteSpace(_viewModel.DestinationDirectory))
            {
                _viewModel.DestinationDirectory = CacheDir.Path.ToString();
            }
        }

        /// <summary>
        /// Casts and caches the base view model on first access; this property hides the base
        /// ViewModel within this class.
        /// </summary>
        public PlanSummaryViewModel ViewModel => _viewModel ?? (_viewModel = (PlanSummaryViewModel)base.ViewModel);

        private void SelectedMessageReceived(SelectedMessage msg)
        {
            if (msg.Sender is PlanSummaryViewModel viewModel && msg.Tag == "PlanSummary")
            {
                // The plan number becomes the file name and the resource name, e.g. 915 gives
                // "915.pdf" and "TalsaRo.Droid.Images.915.pdf".
                _planNo = msg.IntValue.ToString();
                // The same code that OnRequestPermissionsResult checks before opening the PDF
                // after a grant.
                int requestCode = 11;
                // A false result means a permission request is pending or storage isn't mounted;
                // for a pending request, the grant callback opens the PDF.
                if (RequestExternalStoragePermissionIfNecessary(requestCode))
                {
                    // OnCreate fills a blank directory, so this branch runs only if the directory
                    // was cleared since, for example by an OK result that has no "Directory"
                    // extra, since GetStringExtra then returns null.
                    if (string.IsNullOrWhiteSpace(ViewModel.DestinationDirectory))
                    {
                        PathFragment pathFragment = (PathFragment)SupportFragmentManager.FindFragmentByTag(EXPORT_PDF);
                        if (pathFragment == null)
                        {
                            pathFragment = new PathFragment();
                        }
                        // The view model is assigned whether the dialog was found or newly
                        // created, so it always works on this activity's view model.
                        pathFragment.ViewModel = _viewModel;
                        pathFragment.Show(SupportFragmentManager, EXPORT_PDF);
                    }
                    else
                    {
                        OpenPdf();
                    }

                }

            }
        }

        private void OpenPdf()
        {
            // Nothing happens without both a directory and a plan number, which covers a
            // permission grant arriving before any plan was selected.
            if (!string.IsNullOrWhiteSpace(_viewModel.DestinationDirectory) && !string.IsNullOrWhiteSpace(_planNo))
            {
                string dest = Path.Combine(_viewModel.DestinationDirectory, $"{_planNo}.pdf");
                if (File.Exists(dest))
                {
                    // An earlier copy of the same plan's file is removed before the new copy is
                    // written.
                    File.Delete(dest);
                }

                // Needs a matching embedded resource; if the plan number has none the stream is
                // null and no viewer opens.
                using (Stream source = Assembly.GetExecutingAssembly().GetManifestResourceStream($"TalsaRo.Droid.Images.{_planNo}.pdf"))
                {
                    if (source == null)
                    {
                        Toast.MakeText(this, "No PDF available for this plan", ToastLength.Short).Show();
                        return;
                    }
                    using (Stream destination = File.Create(dest))
                        source.CopyTo(destination);
                }

                Java.IO.File file = new Java.IO.File(dest);
                // Makes the file readable by all apps, in addition to the content URI grant below.
                file.SetReadable(true, false);

                try
                {
                    // The authority must match a FileProvider declared in the manifest.
                    // GetUriForFile throws IllegalArgumentException for a file outside the folders
                    // that provider exposes, which the second catch reports.
                    global::Android.Net.Uri path = FileProvider.GetUriForFile(ApplicationContext, "com.mitevel.ult.fileprovider", file);
                    Intent pdfOpenintent = new Intent(Intent.ActionView);
                    pdfOpenintent.SetDataAndType(path, "application/pdf");
                    // Lets the viewer read the content URI. NoHistory keeps the viewer out of the
                    // back stack, and NewTask with ClearTask starts it in a fresh task.
                    pdfOpenintent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    pdfOpenintent.AddFlags(ActivityFlags.NoHistory);
                    pdfOpenintent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                    StartActivity(pdfOpenintent);
                }
                catch (ActivityNotFoundException ex)
                {
                    Toast.MakeText(this, "No PDF viewer available", ToastLength.Short).Show();
                }
                catch (Java.Lang.IllegalArgumentException)
                {
                    Toast.MakeText(this, "File cannot be opened from this folder", ToastLength.Short).Show();
                }
            }
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only an OK result replaces the stored directory, and the next OpenPdf call uses the
            // new one.
            if (resultCode != Result.Ok)
            {
                return;
            }

            ViewModel.DestinationDirectory = data.GetStringExtra("Directory");
        }

        /// <summary>
        /// Closes the directory dialog if it is showing, saves the view model's setting, then opens
        /// the PDF for the current plan number.
        /// </summary>
        public void Save()
        {
            AndroidX.Fragment.App.Fragment prev = null;
            prev = SupportFragmentManager.FindFragmentByTag(EXPORT_PDF);

            if (prev != null)
            {
                ((PathFragment)prev).Dismiss();
            }
            _viewModel.SaveSetting();

            OpenPdf();
        }

        /// <summary>
        /// Returns true below API 23, where runtime permissions don't exist, or when write
        /// permission is already granted on mounted storage. It returns false when storage isn't
        /// mounted. It also returns false after asking for a missing permission, either through a
        /// snackbar whose Ok action makes the request, when Android advises a rationale, or
        /// directly.
        /// </summary>
        private bool RequestExternalStoragePermissionIfNecessary(int requestCode)
        {
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                if (Android.OS.Environment.MediaMounted.Equals(Android.OS.Environment.ExternalStorageState))
                {
                    if (CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                    {
                        if (ShouldShowRequestPermissionRationale(Android.Manifest.Permission.WriteExternalStorage))
                        {
                            Snackbar.Make(FindViewById<View>(Android.Resource.Id.Content), "External Storage Permission Required to Generate PDF",
                               Snackbar.LengthIndefinite).SetAction("Ok", b => RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode)).Show();
                        }
                        else
                        {
                            RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
                        }
                        return false;
                    }
                    else
                    {
                        return true;
                    }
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
            // Only a single granted result for code 11 resumes the export; a denial leaves the
            // screen unchanged.
            if (requestCode == 11)
            {
                if (grantResults.Length == 1 && grantResults[0] == Permission.Granted)
                {
                    OpenPdf();

                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

    }
}
