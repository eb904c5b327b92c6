/*
 * Drives the home menu: the base class hands each chosen menu entry to DoItemSelected, which maps
 * its id to a navigation call, an alert, an external phone, email or browser task, or a messenger
 * publish. Register and combination screens go through IsCorrectVersionDatabase first. That method
 * reads the stored version setting and leaves the text of any mismatch in _dbErrorMessage for the
 * alert shown right after it. The constructor opens a connection on the DBNAME database, which
 * SystemDatabaseVersion reads and caches, and subscribes to registration status messages.
 * Permission-checking helpers and two maintenance methods on the DBDATANAME database sit
 * alongside.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Infrastructure.Database;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Repositories;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Email;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.PhoneCall;
using MvvmCross.Plugin.WebBrowser;
using SQLite;
using SettingDto = TalsaRo.Core.DTO.SettingDto;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using MvvmCross.Plugin.File;
using Newtonsoft.Json;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Home menu screen. Dispatches each menu id to a screen, dialog or message, and blocks
    /// register screens until the stored database version matches TalsaRoConst.DB_VER.
    /// </summary>
    public class HomeViewModel : BaseHomeViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private ISettingRepository _settingRepository;
        private readonly IMvxWebBrowserTask _webBrowser;
        /// <summary>
        /// Cached result of SystemDatabaseVersion. 0 means not read yet, so a database whose stored
        /// value ends up as 0 is queried again on every call.
        /// </summary>
        private int _systemDatabaseVerison;
        /// <summary>
        /// Connection on the DBNAME database, opened once in the constructor and used only by
        /// SystemDatabaseVersion. DoVacuum and DoClose open their own connections on DBDATANAME
        /// instead.
        /// </summary>
        private SQLiteConnection _db;
        /// <summary>
        /// Kept in a field because MvvmCross messenger subscriptions are weak by default: once the
        /// token is collected, the handler stops receiving messages.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenShowRegistrationMessage;
        private IMvxMessenger _messenger;
        /// <summary>
        /// Kept so DoVacuum and DoClose can open further connections after construction.
        /// </summary>
        private readonly IMvxSqliteConnectionFactory _factory;

        public bool PhoneStateReadPermission { get; set; }
        public HomeViewModel(IMenuService menuService,
            ISettingRepository settingRepository, 
            IMvxWebBrowserTask webBrowser,
            IMvxSqliteConnectionFactory factory,
            IMvxNavigationService navigationService) : base(menuService)
        {
            _factory = factory;
            _db = factory.GetConnection(Constants.DBNAME, true);
            _settingRepository = settingRepository;
            _webBrowser = webBrowser;
            _navigationService = navigationService;
            PhoneStateReadPermission = false;
            // SubscribeOnMainThread makes RegistrationStatusChangeMessageReceived, and the
            // navigation it starts, run on the UI thread whichever thread publishes the message.
            _mvxMessageTokenShowRegistrationMessage = Messenger.SubscribeOnMainThread((Action<RegistrationStatusChangeMessage>)RegistrationStatusChangeMessageReceived);
            // Resolved from the container rather than taken from the base Messenger property. The
            // Backup and Restore cases publish through this instance, while UpdateRegistration
            // publishes through Messenger.
            _messenger = Mvx.Resolve<IMvxMessenger>();
        }
        /// <summary>
        /// Set by each IsCorrectVersionDatabase call and read straight after by the alert in the
        /// same switch case, so the alert describes the check that just ran.
        /// </summary>
        private string _dbErrorMessage = string.Empty;

        /// <summary>
        /// Menu ids outside the cases below, and OtherMenu and TalsaRoRegistration, do nothing.
        /// Case 1 is matched by literal value, not through MenuIndex, so no MenuIndex member may
        /// take the value 1 without a duplicate case label compile error.
        /// </summary>
        protected override void DoItemSelected(Menu menu)
        {
            // Read once per selection. Only the Backup and Restore cases use it, comparing the
            // major part: 11.2 gives 11 and takes the messenger path, while 10.3 gives 10 and
            // navigates to BackupViewModel.
            var currentOSVersion = DeviceInfo.Version;

            switch (menu.Id)
            {
                case 1:
                     // The check is repeated on every selection. The alert shows _dbErrorMessage,
                     // which that same call has just filled in, so the order of check then alert
                     // must stay.
                     if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<QuotationRegisterViewModel>();
                     else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.OtherMenu:
                    break;
                case (int)MenuIndex.ReadyReckoner:
                    _navigationService.Navigate<ReadyReckonerViewModel>();
                    break;
                case (int)MenuIndex.ClientRegisterData:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<ProspectiveClientRegisterViewModel, RegisterMode>(RegisterMode.DataEntry);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.AgencyRegisterData:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<AgencyRegisterViewModel, RegisterMode>(RegisterMode.DataEntry);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.PolicyStatus:
                    // An empty string is passed as the navigation parameter; NewPortal passes one
                    // the same way to its certificate screen.
                    _navigationService.Navigate<PolicyStatusNewPortalViewModel, string>(string.Empty);
                    break;
                case (int)MenuIndex.PolicyRegisterData:
                    _navigationService.Navigate<MiniPolicyRegisterViewModel>();
                    break;
                case (int)MenuIndex.PremiumDue:
                    _navigationService.Navigate<PremiumDueViewModel>();
                    break;
                case (int)MenuIndex.PromotionalSummery:
                    _navigationService.Navigate<PromotionalSmsRegisterViewModel, RegisterMode>(RegisterMode.DataEntry);
                    break;
                case (int)MenuIndex.PlanSummary:
                    _navigationService.Navigate<PlanSummaryViewModel>();
                    break;
                case (int)MenuIndex.PremiumCalculator:
                    _navigationService.Navigate<PremiumCalculatorViewModel>();
                    break;
                case (int)MenuIndex.SurrenderLoanCalculator:
                    _navigationService.Navigate<SurrenderLoanCalculatorViewModel>();
                    break;
                case (int)MenuIndex.LateFeeCalculator:
                    _navigationService.Navigate<LateFeeCalculatorViewModel>();
                    break;
                case (int)MenuIndex.BackDatingCalculator:
                    _navigationService.Navigate<BackDatingCalculatorViewModel>();
                    break;
                case (int)MenuIndex.MedicalCalculator:
                    _navigationService.Navigate<MedicalCalculatorViewModel>();
                    break;
                case (int)MenuIndex.MaturiytInstallment:
                    _navigationService.Navigate<MaturityInstallmentViewModel>();
                    break;
                case (int)MenuIndex.YieldCalculator:
                    _navigationService.Navigate<YieldCalculatorViewModel>();
                    break;
                case (int)MenuIndex.VestedBonusCalculator:
                    _navigationService.Navigate<VestedBonusCalculatorViewModel>();
                    break;
                case (int)MenuIndex.BmiCalculator:
                    _navigationService.Navigate<BmiCalculatorViewModel>();
                    break;
                // The eight combination cases all open the same CombinationRegisterViewModel. They
                // differ only in the CombinationType passed, and each sits behind the same
                // database version check.
                case (int)MenuIndex.CombinationPlan814:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<CombinationRegisterViewModel, CombinationType>(CombinationType.Retirement814);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.CombinationPlan815:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<CombinationRegisterViewModel, CombinationType>(CombinationType.Retirement815);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.CombinationPlan833:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<CombinationRegisterViewModel, CombinationType>(CombinationType.ChildCare833);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.CombinationPlan823:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<CombinationRegisterViewModel, CombinationType>(CombinationType.FreeInsurance823);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.CombinationPlan817FOUR:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<CombinationRegisterViewModel, CombinationType>(CombinationType.FourTimesReturn817);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.CombinationPlan817SIX:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<CombinationRegisterViewModel, CombinationType>(CombinationType.SixTimesReturn817);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.RegularIncome13:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<CombinationRegisterViewModel, CombinationType>(CombinationType.RegularIncomeAfter13Year);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.RegularIncome16:
                    if (IsCorrectVersionDatabase())
                        _navigationService.Navigate<CombinationRegisterViewModel, CombinationType>(CombinationType.RegularIncomeAfter16Year);
                    else
                        UserDialogs.Instance.Alert(_dbErrorMessage);
                    break;
                case (int)MenuIndex.BirthdayReport:
                    _navigationService.Navigate<BirthdayReportViewModel>();
                    break;
                case (int)MenuIndex.AskLic:
                    _navigationService.Navigate<AskLicViewModel>();
                    break;
                case (int)MenuIndex.TalsaRoRegistration:
                    break;
                case (int)MenuIndex.RegistrationInformation:
                    // Opens a fixed web page in the device browser instead of navigating inside
                    // the app.
                    _webBrowser.ShowWebPage("http://youtu.be/F0mdY6koU8o");
                    break;
                case (int)MenuIndex.NewPortal:
                    _navigationService.Navigate<PremiumCertificateNewPortalViewModel, string>(string.Empty);
                    break;
                case (int)MenuIndex.VersionHistory:
                    _navigationService.Navigate<VersionHistoryViewModel>();
                    break;
                case (int)MenuIndex.ContactUs:
                    // Resolved on demand from the container; starts the platform dialer with a
                    // display name and a fixed number.
                    Mvx.Resolve<IMvxPhoneCallTask>().MakePhoneCall("TalsaRo Support", "+910000000000");
                    break;
                case (int)MenuIndex.EmailUs:
                    // The subject carries TalsaRoConst.PRODUCT_INIT, and the body is plain text
                    // because isHtml is false. The same address is passed as both recipient and
                    // cc.
                    Mvx.Resolve<IMvxComposeEmailTask>().ComposeEmail("support@vendor.example", "support@vendor.example",
                        string.Format("Support Required for TalsaRo {0}", TalsaRoConst.PRODUCT_INIT), "Greeting...", false,null);
                    break;
                case (int)MenuIndex.AboutUs:
                    _navigationService.Navigate<AboutUsViewModel>();
                    break;
                // ImportPolicyData, ImportFUP and ImportBirthDay share DataImportViewModel and
                // select its mode through PortalDataImportOption.
                case (int)MenuIndex.ImportPolicyData:
                    _navigationService.Navigate<DataImportViewModel, PortalDataImportOption>(PortalDataImportOption.Newpolicy);
                    break;
                case (int)MenuIndex.ImportFUP:
                    _navigationService.Navigate<DataImportViewModel, PortalDataImportOption>(PortalDataImportOption.Fup);
                    break;
                case (int)MenuIndex.ImportBirthDay:
                    _navigationService.Navigate<DataImportViewModel, PortalDataImportOption>(PortalDataImportOption.Birthday);
                    break;
                // The next three cases go to DataImportNewViewModel. Newpolicy and Fup therefore
                // reach two different import screens, depending on which menu entry was tapped.
                case (int)MenuIndex.ImportTalsaRoFile:
                    _navigationService.Navigate<DataImportNewViewModel, PortalDataImportOption>(PortalDataImportOption.TalsaRoFile);
                    break;
                case (int)MenuIndex.ImportPolicyItData:
                    _navigationService.Navigate<DataImportNewViewModel, PortalDataImportOption>(PortalDataImportOption.Newpolicy);
                    break;
                case (int)MenuIndex.ImportFUPIt:
                    _navigationService.Navigate<DataImportNewViewModel, PortalDataImportOption>(PortalDataImportOption.Fup);
                    break;
                case (int)MenuIndex.Backup:
                    // Above major version 10 the view model does not navigate; it publishes a
                    // BackupMessage for a messenger subscriber to handle. The Restore case mirrors
                    // this with RestoreMessage.
                    if (currentOSVersion.Major > 10)
                    {
                        _messenger.Publish(new BackupMessage(this));
                    }
                    else
                    _navigationService.Navigate<BackupViewModel,BackupMode>(BackupMode.Backup);
                    break;
                case (int)MenuIndex.Restore:
                    if (currentOSVersion.Major > 10)
                    {
                        _messenger.Publish(new RestoreMessage(this));
                    }
                    else
                    _navigationService.Navigate<BackupViewModel, BackupMode>(BackupMode.Restore);
                    break;
                case (int)MenuIndex.UpdateRegistration:
                    // Publishes a TextMessage carrying "Upgrade". Every TextMessage subscriber on
                    // this messenger receives it.
                    Messenger.Publish(new TextMessage(this,"Upgrade"));
                    break;
                case (int)MenuIndex.MyTalsaRoAccounts:
                    _navigationService.Navigate<RegistrationViewModel>();
                    break;
                case (int)MenuIndex.Settings:
                     _navigationService.Navigate<GeneralSettingViewModel>();
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the Version setting parses as a decimal equal to
        /// TalsaRoConst.DB_VER. Decimal equality ignores trailing zeros, so a stored "3.0" matches
        /// a constant of 3. When parsing fails, result is 0 and the message reports version 0.
        /// </summary>
        private bool IsCorrectVersionDatabase()
        {
            var isUptoDate = false;
            var version = _settingRepository.FindById(DataEntryType.Version);
            decimal result;
            result = 0;
            // The stored version is written with a dot, so it is read in the invariant culture.
            if(decimal.TryParse(version, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                isUptoDate = result == TalsaRoConst.DB_VER;
            }

            // Cleared first so that a passing check leaves no stale text from an earlier failure.
            _dbErrorMessage = String.Empty;
            if(!isUptoDate)
            {
                _dbErrorMessage = string.Format("You have an old database {0}. Requried Ver {1}. Pl upgrade using Version History", result, TalsaRoConst.DB_VER);
            }

            return isUptoDate;
        }

        /// <summary>
        /// Reads the Version row through the DBNAME connection on first use and caches it. A
        /// missing row, or a value int.TryParse rejects, leaves the cache at 0, so the query
        /// repeats on the next call. A stored "2.5", which IsCorrectVersionDatabase reads as 2.5,
        /// is rejected here.
        /// </summary>
        public int SystemDatabaseVersion()
        {
            if(_systemDatabaseVerison == 0)
            {
            SettingDto version = _db.Table<SettingDto>().Where(x => x.Id == DataEntryType.Version).FirstOrDefault();
            if (version != null)
            {
                var defaultVersion = 1;
                int.TryParse(version.Value,out defaultVersion);
                _systemDatabaseVerison = defaultVersion;
            }
            }
            return _systemDatabaseVerison;
        }

        /// <summary>
        /// Every registration status change, whatever its content, opens RegistrationViewModel.
        /// </summary>
        private void RegistrationStatusChangeMessageReceived(RegistrationStatusChangeMessage msg)
        {
            _navigationService.Navigate<RegistrationViewModel>();
        }


        /// <summary>
        /// Checks the Phone permission and asks for it if it is missing; the rationale call's
        /// result is not used. waitAndOpen records that a request was shown, so a grant obtained
        /// that way is confirmed with an alert before navigating. An already granted permission
        /// navigates at once. A denial or any exception ends silently without navigating.
        /// </summary>
        private async Task DisplayRegistrationActivity()
        {
            bool waitAndOpen = false; 
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Phone);

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    waitAndOpen = true;
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Phone);
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Phone);
                    // If the returned dictionary lacks the Phone key, status keeps the value from
                    // the first check and the grant test below fails.
                    if (results.ContainsKey(Permission.Phone))
                        status = results[Permission.Phone];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (waitAndOpen)
                    {
                        await UserDialogs.Instance.AlertAsync("Permission Received.", "Permission", "OK");
                        await _navigationService.Navigate<RegistrationViewModel>();
                    }
                    else
                        await _navigationService.Navigate<RegistrationViewModel>();
						return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same check, request and navigate flow for the Storage permission, opening
        /// PlanSummaryViewModel once granted. A denial or an exception ends without navigating and
        /// without any message.
        /// </summary>
        private async Task DisplayPlanSummaryActivity()
        {

            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await _navigationService.Navigate<PlanSummaryViewModel>();
                        return;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Identical to DisplayPlanSummaryActivity, including its destination,
        /// PlanSummaryViewModel.
        /// </summary>
        private async Task DisplayQuotationSummaryActivity()
        {

            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await _navigationService.Navigate<PlanSummaryViewModel>();
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        public void DoVacuum()
        {
            using (SQLiteConnection db = _factory.GetConnection(Constants.DBDATANAME, true))
            {
                db.Execute("VACUUM");
                db.ExecuteScalar<string>("PRAGMA wal_checkpoint(2)");
            }
        }

        /// <summary>
        /// Opens a connection to DBDATANAME and closes it at once; the using block then disposes it
        /// as well.
        /// </summary>
        public void DoClose()
        {
            using (SQLiteConnection db = _factory.GetConnection(Constants.DBDATANAME, true))
            {
                db.Close();
            }
        }
    }
}
