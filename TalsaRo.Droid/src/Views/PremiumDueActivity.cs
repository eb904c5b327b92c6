/*
 * Hosts the premium-due screen: six tabs of premium-due lists (overdue, previous month, today,
 * current month, next month, all) that all share one PremiumDueViewModel, plus dialog fragments
 * opened over them. The options menu opens the settings dialog or exports the selected tab to a
 * PDF, and a ShowDetailMessage from the view model opens the summary dialog. Dialogs are found
 * again by their fragment tags, and their buttons call back into the activity's Save. Save decides
 * by the dialog's type whether to save settings and rebuild the report or share the summary. PDF
 * export waits for storage permission and, on a later grant, resumes through the permission
 * callback with request code 11.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using TalsaRo.Core;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;
using TalsaRo.Droid.Report;
using Google.Android.Material.Snackbar;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using System.Globalization;
using System.IO;
using Uri = Android.Net.Uri;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// Premium Due Data Entry
    /// </summary>
    [Activity(Label = "Premium Due", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class PremiumDueActivity : BaseActivity, IBaseDataEntry
    {
        /// <summary>
        /// Fragment tag for the settings dialog; Setting and Save look it up by this tag to reuse
        /// or recognise the open dialog.
        /// </summary>
        const string PREMIUM_DUE_SETTING = "PremiumDueSetting";
        /// <summary>
        /// Fragment tag for the summary dialog; Save checks it only when no settings dialog is
        /// found.
        /// </summary>
        const string PREMIUM_DUE_SUMMARY = "PremiumDueSummary";
        /// <summary>
        /// Permission set passed to RequestPermissions when PDF export needs write access.
        /// </summary>
        private static readonly string[] PERMISSIONS_TO_REQUEST = { Android.Manifest.Permission.WriteExternalStorage };
        /// <summary>
        /// Keeps the ShowDetailMessage subscription token; with the MvvmCross messenger's default
        /// weak subscriptions, the subscription lasts only while this token is referenced.
        /// </summary>
        MvxSubscriptionToken _showDetail;
        private LinearLayout _rootLayout;
        /// <summary>
        /// Tab strip whose SelectedTabPosition GeneratePdf reads to pick which list to export.
        /// </summary>
        private Google.Android.Material.Tabs.TabLayout _tabLayout;
        /// <summary>
        /// Cached typed view model, filled lazily by the ViewModel property; code that reads this
        /// field directly relies on the property having been read first, as OnCreate does when it
        /// builds the pages.
        /// </summary>
        private PremiumDueViewModel _viewModel;
        #region Custom Properties

        /// <summary>
        /// Gets the typed ViewModel.
        /// </summary>
        /// <value>The typed ViewModel.</value>
        public new PremiumDueViewModel ViewModel
        {
            // The first read casts the base view model and stores it; later reads return the
            // cached instance.
            get { return _viewModel ?? (_viewModel = (PremiumDueViewModel)base.ViewModel); }
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Called when the activity is first created.
        /// </summary>
        /// <param name="bundle">Bundle.</param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.PremiumDue);
            _rootLayout = FindViewById<LinearLayout>(Resource.Id.rootLayout);
            // Month names come from the current culture. Previous and next are taken from the
            // first day of this month, so in January the previous tab is titled December and in
            // December the next tab is titled January.
            string thisMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(System.DateTime.Today.Month);
            DateTime monthStart = new DateTime(System.DateTime.Today.Year, DateTime.Today.Month, 1);
            string prevMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthStart.AddMonths(-1).Month);
            string nextMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthStart.AddMonths(1).Month);
            // Page order fixes the tab indexes used elsewhere: 0 Overdue, 1 previous month, 2
            // Today, 3 current month, 4 next month, 5 All. The default tab below and GeneratePdf's
            // branches both depend on it, and every page gets the same view model instance through
            // MvxViewModelInstanceRequest.
            List<MvvmCross.Droid.Support.V4.MvxViewPagerFragmentInfo> fragmentList = new List<MvvmCross.Droid.Support.V4.MvxViewPagerFragmentInfo>();
            fragmentList.Add(new MvvmCross.Droid.Support.V4.MvxViewPagerFragmentInfo("Overdue", null, typeof(PremiumDueOverdueFragment), new MvvmCross.ViewModels.MvxViewModelInstanceRequest(ViewModel)));
            fragmentList.Add(new MvvmCross.Droid.Support.V4.MvxViewPagerFragmentInfo(prevMonth, null, typeof(PremiumDuePreviousMonthFragment), new MvvmCross.ViewModels.MvxViewModelInstanceRequest(ViewModel)));
            fragmentList.Add(new MvvmCross.Droid.Support.V4.MvxViewPagerFragmentInfo("Today", null, typeof(PremiumDueTodayFragment), new MvvmCross.ViewModels.MvxViewModelInstanceRequest(ViewModel)));
            fragmentList.Add(new MvvmCross.Droid.Support.V4.MvxViewPagerFragmentInfo(thisMonth, null, typeof(PremiumDueCurrentMonthFragment), new MvvmCross.ViewModels.MvxViewModelInstanceRequest(ViewModel)));
            fragmentList.Add(new MvvmCross.Droid.Support.V4.MvxViewPagerFragmentInfo(nextMonth, null, typeof(PremiumDueNextMonthFragment), new MvvmCross.ViewModels.MvxViewModelInstanceRequest(ViewModel)));
            fragmentList.Add(new MvvmCross.Droid.Support.V4.MvxViewPagerFragmentInfo("All", null, typeof(FragmentPremiumDue), new MvvmCross.ViewModels.MvxViewModelInstanceRequest(ViewModel)));
            ViewPager viewPager = this.FindViewById<ViewPager>(Resource.Id.viewpager);
            if (viewPager != null)
            {
                // Keeps up to three pages on each side of the current one alive; from the initial
                // Today tab (index 2) that covers indexes 0 to 5, so all six pages stay created.
                viewPager.OffscreenPageLimit = 3;
                // The adapter creates each page's fragment from its type and binds it to the
                // shared view model.
                viewPager.Adapter = new MvvmCross.Droid.Support.V4.MvxFragmentPagerAdapter(this, SupportFragmentManager, fragmentList);
            }

            _tabLayout = this.FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.tabs);
            if (_tabLayout != null)
            {
                // Links the tabs to the pager so that tab titles and selection follow the pages.
                _tabLayout.SetupWithViewPager(viewPager);
                // Opens on Today (index 2), unless the view model sets ShowAll, in which case it
                // opens on All (index 5).
                var tab = _tabLayout.GetTabAt(2);
                if (ViewModel.ShowAll)
                {
                    tab = _tabLayout.GetTabAt(5);
                }
                tab.Select();
            }
            // The export folder defaults to the app cache directory when the view model has none;
            // _viewModel is non-null here because building the pages read the ViewModel property.
            if (string.IsNullOrWhiteSpace(_viewModel.DestinationDirectory))
            {
                _viewModel.DestinationDirectory = CacheDir.Path.ToString();
            }
            // Every ShowDetailMessage on the messenger reaches this handler; OnShowDetail filters
            // by sender.
            _showDetail = Messenger.Subscribe<ShowDetailMessage>((message) => OnShowDetail(message));

        }


        /// <summary>
        /// Creates the Options Menu
        /// </summary>
        /// <returns><c>true</c>, if create options menu was oned, <c>false</c> otherwise.</returns>
        /// <param name="menu">Menu.</param>
        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.premium_due_setting, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Called when a Menu Item has been selected
        /// </summary>
        /// <returns><c>true</c>, if options item selected was oned, <c>false</c> otherwise.</returns>
        /// <param name="item">Item.</param>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returning true marks the item as handled; unrecognised items go to the base class.
            switch (item.ItemId)
            {
                case Resource.Id.menu_setting:
                    Setting();
                    return true;
                case Resource.Id.menu_export_pdf:
                    ExportPdf();
                    return true;
                case Resource.Id.menu_sms:
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);

            }

        }
        #endregion

        /// <summary>
        /// Save this instance.
        /// </summary>
        public void Save()
        {
            // The settings tag is checked first, so if both tags are registered, the settings
            // dialog is the one acted on.
            var frag = (MvvmCross.Droid.Support.V4.MvxDialogFragment)SupportFragmentManager.FindFragmentByTag(PREMIUM_DUE_SETTING);
            if (frag == null)
            {
                frag = (MvvmCross.Droid.Support.V4.MvxDialogFragment)SupportFragmentManager.FindFragmentByTag(PREMIUM_DUE_SUMMARY);
            }
            // When neither dialog is found, Save does nothing.
            if (frag != null)
            {
                // The dialog's type, not its tag, picks the action: settings are saved and the
                // report is rebuilt, or the summary message is shared.
                if (frag is PremiumDueCustomizeFragment)
                {
                    ViewModel.SaveSetting();
                    // The async report generation is started without awaiting, so Dismiss below
                    // runs while generation may still be in progress.
                    ViewModel.GenerateReportAsync();
                }
                else if (frag is PremiumDueSummaryFragment)
                {
                    ViewModel.ShareMessage();
                }
                // Dismisses whichever dialog was acted on.
                frag.Dismiss();
            }

        }
        /// <summary>
        /// Opens the settings dialog; while the view model reports IsBusy, it shows a toast and
        /// returns instead.
        /// </summary>
        private void Setting()
        {
            if (_viewModel.IsBusy)
            {
                Toast.MakeText(this, "Processing still in progress...", ToastLength.Long).Show();
                return;
            }
            // Reuses a dialog already registered under the settings tag. Only a newly created
            // dialog gets the view model assigned, so a reused one keeps whatever it was given
            // before.
            PremiumDueCustomizeFragment dlg = (PremiumDueCustomizeFragment)SupportFragmentManager.FindFragmentByTag(PREMIUM_DUE_SETTING);
            if (dlg == null)
            {
                dlg = new PremiumDueCustomizeFragment();
                dlg.ViewModel = _viewModel;
            }
            dlg.Show(SupportFragmentManager, PREMIUM_DUE_SETTING);
        }

        #region My Methods

        /// <summary>
        /// The messenger delivers messages from any sender; only messages from this activity's view
        /// model lead to the summary. GenerateSummary runs before the dialog is shown, so the
        /// dialog binds to the newly built summary.
        /// </summary>
        void OnShowDetail(ShowDetailMessage message)
        {
            if (message.Sender == ViewModel)
            {
                ViewModel.GenerateSummary();
                ShowDetailDialog();
            }
        }

        void ShowDetailDialog()
        {
            // Unlike Setting, this assigns the view model even to a reused dialog.
            PremiumDueSummaryFragment dlg = (PremiumDueSummaryFragment)SupportFragmentManager.FindFragmentByTag(PREMIUM_DUE_SUMMARY);
            if (dlg == null)
            {
                dlg = new PremiumDueSummaryFragment();
            }
            dlg.ViewModel = ViewModel;
            dlg.Show(SupportFragmentManager, PREMIUM_DUE_SUMMARY);
        }

        /// <summary>
        /// Returns true when export can go ahead now: below API 23, or when permission is already
        /// granted. Returns false when external storage is not mounted, or when a permission
        /// request has been started. In that case the answer arrives later in
        /// OnRequestPermissionsResult with the given requestCode.
        /// </summary>
        private bool RequestExternalStoragePermissionIfNecessary(int requestCode)
        {// Check if we have write permission
            // Runtime permissions start at API 23; below it the manifest declaration is enough, so
            // the method returns true.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                // "mounted" is the value of Environment.MediaMounted; any other storage state
                // makes the method return false without showing a message.
                if ("mounted".Equals(Android.OS.Environment.ExternalStorageState))
                {
                    if (CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) ==
                       Permission.Granted)
                    {
                        return true;
                    }
                    else if (ShouldShowRequestPermissionRationale(Android.Manifest.Permission.WriteExternalStorage))
                    {
                        // Rationale path: shows an indefinite Snackbar and requests permission
                        // again only when the user taps Ok.
                        View content = this.FindViewById(Android.Resource.Id.Content);
                        Snackbar.Make(content, "External Storage Permission Required to export file", Snackbar.LengthIndefinite)
                      .SetAction("Ok", view =>
                      { // Request permission
                          RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
                      }).Show();
                        return false;
                    }
                    else
                    {
                        // No rationale needed: the system request is made directly, and if the
                        // user earlier chose not to be asked again, it is denied at once.
                        RequestPermissions(PERMISSIONS_TO_REQUEST, requestCode);
                        return false;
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

        /// <summary>
        /// Only request code 11, the one ExportPdf uses, resumes PDF generation here, and only when
        /// exactly one result came back and it is Granted; a denial ends the export silently.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == 11)
            {
                // Received permission result for external storage permission   
                if ((grantResults.Length == 1) && (grantResults[0] == Permission.Granted))
                {
                    GeneratePdf();
                }
            }
            else
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Handler for the export menu item. It refuses while busy, and when a permission request
        /// is pending, GeneratePdf runs later from OnRequestPermissionsResult instead.
        /// </summary>
        private void ExportPdf()
        {
            if (_viewModel.IsBusy)
            {
                Toast.MakeText(this, "Processing still in progress...", ToastLength.Long).Show();
                return;
            }

            // The 11 here must match the code checked in OnRequestPermissionsResult.
            if (RequestExternalStoragePermissionIfNecessary(11))
            {
                GeneratePdf();

            }
        }

        /// <summary>
        /// Writes the selected tab's list to PremiumDue.pdf in the view model's destination folder,
        /// then opens it in an external PDF viewer.
        /// </summary>
        private void GeneratePdf()
        {
            // The file name is fixed, so each export replaces the previous file after the delete
            // below.
            string fileName = "PremiumDue.pdf";

            if (!Directory.Exists(ViewModel.DestinationDirectory))  //Check existence and create directory
            {
                Directory.CreateDirectory(ViewModel.DestinationDirectory);
            }

            string filePath = Path.Combine(_viewModel.DestinationDirectory, fileName);

            //Combine path and filename
            string fileLocation = Path.Combine(ViewModel.DestinationDirectory, filePath);

            //Delete existing file
            if (File.Exists(fileLocation))
            {
                File.Delete(fileLocation);
            }
            PremiumDueReport rpt = new PremiumDueReport();
            List<PremiumDueRecord> displayItems = null;
            string reportTitle = string.Empty;

            // Uses the same culture-based month names as the tab titles in OnCreate, so report
            // titles match the tab labels.
            string thisMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(System.DateTime.Today.Month);
            DateTime monthStart = new DateTime(System.DateTime.Today.Year, System.DateTime.Today.Month, 1);
            string prevMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthStart.AddMonths(-1).Month);
            string nextMonth = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthStart.AddMonths(1).Month);

            // Tab positions map to lists in the order the pages were added in OnCreate. Each list
            // is copied into a new List, so the report works on a snapshot. A position outside 0
            // to 5 leaves displayItems null and the title empty.
            if (_tabLayout.SelectedTabPosition == 0)
            {
                displayItems = new List<PremiumDueRecord>(ViewModel.OverdueItems);
                // Titles start with the sort column's full name; for example, a sort column whose
                // FullName is "Name" gives "Name Wise Overdue Premium Report".
                reportTitle = ViewModel.SortColumn.FullName + " Wise Overdue Premium Report";
            }
            else if (_tabLayout.SelectedTabPosition == 1)
            {
                displayItems = new List<PremiumDueRecord>(ViewModel.PreviousMonthItems);
                reportTitle = ViewModel.SortColumn.FullName + string.Format(" Wise Premium Due Report For {0}, {1}", prevMonth, monthStart.Year.ToString());
            }
            else if (_tabLayout.SelectedTabPosition == 2)
            {
                displayItems = new List<PremiumDueRecord>(ViewModel.TodayItems);
                // Today's title uses the fixed dd/MM/yyyy format regardless of culture.
                reportTitle = ViewModel.SortColumn.FullName + string.Format(" Wise Premium Due Report as on {0}", System.DateTime.Today.ToString("dd/MM/yyyy"));
            }
            else if (_tabLayout.SelectedTabPosition == 3)
            {
                displayItems = new List<PremiumDueRecord>(ViewModel.CurrentMonthItems);
                reportTitle = ViewModel.SortColumn.FullName + string.Format(" Wise Premium Due Report For {0}, {1}", thisMonth, System.DateTime.Today.Year.ToString());
            }
            else if (_tabLayout.SelectedTabPosition == 4)
            {
                displayItems = new List<PremiumDueRecord>(ViewModel.NextMonthItems);
                reportTitle = ViewModel.SortColumn.FullName + string.Format(" Wise Premium Due Report For {0}, {1}", nextMonth, monthStart.AddMonths(2).Year.ToString());
            }
            else if (_tabLayout.SelectedTabPosition == 5)
            {
                displayItems = new List<PremiumDueRecord>(ViewModel.Items);
                // The All tab's title uses the date range strings chosen in the settings dialog.
                reportTitle = ViewModel.SortColumn.FullName + string.Format(" Wise Premium Due Report ({0} - {1})", ViewModel.FromDateString, ViewModel.ToDateString);
            }
            // The report receives the view model, output path, title, sort type and selected
            // items; the toast after it shows the full path written.
            rpt.Run(_viewModel, filePath, reportTitle, ViewModel.SortType, displayItems);
            Toast.MakeText(this, "File " + filePath + " Saved...", ToastLength.Long).Show();

            Java.IO.File file = new Java.IO.File(filePath);

            // Makes the file readable by everyone, not only its owner, because the second argument
            // is false.
            file.SetReadable(true, false);

            try
            {
                // FileProvider turns the file into a content URI under the app's provider
                // authority. It throws IllegalArgumentException when the file lies outside the
                // provider's configured paths; that case is caught below.
                Uri apkURI = FileProvider.GetUriForFile(this.ApplicationContext,
              "com.mitevel.ult.fileprovider", file);
                Intent pdfIntent = new Intent(Intent.ActionView);
                pdfIntent.SetDataAndType(apkURI, "application/pdf");
                // Lets the viewer app read the content URI without holding a storage permission of
                // its own.
                pdfIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                pdfIntent.AddFlags(ActivityFlags.NoHistory);
                // Opens the viewer in its own task as a separate document; NoHistory above keeps
                // it out of the history stack once the user leaves it.
                pdfIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);

                StartActivity(pdfIntent);

            }
            catch (ActivityNotFoundException)
            {
                // StartActivity throws ActivityNotFoundException when no installed app handles
                // viewing application/pdf.
                Toast.MakeText(this, "No PDF viewer available", ToastLength.Short).Show();
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                Toast.MakeText(this, "File cannot be opened from this folder", ToastLength.Short).Show();
            }

        }
        #endregion
    }

    /// <summary>
    /// Premium Due Customize Fragment
    /// </summary>

    public class PremiumDueCustomizeFragment : MvvmCross.Droid.Support.V4.MvxDialogFragment, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Last focus target received through the FocussedName binding.
        /// </summary>
        private string _focussedName;

        #region Lifecycle

        /// <summary>
        /// Called when [create view].
        /// </summary>
        /// <returns>The create view.</returns>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Binding inflation ties the layout to this fragment's ViewModel, which Setting
            // assigns before showing a new dialog.
            var v = this.BindingInflate(Resource.Layout.PremiumDueSettingDV2, null);
            Button saveButton = v.FindViewById<Button>(Resource.Id.save_button);

            // The from-date picker opens on the current FromDateString, or on today when that
            // string does not parse. The picker's tag "FromDate" is how OnDateSet later knows
            // which field to update.
            ImageView from_imageview = v.FindViewById<ImageView>(Resource.Id.from_dob_imageview);
            if (from_imageview != null)
            {
                from_imageview.Click += (b, e) =>
                {
                    DateTime _dateValue;
                    if (!Helper.DateParse(((PremiumDueViewModel)ViewModel).FromDateString, out _dateValue))
                    {
                        _dateValue = DateTime.Today;
                    }

                    DatePickerDialogFragment frag = new DatePickerDialogFragment(Activity, _dateValue, this);
                    frag.Show(FragmentManager, "FromDate");
                };

            }
            // The same variable is reused for the to-date icon, whose picker is tagged "ToDate".
            from_imageview = v.FindViewById<ImageView>(Resource.Id.to_dob_imageview);
            if (from_imageview != null)
            {
                from_imageview.Click += (b, e) =>
                {
                    DateTime _dateValue;
                    if (!Helper.DateParse(((PremiumDueViewModel)ViewModel).ToDateString, out _dateValue))
                    {
                        _dateValue = DateTime.Today;
                    }

                    DatePickerDialogFragment frag = new DatePickerDialogFragment(Activity, _dateValue, this);
                    frag.Show(FragmentManager, "ToDate");
                };

            }
            var set = this.CreateBinding();
            // One-way binding: whenever the view model changes FocussedName, the setter below
            // moves focus to the matching EditText.
            set.For("FocussedName").To<PremiumDueViewModel>(vm => vm.FocussedName).OneWay().Apply();
            if (saveButton != null)
            {
                saveButton.Click += SaveClick;
            }
            return v;
        }

        /// <summary>
        /// Called when [create dialog].
        /// </summary>
        /// <returns>The create dialog.</returns>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Android.App.Dialog dialog = base.OnCreateDialog(savedInstanceState);
            // The title bar is removed here, because window features must be requested before the
            // dialog's content is set.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            return dialog;
        }

        /// <summary>
        /// Validates the full form (limitedValidation false). Only when ErrorCount is zero and the
        /// host implements IBaseDataEntry does it hand off to the activity's Save, which saves
        /// settings, regenerates the report and dismisses this dialog.
        /// </summary>
        void SaveClick(object sender, EventArgs eventArgs)
        {
            EditText edt = View.FindViewById<EditText>(Resource.Id.edtFromDate);
            if (edt != null)
            {
                edt.RequestFocus(); //It is to trigger focus change event
            }
            ((PremiumDueViewModel)ViewModel).Validate(limitedValidation: false);
            if (((PremiumDueViewModel)ViewModel).ErrorCount == 0 && Activity is IBaseDataEntry)
            {
                ((IBaseDataEntry)Activity).Save();
            }
        }
        #endregion

        #region Databinding Support

        /// <summary>
        /// Target of the FocussedName binding; null values are ignored and keep the previous name.
        /// </summary>
        public string FocussedName
        {
            get { return _focussedName; }
            set
            {
                if (value != null)
                {
                    _focussedName = value;
                    // For example, "FromDate" maps to "edtFromDate", which is resolved to a
                    // resource id by name and searched with Activity.FindViewById.
                    string controlName = MapFocussedNameToControlName(_focussedName);
                    int id = Activity.Resources.GetIdentifier(controlName, "id", Activity.PackageName);
                    Activity.FindViewById(id).RequestFocus();
                }
            }
        }

        /// <summary>
        /// Only "FromDate" and "ToDate" have controls; any other name maps to an empty string.
        /// </summary>
        private string MapFocussedNameToControlName(string value)
        {
            switch (value)
            {
                case "FromDate": return "edtFromDate";
                case "ToDate": return "edtToDate";
                default: return "";
            }
        }
        #endregion

        /// <summary>
        /// Picker callback for both date dialogs. The open dialog's tag decides which string is
        /// set, and FromDate is checked first. monthOfYear is zero-based, so monthOfYear 0 with
        /// dayOfMonth 15 becomes the 15th of January, formatted with Constants.DATEFORMAT.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            if (FragmentManager.FindFragmentByTag("FromDate") != null)
            {
                ((PremiumDueViewModel)ViewModel).FromDateString = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            }
            else if (FragmentManager.FindFragmentByTag("ToDate") != null)
            {
                ((PremiumDueViewModel)ViewModel).ToDateString = new DateTime(year, monthOfYear + 1, dayOfMonth).ToString(Constants.DATEFORMAT);
            }
        }
    }

    /// <summary>
    /// Premium Due Summary Fragment
    /// </summary>
    public class PremiumDueSummaryFragment : MvvmCross.Droid.Support.V4.MvxDialogFragment
    {
        #region Properties

        /// <summary>
        /// Shadows the base fragment's View with the layout inflated in OnCreateView.
        /// </summary>
        public View View { get; private set; }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Called when [create view].
        /// </summary>
        /// <returns>The create view.</returns>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Binding inflation ties the summary fields to the view model that ShowDetailDialog
            // assigns before showing the dialog.
            View = this.BindingInflate(Resource.Layout.PremiumDueSummaryDV2, null);
            Button share_button = View.FindViewById<Button>(Resource.Id.share_button);
            if (share_button != null)
            {
                share_button.Click += (b, e) =>
                {
                    HandOffToSave();

                };
            }
            return View;
        }

        /// <summary>
        /// Called when [create dialog].
        /// </summary>
        /// <returns>The create dialog.</returns>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Android.App.Dialog dialog = base.OnCreateDialog(savedInstanceState);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            return dialog;
        }


        #endregion

        #region My Methods

        /// <summary>
        /// Hands off to the activity's Save. Save finds this dialog by
        /// its tag, shares the message, and dismisses the dialog.
        /// </summary>
        void HandOffToSave()
        {
            PremiumDueViewModel _viewModel = (PremiumDueViewModel)ViewModel;

            if (Activity is IBaseDataEntry)
            {
                ((IBaseDataEntry)Activity).Save();
            }
        }

        #endregion

    }

    /// <summary>
    /// Dialog whose send button defers to the host activity's Save. Save decides the outcome,
    /// acting on the dialog it finds under the settings or summary tag.
    /// </summary>
    public class PromotionalSmsEditFragment : MvvmCross.Droid.Support.V4.MvxDialogFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.PromotionalSmsEditDV2, null);
            Button send_sms_button = view.FindViewById<Button>(Resource.Id.send_sms_button);
            if (send_sms_button != null)
            {
                send_sms_button.Click += (b, e) =>
                {
                    SendSms();
                };
            }
            return view;
        }

        /// <summary>
        /// Called when [create dialog].
        /// </summary>
        /// <returns>The create dialog.</returns>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Android.App.Dialog dialog = base.OnCreateDialog(savedInstanceState);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            return dialog;
        }

        /// <summary>
        /// Does nothing when the host activity does not implement IBaseDataEntry.
        /// </summary>
        void SendSms()
        {
            if (Activity is IBaseDataEntry)
            {
                ((IBaseDataEntry)Activity).Save();
            }
        }
    }
}
