/*
 * Shows a generated quotation report as swipeable tabs and exports it to PDF. OnCreate builds a
 * page list in which every tab gets the same QuotationReportViewModel instance, with optional tabs
 * picked from the view model's Setting flags and IsHealthPlan. The PDF menu items store in
 * EnableEmail whether to mail or only save, then check storage permission. Saving then happens at
 * once, or QuotationReportPdfSettingFragment first collects mail details and calls back into Save.
 * Save writes the PDF with MultiplanReport and opens it in a viewer or attaches it to a send-mail
 * chooser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using MvvmCross.Platforms.Android.Views;
using TalsaRo.Core.ViewModels;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;

using Fragment = AndroidX.Fragment.App.Fragment;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using ViewPager = AndroidX.ViewPager.Widget.ViewPager;
using Android.Runtime;
using AndroidX.Core.Content;
using File = Java.IO.File;
using TalsaRo.Droid.Report;
using MvvmCross.ViewModels;
using MvvmCross.Droid.Support.V4;

namespace TalsaRo.Droid.Views;

[Activity(Label = "Quotation Report")]
public class QuotationReportActivity : BaseActivity, IBaseDataEntry
{
    /// <summary>
    /// Fragment manager tag for the PDF setting dialog, used to reuse an open dialog and to dismiss
    /// it in Save.
    /// </summary>
    private const string EXPORT_PDF = "ExportPdf";

    private LinearLayout _rootLayout;

    private QuotationReportViewModel _viewModel;
    /// <summary>
    /// Casts and caches the base view model on first read. Code that reads _viewModel directly
    /// relies on this getter having run already, which OnCreate ensures while building the page
    /// list.
    /// </summary>
    public new QuotationReportViewModel ViewModel
    {
        get
        {
            return _viewModel ?? (_viewModel = (QuotationReportViewModel)base.ViewModel);
        }
    }

    [Obsolete]
    protected override void OnCreate(Bundle bundle)
    {
        base.OnCreate(bundle);
        this.SetContentView(Resource.Layout.activity_quotation_report);
        _rootLayout = this.FindViewById<LinearLayout>(Resource.Id.root_layout);

        // Cover and Summary are the first two tabs. Each page gets this activity's own view model
        // instance, so all tabs show one shared state.
        var fragments = new List<MvxViewPagerFragmentInfo>
        {
            new MvxViewPagerFragmentInfo("Cover", null, typeof(QuotationReportCoverPageFragment), new MvxViewModelInstanceRequest(ViewModel)),
            new MvxViewPagerFragmentInfo("Summary", null, typeof(QuotationReportSummaryFragment), new MvxViewModelInstanceRequest(ViewModel))
        };

        AddFragmentsAsPerSetting(fragments);


        var viewPager = this.FindViewById<ViewPager>(Resource.Id.viewPager);
        if (viewPager != null)
        {
            // Keeps up to three pages on each side of the current one alive, so nearby tabs are
            // not rebuilt on each swipe.
            viewPager.OffscreenPageLimit = 3;
            viewPager.Adapter = new MvxFragmentPagerAdapter(this, SupportFragmentManager, fragments);
        }

        var tabLayout = this.FindViewById<TabLayout>(Resource.Id.tabLayout);
        if (tabLayout != null)
        {
            tabLayout.SetupWithViewPager(viewPager);
        }

        // _viewModel is set by this point through the getter calls above. When no destination was
        // given, the app's cache directory is used so Save has a folder.
        if (string.IsNullOrWhiteSpace(_viewModel.DestinationDirectory))
        {
            _viewModel.DestinationDirectory = CacheDir.Path.ToString();
        }
    }

    /// <summary>
    /// CashFlow is always added, in one of two fragment types depending on Setting.Surrender. The
    /// other tabs are appended in a fixed order only when their flag is set.
    /// </summary>
    private void AddFragmentsAsPerSetting(List<MvxViewPagerFragmentInfo> fragments)
    {
        if (ViewModel.Setting.Surrender)
        {
            var fragment = new MvxViewPagerFragmentInfo("CashFlow", null, typeof(QuotationReportCashFlowFragment), new MvxViewModelInstanceRequest(ViewModel));
            fragments.Add(fragment);
        }
        else
        {
            var fragment = new MvxViewPagerFragmentInfo("CashFlow", null, typeof(QuotationReportCashFlowWithoutSurrenderFragment), new MvxViewModelInstanceRequest(ViewModel));
            fragments.Add(fragment);
        }

        if (ViewModel.Setting.MaturityBreakup)
        {
            var fragment = new MvxViewPagerFragmentInfo("Maturity Breakup", null, typeof(QuotationReportMaturityBreakupFragment), new MvxViewModelInstanceRequest(ViewModel));
            fragments.Add(fragment);
        }

        if (ViewModel.IsHealthPlan)
        {
            var fragment1 = new MvxViewPagerFragmentInfo("Health", null, typeof(QuotationReportHealthPlanFragment), new MvxViewModelInstanceRequest(ViewModel));
            fragments.Add(fragment1);
        }

        if (ViewModel.Setting.OtherPremium)
        {
            var fragment = new MvxViewPagerFragmentInfo("Premium", null, typeof(QuotationReportOtherPremiumFragment), new MvxViewModelInstanceRequest(ViewModel));
            fragments.Add(fragment);
        }

        if (ViewModel.Setting.Medical)
        {
            var fragment5 = new MvxViewPagerFragmentInfo("Medical", null, typeof(QuotationReportMedicalFragment), new MvxViewModelInstanceRequest(ViewModel));
            fragments.Add(fragment5);
        }

        if (ViewModel.Setting.Commission)
        {
            var fragment6 = new MvxViewPagerFragmentInfo("Commission", null, typeof(QuotationReportCommissionFragment), new MvxViewModelInstanceRequest(ViewModel));
            fragments.Add(fragment6);
        }

        if (ViewModel.Setting.EarlyDeathBenefit)
        {
            var fragment = new MvxViewPagerFragmentInfo("Early Death", null, typeof(QuotationReportEarlyDeathFragment), new MvxViewModelInstanceRequest(ViewModel));
            fragments.Add(fragment);
        }

        if (ViewModel.Setting.PermanentDisabilityBenefit)
        {
            var fragment = new MvxViewPagerFragmentInfo("Permanent Disability", null, typeof(QuotationReportPermanentDisabilityFragment), new MvxViewModelInstanceRequest(ViewModel));
            fragments.Add(fragment);
        }
    }

    public override bool OnCreateOptionsMenu(IMenu menu)
    {
        MenuInflater.Inflate(Resource.Menu.quotation_report_menu, menu);

        return base.OnCreateOptionsMenu(menu);
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        switch (item.ItemId)
        {
            case Resource.Id.action_export_pdf:
                {
                    ExportPdf(false);
                    return true;
                }
            case Resource.Id.action_email_pdf:
                {
                    ExportPdf(true);
                    return true;
                }

            case Resource.Id.action_share:
                {
                    // Sharing is refused while IsBusy is set, matching the toast's
                    // still-calculating message.
                    if (ViewModel.IsBusy)
                        Toast.MakeText(this, "Still Calculating...", ToastLength.Short).Show();
                    else
                        ViewModel.DoShare();

                    return true;
                }
        }

        return base.OnOptionsItemSelected(item);
    }

    /// <summary>
    /// Exports only when none of the three busy flags is set. EnableEmail is stored before the
    /// permission check, because if permission has to be requested, OnRequestPermissionsResult
    /// reads it later to resume the same branch.
    /// </summary>
    private void ExportPdf(bool mail)
    {
        if (_viewModel.IsBusy || _viewModel.IsBusyInMaturity || _viewModel.IsBusyInUnitLink)
        {
            Toast.MakeText(this, "Processing still in progress...", ToastLength.Long).Show();
            return;
        }

        _viewModel.EnableEmail = mail;

        if (RequestExternalStoragePermissionIfNecessary(PERMISSIONS_REQUEST_CODE))
        {
            if (_viewModel.EnableEmail)
            {
                // Mailing needs an address, subject and message, so the setting dialog is shown
                // first. Plain export saves straight away with the current directory and file
                // name.
                MailPdf();
            }
            else
            {
                Save();
            }
        }
    }

    private void MailPdf()
    {
        // Reuses a dialog already registered under the tag, or creates one. The view model is
        // assigned before Show so the dialog binds to this report.
        var fragment = (QuotationReportPdfSettingFragment)SupportFragmentManager.FindFragmentByTag(EXPORT_PDF);
        if (fragment == null)
        {
            fragment = new QuotationReportPdfSettingFragment();
        }

        fragment.ViewModel = _viewModel;
        fragment.Show(SupportFragmentManager, EXPORT_PDF);
    }

    /// <summary>
    /// Called directly for plain export, and through IBaseDataEntry from the setting dialog. Any
    /// open setting dialog is dismissed first. The PDF is then written to DestinationDirectory
    /// joined with DestinationFileName, for example the cache folder plus the chosen name.
    /// </summary>
    public void Save()
    {
        Fragment prev = null;
        prev = SupportFragmentManager.FindFragmentByTag(EXPORT_PDF);
        if (prev != null)
        {
            var fragment = (QuotationReportPdfSettingFragment)prev;
            fragment.Dismiss();
        }

        var directory = _viewModel.DestinationDirectory;
        var file = _viewModel.DestinationFileName;

        var filePath = Path.Combine(directory, file);

        new MultiplanReport().Run(_viewModel, filePath, false, string.Empty);

        if (_viewModel.EnableEmail == false)
        {
            Toast.MakeText(this, "File Saved", ToastLength.Short).Show();

            var file1 = new File(filePath);
            // Marks the file readable by all users, not only its owner, before another app opens
            // it.
            file1.SetReadable(true, false);

            try
            {
                // The FileProvider turns the path into a content URI under a fixed authority. It
                // throws IllegalArgumentException when the folder is outside the provider's
                // configured paths, which the second catch reports.
                var uri = FileProvider.GetUriForFile(ApplicationContext, "com.mitevel.ult.fileprovider", file1);

                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, "application/pdf");
                // The grant lets the viewer read the content URI, and NoHistory keeps the viewer
                // out of the back stack.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(ActivityFlags.NoHistory);
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);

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
            var file1 = Path.Combine(_viewModel.DestinationDirectory, _viewModel.DestinationFileName);

            var emailIntent = new Intent(Intent.ActionSend);

            var filee = new File(file1);
            // In the mail branch the file is made readable for its owner only, unlike in the view
            // branch.
            filee.SetReadable(true, true);

            try
            {
                var uri = FileProvider.GetUriForFile(ApplicationContext, "com.mitevel.ult.fileprovider", filee);

                // ExtraEmail takes an array of addresses, so the single address is wrapped. The
                // rfc822 type steers the chooser toward mail apps.
                emailIntent.PutExtra(Intent.ExtraEmail, new[] { _viewModel.EmailId });
                emailIntent.PutExtra(Intent.ExtraSubject, _viewModel.EmailSubject);
                emailIntent.PutExtra(Intent.ExtraText, _viewModel.EmailMessage);
                emailIntent.PutExtra(Intent.ExtraStream, uri);
                emailIntent.SetType("message/rfc822");

                StartActivity(Intent.CreateChooser(emailIntent, "Send mail..."));

            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(this, "No Mailing app available", ToastLength.Short).Show();
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                Toast.MakeText(this, "File cannot be attached from this folder", ToastLength.Short).Show();
            }


        }
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);

        // Only a successful result replaces the destination folder. Cancelled results keep the
        // current one.
        if (resultCode != Result.Ok) return;

        ViewModel.DestinationDirectory = data.GetStringExtra("Directory");
    }

    #region - permission handler -

    private const int PERMISSIONS_REQUEST_CODE = 11;

    static readonly string[] PERMISSIONS_TO_REQUEST = {
        Manifest.Permission.WriteExternalStorage
    };

    /// <summary>
    /// Returns true when writing can go ahead now: below Android M, where runtime permissions do
    /// not apply, or when permission is already granted. Returns false without prompting when
    /// storage is not mounted. Also returns false once a request is started, and the export then
    /// resumes from OnRequestPermissionsResult.
    /// </summary>
    private bool RequestExternalStoragePermissionIfNecessary(int requestCode)
    {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
        {
            var state = Android.OS.Environment.ExternalStorageState;
            if (Android.OS.Environment.MediaMounted.Equals(state))
            {
                // We can read and write the media
                var canWrite = (CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted);
                if (canWrite)
                {
                    return true;
                }
                else
                {
                    if (ShouldShowRequestPermissionRationale(Manifest.Permission.WriteExternalStorage))
                    {
                        // When a rationale is due, the request waits until the user taps Ok on a
                        // snackbar that stays until dismissed.
                        Snackbar.Make(FindViewById(Android.Resource.Id.Content), "External Storage Permission Required to Generate PDF", Snackbar.LengthIndefinite).SetAction("Ok", (b) => { RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode); }).Show();
                    }
                    else
                    {
                        RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
                    }

                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        if (requestCode == PERMISSIONS_REQUEST_CODE)
        {
            // Only one granted result for this request code resumes the export, mailing or saving
            // by the EnableEmail value stored in ExportPdf. A denial ends the export without a
            // message.
            if (grantResults.Length == 1 && grantResults[0] == Permission.Granted)
            {
                if (_viewModel.EnableEmail)
                {
                    MailPdf();
                }
                else
                {
                    Save();
                }
            }
        }
        else
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    #endregion
}
