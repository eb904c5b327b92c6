/*
 * Android screen for the policy register. It shows the bound list, turns menu items into view
 * model commands or local actions, and writes exports to storage as a text file or as PDF reports
 * that are then opened or shared. Messages from the shared messenger open the policy detail
 * dialog, show snackbars and start a data sheet PDF; the subscriptions are made in OnCreate and
 * removed in OnDestroy. The dialogs it opens call back through Save, which picks the action by
 * which dialog tag is present. File actions pass a request code through a permission check, and
 * OnRequestPermissionsResult uses that code to rerun the action once permission is granted.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Droid.Report;
using Java.IO;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Google.Android.Material.Snackbar;
using AndroidX.Fragment.App;
using MvvmCross.Droid.Support.V4;
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Policy Register", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MiniPolicyRegisterActivity : BaseActivity, IBaseDataEntry, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Tokens for the three messenger subscriptions, kept so OnDestroy can remove each one.
        /// </summary>
        private MvxSubscriptionToken _showPolicyDetail;
        private MvxSubscriptionToken _showSnackBar;
        private MvxSubscriptionToken _showPolicyDataSheetPdf;
        /// <summary>
        /// Fragment manager tags; Save looks dialogs up by these same tags, so a dialog shown under
        /// another tag is invisible to it.
        /// </summary>
        private const string POLICY_DETAIL_DIALOG = "PolicyDetail";
        private const string PORTAL_USER_PASSWORD_SETTING = "UserPasswordSetting";
        private const string CUSTOMIZE_DIALOG = "CustomizeDialog";
        /// <summary>
        /// Policy whose data sheet was asked for while storage permission was still pending;
        /// request code 14 reads it back when the grant arrives.
        /// </summary>
        private MiniPolicy _pendingDataSheetPolicy;
        private MiniPolicyRegisterViewModel _viewModel;
        public new MiniPolicyRegisterViewModel ViewModel
        {
            // Casts and caches the base view model on first read. OnViewModelSet reads it, so
            // members that use _viewModel directly find it filled from then on.
            get { return _viewModel ??= (MiniPolicyRegisterViewModel)base.ViewModel; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _showPolicyDetail = Messenger.Subscribe<ShowDetailMessage>(message => OnShowDetailMessage(message));
            _showSnackBar = Messenger.Subscribe<TextMessage>(message => OnShowSnackBar(message));
            _showPolicyDataSheetPdf = Messenger.Subscribe<GeneratePolicyDataSheetPdfMessage>(message => GeneratePolicyDataSheetPdfMessageReceived(message));
        }

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.activity_mini_policy_register);
            // Only an empty destination is filled with the app cache directory, so a directory the
            // view model already holds is kept.
            if (string.IsNullOrWhiteSpace(ViewModel.DestinationDirectory))
            {
                ViewModel.DestinationDirectory = CacheDir.Path.ToString();
            }
            MvvmCross.Platforms.Android.Binding.Views.MvxListView listView =
                FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.policyregisterList);
            // Makes this activity the list's scroll listener so OnScroll can page in more rows.
            if (listView != null) listView.SetOnScrollListener(this);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_mini_policy_register, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Each handled item returns true to mark it consumed; unknown ids go to the base
            // class.
            switch (item.ItemId)
            {
                case Resource.Id.menu_mini_policyregister_add:
                    ViewModel.AddCommand.Execute();
                    return true;
                case Resource.Id.menu_mini_policyregister_delete:
                    ViewModel.DeleteCommand.Execute();
                    return true;
                case Resource.Id.menu_mini_policyregister_delete_all:
                    ViewModel.DeleteAllCommand.Execute();
                    return true;
                case Resource.Id.menu_mini_policyregister_customize:
                    ShowCustomizeFragment();
                    return true;
                case Resource.Id.menu_mini_policyregister_searchclient:
                    ViewModel.FamilySearchCommand.Execute(null);
                    return true;
                case Resource.Id.menu_mini_policyregister_export:
                    ExportPolicyRegister();
                    return true;
                case Resource.Id.menu_mini_policyregister_pdf:
                    ExportPdf();
                    return true;
                case Resource.Id.menu_mini_policyregister_share:
                    Share();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        private void ExportPolicyRegister()
        {
            // Code 11 lets OnRequestPermissionsResult rerun this export once permission is
            // granted; without permission nothing is written now.
            if (RequestExternalStoragePermissionIfNecessary(11))
            {
                IList<string> policyRegisterList = ViewModel.ExportPolicy();
                // An empty export writes no file and shows no message.
                if (policyRegisterList.Count > 0)
                {
                    try
                    {
                        // Get the root path of external storage.
                        string root = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Constants.EXTERNAL_STORAGE_BIMITRA_FOLDER_NAME);
                        // Creates the export folder and any missing parents under external
                        // storage.
                        new Java.IO.File(root).Mkdirs();
                        // The name carries today's date in yyyyMMdd form, so a second export on
                        // the same day replaces the first through the delete below.
                        string fileName = "PolicyRegiter" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                        string destinationPath = System.IO.Path.Combine(root, fileName);
                        if (System.IO.File.Exists(destinationPath))
                        {
                            System.IO.File.Delete(destinationPath);
                        }
                        Java.IO.File myFile = new Java.IO.File(root, fileName);
                        myFile.CreateNewFile();
                        myFile.Mkdir();
                        FileWriter writer = new FileWriter(myFile);
                        // Each exported line is written followed by a newline.
                        foreach (var item in policyRegisterList)
                        {
                            writer.Append(item);
                            writer.Append("\n");
                        }
                        writer.Flush();
                        writer.Close();
                        Toast.MakeText(this, $"Policy Register Exported to {destinationPath}", ToastLength.Long).Show();
                    }
                    catch (Exception ex)
                    {
                        // Any failure is reported as a toast and also added to the view model's
                        // errors under the Directory key.
                        Toast.MakeText(this, $"Error While Exporting Policy Register: {ex.Message}", ToastLength.Short).Show();
                        ViewModel.Errors.Add(new ValidationError(ex.Message, "Directory"));
                    }
                }
            }
        }

        private void ShowUserPasswordFragment()
        {
            // Dialogs are refused while the view model is busy.
            if (ViewModel.IsBusy)
            {
                Toast.MakeText(this, $"Processing still in progress...", ToastLength.Long).Show();
                return;
            }
            // Reuses a dialog already held by the fragment manager under the tag; only a newly
            // created one is given the password view model.
            PortalUserPasswordFragment fragment =
                (PortalUserPasswordFragment) SupportFragmentManager.FindFragmentByTag(PORTAL_USER_PASSWORD_SETTING);
            if (fragment == null)
            {
                fragment = new PortalUserPasswordFragment();
                fragment.ViewModel = _viewModel.PortalUserPasswordViewModel;
            }
            fragment.Show(SupportFragmentManager, PORTAL_USER_PASSWORD_SETTING);
        }

        private void ShowCustomizeFragment()
        {
            if (ViewModel.IsBusy)
            {
                Toast.MakeText(this, $"Processing still in progress...", ToastLength.Long).Show();
                return;
            }
            MiniPolicyRegisterCustomizeFragment fragment =
                (MiniPolicyRegisterCustomizeFragment) SupportFragmentManager.FindFragmentByTag(CUSTOMIZE_DIALOG);
            if (fragment == null)
            {
                fragment = new MiniPolicyRegisterCustomizeFragment();
                // The customize dialog binds to this same register view model, so the filter
                // values it edits are the ones FilterList reads in Save.
                fragment.ViewModel = _viewModel;
            }
            fragment.Show(SupportFragmentManager, CUSTOMIZE_DIALOG);
        }

        private void OnShowDetailMessage(ShowDetailMessage policyDetailMessage)
        {
            // The messenger is shared across the app, so only detail requests from this screen's
            // own view model open the dialog.
            if (ReferenceEquals(policyDetailMessage.Sender, ViewModel))
            {
                ShowMiniPolicyDialog();
            }
        }

        private void ShowMiniPolicyDialog()
        {
            FragmentMiniPolicy policyDetailFragment =
                (FragmentMiniPolicy) SupportFragmentManager.FindFragmentByTag(POLICY_DETAIL_DIALOG);
            if (policyDetailFragment == null)
            {
                policyDetailFragment = new FragmentMiniPolicy();
            }
            // The view model is set even on a reused dialog, so it shows the current
            // MiniPolicyViewModel.
            policyDetailFragment.ViewModel = ViewModel.MiniPolicyViewModel;
            policyDetailFragment.Show(SupportFragmentManager, POLICY_DETAIL_DIALOG);
        }

        /// <summary>
        /// Called back by the dialogs through IBaseDataEntry. Tags are checked in the order detail,
        /// password, customize, and the first dialog found decides: the detail dialog saves through
        /// the view model, the customize dialog reapplies the filter, and the password dialog is
        /// only dismissed. With none open, nothing happens.
        /// </summary>
        public void Save()
        {
            MvxDialogFragment fragment = null;
            fragment = (MvxDialogFragment)SupportFragmentManager.FindFragmentByTag(POLICY_DETAIL_DIALOG);
            if (fragment == null)
            {
                fragment = (MvxDialogFragment)SupportFragmentManager.FindFragmentByTag(PORTAL_USER_PASSWORD_SETTING);
            }
            if (fragment == null)
            {
                fragment = (MvxDialogFragment)SupportFragmentManager.FindFragmentByTag(CUSTOMIZE_DIALOG);
            }
            if (fragment != null)
            {
                if (fragment is FragmentMiniPolicy)
                {
                    ViewModel.Save();
                    ((FragmentMiniPolicy)fragment).Dismiss();
                }
                else if (fragment is PortalUserPasswordFragment)
                {
                    fragment.Dismiss();
                }
                else if (fragment is MiniPolicyRegisterCustomizeFragment)
                {
                    ViewModel.FilterList();
                    fragment.Dismiss();
                }
            }
        }

        /// <summary>
        /// Asked for as a single permission, which is why the result handler expects exactly one
        /// grant result.
        /// </summary>
        private static readonly string[] PERMISSIONS_TO_REQUEST =
        {
            Manifest.Permission.WriteExternalStorage
        };

        public override void OnBackPressed()
        {
            // While an operation runs, Back cancels it and keeps the screen open; Back after it
            // ends leaves normally.
            if (ViewModel.IsBusy)
            {
                ViewModel.DoCancel.Execute(null);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        private bool RequestExternalStoragePermissionIfNecessary(int requestCode)
        {
            // Runtime permissions start at API 23; older versions grant the permission at install,
            // so true is returned at once.
            if ((int) Build.VERSION.SdkInt >= 23)
            {
                string state = Android.OS.Environment.ExternalStorageState;
                // Unmounted external storage returns false without asking for anything.
                if (Android.OS.Environment.MediaMounted.Equals(state))
                {
                    // We can read the media

                    if (CheckSelfPermission(Manifest.Permission.WriteExternalStorage) ==
                        Permission.Granted)
                        return true;
                    else
                    {
                        // Explain to the user why we need to write the permission.
                        if (ShouldShowRequestPermissionRationale(Manifest.Permission.WriteExternalStorage))
                            Snackbar.Make(FindViewById(Android.Resource.Id.Content),
                                "External Storage Permission Required to export file",
                                Snackbar.LengthIndefinite).SetAction("Ok",
                                view =>
                                    { RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode); }).Show();
                        else
                            // Otherwise request the permission.
                            RequestPermissions(PERMISSIONS_TO_REQUEST,
                                requestCode);
                    }
                    // False here means a request or rationale is pending; the action resumes, if
                    // at all, from OnRequestPermissionsResult with the same code.
                    return false;
                }
                return false;
            }
            else return true;
        }

        public override void OnRequestPermissionsResult(int requestCode,
            string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Each caller has its own code, so a grant resumes the action that asked.
            if (requestCode == 11 || requestCode == 12 || requestCode == 13 || requestCode == 14)
            {
                // Only a single granted result resumes anything; a denial ends the action without
                // a message.
                if (grantResults.Length == 1
                    && grantResults[0] == Permission.Granted)
                {
                    // 11 reruns the text export, 12 the PDF view, 13 sharing, and 14 rebuilds the
                    // data sheet for the policy stored before the request.
                    if (requestCode == 11) ExportPolicyRegister();
                    else if (requestCode == 12) ExportPdf();
                    else if (requestCode == 13) Share();
                    else if (_pendingDataSheetPolicy != null)
                        ViewPdf(GeneratePolicyDataSheetPdf(_pendingDataSheetPolicy));
                }
            }
            else
                base.OnRequestPermissionsResult(requestCode, permissions,
                    grantResults);
        }

        private void GeneratePolicyDataSheetPdfMessageReceived(GeneratePolicyDataSheetPdfMessage message)
        {
            // Ignored while busy, before the pending policy is recorded.
            if (_viewModel.IsBusy)
            {
                Toast.MakeText(this, $"Processing still in progress...", ToastLength.Long).Show();
                return;
            }
            // Stored before the permission check so a later grant with code 14 knows which policy
            // to print.
            _pendingDataSheetPolicy = message.MiniPolicy;
            if (RequestExternalStoragePermissionIfNecessary(14))
            {
                string pdfFile = GeneratePolicyDataSheetPdf(message.MiniPolicy);
                ViewPdf(pdfFile);
            }
        }
        
        private string GeneratePolicyDataSheetPdf(MiniPolicy miniPolicy)
        {
            // Creates the destination folder on first use.
            if (!Directory.Exists(ViewModel.DestinationDirectory))
            {
                Directory.CreateDirectory(ViewModel.DestinationDirectory);
            }
            // One file per policy number; an older sheet for the same policy is deleted and
            // written again.
            string pdfFileName = $"PolicyDataSheet-{miniPolicy.PolicyNo}.pdf";
            string pdfPath = System.IO.Path.Combine(_viewModel.DestinationDirectory, pdfFileName);
            // Path.Combine returns its second argument when that is rooted, so dest equals pdfPath
            // whenever DestinationDirectory is absolute, as the cache path set in OnViewModelSet
            // is.
            string dest = System.IO.Path.Combine(ViewModel.DestinationDirectory, pdfPath);
            if (System.IO.File.Exists(dest))
            {
                System.IO.File.Delete(dest);
            }
            PolicyStatusReport report = new PolicyStatusReport();
            // The report data comes from a PolicyStatusNewPortalViewModel resolved from the IoC
            // container; in this method the policy is used for the file name.
            var viewModel = Mvx.IoCProvider.Resolve<PolicyStatusNewPortalViewModel>();
            report.Run(viewModel, pdfPath);
            Toast.MakeText(this, $"File {pdfPath} Saved...", ToastLength.Long).Show();
            // The path is returned so callers can open the file with ViewPdf.
            return pdfPath;
        }

        private void ExportPdf()
        {
            if (_viewModel.IsBusy)
            {
                Toast.MakeText(this, $"Processing still in progress...", ToastLength.Long).Show();
                return;
            }
            // Code 12 lets a later grant regenerate and open the report.
            if (RequestExternalStoragePermissionIfNecessary(12))
            {
                string pdfFile = GeneratePdf();
                ViewPdf(pdfFile);
            }
        }

        private void ViewPdf(string pdfFile)
        {
            // Marks the file readable by every app, not only its owner.
            Java.IO.File file = new Java.IO.File(pdfFile);
            file.SetReadable(true, false);
            try
            {
                // The authority must match a FileProvider declared in the manifest, or
                // GetUriForFile throws.
                Android.Net.Uri uri = FileProvider.GetUriForFile(this.ApplicationContext, "com.mitevel.ult.fileprovider", file);
                // The read URI grant lets the chosen viewer open the content URI without storage
                // permission; NoHistory keeps the viewer off the back stack once left.
                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, "application/pdf");
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(ActivityFlags.NoHistory);
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                this.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(this, "No PDF viewer available", ToastLength.Short).Show();
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                // GetUriForFile throws this when the file lies outside the paths the provider
                // exposes.
                Toast.MakeText(this, "File cannot be opened from this folder", ToastLength.Short).Show();
            }
        }

        private string GeneratePdf()
        {
            // Ids of selected rows are noted before LoadAll and set again afterwards on rows with
            // matching ids, so the report sees the same selection across the reload.
            List<object> selectedIds = new List<object>();
            foreach (var item in _viewModel.Items)
            {
                if (item.Selected) selectedIds.Add(item.MiniPolicy.Id);
            }
            _viewModel.LoadAll();
            if (selectedIds.Count > 0)
            {
                foreach (var item in _viewModel.Items)
                {
                    // IndexOf compares with Equals, so boxed ids match by value; rows whose id was
                    // not noted keep their current flag.
                    if (selectedIds.IndexOf(item.MiniPolicy.Id) > -1) item.Selected = true;
                }
            }

            if (!Directory.Exists(ViewModel.DestinationDirectory))
            {
                Directory.CreateDirectory(ViewModel.DestinationDirectory);
            }
            // A fixed name, so each export or share overwrites the previous register PDF.
            string pdfFileName = $"PolicyRegister.pdf";
            string pdfPath = System.IO.Path.Combine(_viewModel.DestinationDirectory, pdfFileName);
            string dest = System.IO.Path.Combine(ViewModel.DestinationDirectory, pdfPath);
            if (System.IO.File.Exists(dest))
            {
                System.IO.File.Delete(dest);
            }
            MiniPolicyRegisterReport report = new MiniPolicyRegisterReport();
            // The report reads the rows, heading and sort order from the view model, so the PDF
            // follows the list's current sort.
            report.Run(_viewModel, pdfPath, _viewModel.ReportHeading(), _viewModel.SortType);
            Toast.MakeText(this, $"File {pdfPath} Saved...", ToastLength.Long).Show();
            return pdfPath;
        }

        private void Share()
        {
            if (_viewModel.IsBusy)
            {
                Toast.MakeText(this, $"Processing still in progress...", ToastLength.Long).Show();
                return;
            }
            // Code 13 lets a later grant rerun sharing from the start, including regenerating the
            // PDF.
            if (RequestExternalStoragePermissionIfNecessary(13))
            {
                string pdfFile = GeneratePdf();
                SharePdf(pdfFile);
            }
        }
        
        private void SharePdf(string pdfFile)
        {
            Java.IO.File file = new Java.IO.File(pdfFile);
            file.SetReadable(true, false);
            try
            {
                Android.Net.Uri uri = FileProvider.GetUriForFile(this.ApplicationContext, "com.mitevel.ult.fileprovider", file);
                // ActionSend carries the file as ExtraStream; the read grant lets the receiving
                // app open it.
                Intent intent = new Intent(Intent.ActionSend);
                intent.SetDataAndType(uri, "application/pdf");
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(ActivityFlags.NoHistory);
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                intent.PutExtra(Intent.ExtraStream, uri);
                this.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(this, $"No App available to share", ToastLength.Long).Show();
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                Toast.MakeText(this, "File cannot be shared from this folder", ToastLength.Short).Show();
            }
        }

        private void OnShowSnackBar(TextMessage message)
        {
            // Only messages from the register or its bottom sheet view model are shown; the
            // snackbar stays until dismissed with Ok, whose action does nothing else.
            if (message.Sender is MiniPolicyRegisterViewModel || message.Sender is MiniPolicyBottomSheetViewModel)
            {
                Snackbar.Make(FindViewById(Android.Resource.Id.Content), message.Message,
                    Snackbar.LengthIndefinite).SetAction("Ok",
                    view =>
                    {
                    }).Show();
            }
        }

        private readonly object Lock = new object();
        /// <summary>
        /// Asks for the next page when the last visible row is within four of the total: first 20,
        /// visible 8, total 30 gives 28 &gt;= 26. Skipped until _viewModel is cached, while a load
        /// is running, or when the view model reports no more rows; visibleItemCount goes to the
        /// command as its parameter.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            lock (Lock)
            {
                if (_viewModel == null)
                {
                    return;
                }
                if (firstVisibleItem + visibleItemCount >= totalItemCount - 4)
                {
                    if (_viewModel.CanLoadMore && _viewModel.IsBusy == false)
                    {
                        _viewModel.LoadMoreCommand.Execute(visibleItemCount);
                    }
                }
            }
        }

        /// <summary>
        /// Required by the listener interface; scroll state changes need no handling.
        /// </summary>
        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
            
        }

        /// <summary>
        /// Removes the subscriptions so messages stop reaching this activity once it is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            Messenger.Unsubscribe<ShowDetailMessage>(_showPolicyDetail);
            Messenger.Unsubscribe<TextMessage>(_showSnackBar);
            Messenger.Unsubscribe<GeneratePolicyDataSheetPdfMessage>(_showPolicyDataSheetPdf);
            base.OnDestroy();
        }
    }
}
