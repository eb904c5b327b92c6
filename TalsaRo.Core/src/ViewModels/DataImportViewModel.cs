/*
 * Imports policy records into the mini-policy store, either by scraping a web portal through an
 * AngleSharp browsing context or from tab-separated text lines. Each portal command validates the
 * selected agency and dates, puts a fresh CancellationTokenSource in _cts, logs in, runs the
 * download stage classes, merges their records into the shared _policies list, then saves records
 * through the mini-policy service and moves to the register screen. One ViewType value decides
 * which of four panels is visible, and ReportProgress feeds PercentageCompleted and ProgressStatus
 * from the downloaders. Password reset and change flows prompt for the new password before calling
 * the portal login helper, and an agency-saved message from AgencyViewModel reloads the agency
 * list.
 */
using AngleSharp;
using Acr.UserDialogs;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// The generic argument is the import option that Prepare receives from navigation. It selects
    /// the download path, the default date range and the panel shown in the agency view.
    /// </summary>
    public class DataImportViewModel : BaseEntryFormViewModel<PortalDataImportOption>
    {
        private readonly IPlanFactory _planFactory;
        private readonly IMiniPolicyService _miniPolicyService;
        private readonly IPolicyStatusSettingService _settingService;
        private readonly IAgencyService _agencyService;
        private readonly IMvxNavigationService _navigationService;
        private const string NEW_FUP = "New Policy & FUP";
        private const string FUP_ONLY = "FUP Only";
        private const string BIRTHDAY = "Birth Date";
        /// <summary>
        /// Compared against the trimmed, upper-cased agency column of an imported text row. A match
        /// marks that policy as a service policy.
        /// </summary>
        private const string OTHER_AGENCY_NAME = "OTHERS";
        /// <summary>
        /// Backing values for ViewType. EnableDisableViews maps each one onto the four visibility
        /// flags, and AgencyView also depends on the import option.
        /// </summary>
        private enum ShowView { AgencyView = 1, ProgressView = 2, BrowserView = 3 };
        private bool _multiAgency;
        private PortalDataImportOption _dataImportOption;
        private int _stage;
        private PolicyStatusSetting _policyStatusSetting;
        /// <summary>
        /// The token is kept in a field so the messenger subscription lives as long as this view
        /// model. The MvvmCross messenger keeps subscriptions alive only while their token is
        /// referenced.
        /// </summary>
        private readonly MvxSubscriptionToken _mvxMessageTokenPortalUserPasswordSaved;
        private AgencyViewModel _agencyViewModel;
        #region Constructor
        /// <summary>
        /// The navigation service is resolved from the IoC container rather than injected. The
        /// embedded AgencyViewModel shares the agency service and navigation service. Initialize
        /// runs here, before Prepare, so the total count and the agency list are loaded while the
        /// import option still holds its default value.
        /// </summary>
        public DataImportViewModel(IPlanFactory planFactory, IPolicyStatusSettingService settingService, IMiniPolicyService miniPolicyService, IAgencyService agencyService, bool isMultiAgency = false)
        {
            _multiAgency = isMultiAgency;
            _planFactory = planFactory;
            _miniPolicyService = miniPolicyService;
            _settingService = settingService;
            _agencyService = agencyService;
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            _agencyViewModel = new AgencyViewModel(_agencyService, _navigationService);
            // Receives every TransactionSavedMessage. The handler acts only on messages sent by an
            // AgencyViewModel.
            _mvxMessageTokenPortalUserPasswordSaved = Messenger.Subscribe<TransactionSavedMessage>(msg =>
            {
                PortalUserPasswordSavedMessageReceived(msg);
            });
            Initialize();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Stores the chosen option first, because both DownloadTypeSelected (which seeds the
        /// default date strings) and EnableDisableViews (which picks the file or the portal panel)
        /// read _dataImportOption.
        /// </summary>
        public override void Prepare(PortalDataImportOption option)
        {
            _dataImportOption = option;
            DownloadTypeSelected();
            EnableDisableViews();
        }
        #endregion
        #region Protected Properties
        #endregion
        #region Public Properties
        public AgencyViewModel AgencyViewModel { get { return _agencyViewModel; } }
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Validate fills these from StringStartDate and StringEndDate. The download methods read
        /// them, so a run must come after a successful Validate.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        private string _stringStartDate = string.Empty;
        public string StringStartDate
        {
            get { return _stringStartDate; }
            set
            {
                if (_stringStartDate != value)
                {
                    _stringStartDate = value;
                    RaisePropertyChanged(() => StringStartDate);
                }
            }
        }
        private string _stringEndDate = string.Empty;
        public string StringEndDate
        {
            get { return _stringEndDate; }
            set
            {
                if (_stringEndDate != value)
                {
                    _stringEndDate = value;
                    RaisePropertyChanged(() => StringEndDate);
                }
            }
        }

        private Agency _selectedAgency;
        public Agency SelectedAgency
        {
            get { return _selectedAgency; }
            // When a different agency is chosen, the records gathered so far are cleared, so
            // resume logic never mixes agencies. Reassigning the same instance keeps them. The
            // embedded AgencyViewModel is prepared with the agency Id as a string.
            set
            {
                if (_selectedAgency != value)
                {
                    _policies.Clear();
                }
                _selectedAgency = value;
                if (_selectedAgency != null)
                    _agencyViewModel.Prepare(_selectedAgency.Id.ToString());
                RaisePropertyChanged(() => SelectedAgency);
            }
        }
        private ObservableCollection<Agency> _agencies;
        public ObservableCollection<Agency> Agencies
        {
            get { return _agencies; }
            set
            {
                _agencies = value;
                RaisePropertyChanged(() => Agencies);
            }
        }
        private bool _enableUserPasswordEntry;
        public bool EnableUserPasswordEntry
        {
            get { return _enableUserPasswordEntry; }
            set
            {
                _enableUserPasswordEntry = value;
                RaisePropertyChanged(() => EnableUserPasswordEntry);
            }
        }

        private bool _progressVisible;

        /// <summary>
        /// The value assigned here does not last: EnableDisableViews rewrites all four visibility
        /// backing fields from _viewType right after the assignment. To change the panel, set
        /// ViewType.
        /// </summary>
        public bool ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                EnableDisableViews();
                RaisePropertyChanged(() => ProgressVisible);
            }
        }
        private bool _policyDownloadVisible;

        public bool PolicyDownloadVisible
        {
            get { return _policyDownloadVisible; }
            set
            {
                _policyDownloadVisible = value;
                EnableDisableViews();
                RaisePropertyChanged(() => PolicyDownloadVisible);
            }
        }
        private bool _fileDownloadVisible;

        public bool FileDownloadVisible
        {
            get { return _fileDownloadVisible; }
            set
            {
                _fileDownloadVisible = value;
                EnableDisableViews();
                RaisePropertyChanged(() => FileDownloadVisible);
            }
        }

        private bool _browserVisible;
        public bool BrowserVisible
        {
            get { return _browserVisible; }
            set
            {
                _browserVisible = value;
                EnableDisableViews();
                RaisePropertyChanged(() => BrowserVisible);
            }
        }
        private bool _resetPasswordButtonVisible;
        public bool ResetPasswordButtonVisible
        {
            get { return _resetPasswordButtonVisible; }
            set
            {
                _resetPasswordButtonVisible = value;
                RaisePropertyChanged(() => ResetPasswordButtonVisible);
            }
        }
        private int _totalPolicies;
        public int TotalPolicies
        {
            get { return _totalPolicies; }
            set
            {
                _totalPolicies = value;
                RaisePropertyChanged(() => TotalPolicies);
            }
        }
        private int _percentageCompleted;
        public int PercentageCompleted
        {
            get { return _percentageCompleted; }
            set
            {
                _percentageCompleted = value;
                RaisePropertyChanged(() => PercentageCompleted);
            }
        }

        public bool MultiAgency
        {
            get { return _multiAgency; }
            set
            {
                _multiAgency = value;
                RaisePropertyChanged(() => MultiAgency);
            }
        }

        private string _stageStatus = string.Empty;

        public string StageStatus
        {
            get { return _stageStatus; }
            set
            {
                _stageStatus = value;
                RaisePropertyChanged(() => StageStatus);
            }
        }

        private string _progressStatus = string.Empty;
        public string ProgressStatus
        {
            get { return _progressStatus; }
            set
            {
                _progressStatus = value;
                RaisePropertyChanged(() => ProgressStatus);
            }
        }

        private string _captchImage = string.Empty;

        public string CaptchaImage
        {
            get { return _captchImage; }
            set
            {
                _captchImage = value;
                RaisePropertyChanged(() => CaptchaImage);
            }
        }

        private string _sourceFileName = string.Empty;
        public string SourceFileName
        {
            get { return _sourceFileName; }
            set
            {
                _sourceFileName = value;
                RaisePropertyChanged(() => SourceFileName);
            }
        }
        #endregion
        #region Private Properties
        /// <summary>
        /// Each command replaces this in a using block and sets it back to null afterwards.
        /// DoCancel and AskNewPasswordAsync cancel whichever source is current, so a prompt or a
        /// cancel request reaches the running command.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Records gathered across download attempts for the selected agency. When a stage throws,
        /// its partial results stay here, and the next attempt starts from the latest Fup among
        /// them.
        /// </summary>
        private IList<PortalDataImportPolicyRecord> _policies = new List<PortalDataImportPolicyRecord>();
        /// <summary>
        /// Changing the view through the ViewType setter, not this field, is what refreshes the
        /// visibility flags.
        /// </summary>
        private ShowView _viewType = ShowView.AgencyView;
        private ShowView ViewType
        {
            get { return _viewType; }
            set
            {
                _viewType = value;
                EnableDisableViews();
            }
        }
        public ICommand ResetPasswordCommand => new MvxCommand(() => DoResetPasswordCommand());
        public ICommand ChangePasswordCommand => new MvxCommand(() => DoChangePasswordCommandAsync());
        /// <summary>
        /// Needs an agency with a portal user name and email. When any is missing, the errors are
        /// recorded and the agency editor opens instead. Otherwise it shows the progress panel,
        /// prompts for the new password and asks the portal to change it. On success it returns to
        /// the agency view and hides the reset button.
        /// </summary>
        private async Task DoChangePasswordCommandAsync()
        {
            Errors.Clear();
            if (_selectedAgency == null)
            {
                Errors.Add(new ValidationError("Please Select Agency", "Username"));
            }
            if (_selectedAgency != null && string.IsNullOrEmpty(_selectedAgency.UserName))
            {
                Errors.Add(new ValidationError("Please enter Portal Userid", "Username"));
            }
            if (_selectedAgency != null && string.IsNullOrEmpty(_selectedAgency.Email))
            {
                Errors.Add(new ValidationError("Please enter Email registered with portal", "Email"));
            }

            if (Errors.Count > 0)
            {
                NavigateToAgency();
                return;
            }

            ImprovedMemoryCookieProvider improvedMemoryCookieProvider = new ImprovedMemoryCookieProvider();
            var config = Configuration.Default.WithDefaultLoader().WithDefaultCookies();
            var context = BrowsingContext.New(config);
            IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
            ViewType = ShowView.ProgressView;
            // The using statement disposes this source when the block ends. Nulling the field
            // afterwards makes later DoCancel calls skip the disposed source through its null
            // check.
            using (_cts = new CancellationTokenSource())
            {
                try
                {
                    await AskNewPasswordAsync(context, _selectedAgency.UserName, _cts.Token, progress);
                    IsBusy = false;
                    ResetPasswordButtonVisible = false;
                    ViewType = ShowView.AgencyView;
                }
                catch (OperationCanceledException ex)
                {
                    // A cancelled prompt ends up here. DoCancel resets busy state and returns to
                    // the agency view.
                    DoCancel.Execute(null);
                }
                catch (InvalidUsernamePasswordException ex)
                {
                    ResetPasswordButtonVisible = true;
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                    // The current portal page is shown in the browser panel so the user can read
                    // the portal's own message. If cancellation was already requested, the run is
                    // abandoned through DoCancel instead.
                    if (!_cts.Token.IsCancellationRequested)
                        ShowErrorInBrowser(context.Active.DocumentElement.OuterHtml);
                    else
                        DoCancel.Execute(null);
                }
                catch (InvalidOTPException ex)
                {
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                    DoCancel.Execute(null);
                }
                catch (Exception ex)
                {
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                    // Active is null when no page has loaded yet. The browser panel needs a
                    // document to show.
                    if (!_cts.Token.IsCancellationRequested && context.Active != null)
                        ShowErrorInBrowser(context.Active.DocumentElement.OuterHtml);
                    else
                        DoCancel.Execute(null);
                }
            }
            _cts = null;

        }

        /// <summary>
        /// Validates like the change-password flow. In single-agency mode the list gets the agency
        /// found by portal id, which is the selected agency's user name. In multi-agency mode the
        /// list is left empty, and ForgotPasswordAsync loops over whatever the list holds.
        /// </summary>
        private async Task DoResetPasswordCommand()
        {
            Errors.Clear();
            if (_selectedAgency == null)
            {
                Errors.Add(new ValidationError("Please Select Agency", "Username"));
            }
            if (_selectedAgency != null && string.IsNullOrEmpty(_selectedAgency.UserName))
            {
                Errors.Add(new ValidationError("Please enter Portal Userid", "Username"));
            }
            if (_selectedAgency != null && string.IsNullOrEmpty(_selectedAgency.Email))
            {
                Errors.Add(new ValidationError("Please enter Email registered with portal", "Email"));
            }

            if (Errors.Count > 0)
            {
                NavigateToAgency();
                return;
            }
            IList<Agency> lstAgency = new List<Agency>();
            if (!MultiAgency)
            {
                Agency agency = _agencyService.FindByPortalId(_selectedAgency.UserName);
                lstAgency.Add(agency);
            }

            ImprovedMemoryCookieProvider improvedMemoryCookieProvider = new ImprovedMemoryCookieProvider();
            var config = Configuration.Default.WithDefaultLoader().WithDefaultCookies();
            var context = BrowsingContext.New(config);
            using (_cts = new CancellationTokenSource())
            {
                try
                {
                    // ForgotPasswordAsync catches its own exceptions, records them and shows the
                    // page, so most failures come back here as a normal return.
                    await ForgotPasswordAsync(context, lstAgency, _cts.Token);
                    IsBusy = false;
                    ResetPasswordButtonVisible = false;
                    ViewType = ShowView.AgencyView;
                }
                catch (OperationCanceledException ex)
                {
                    Errors.Add(new ValidationError("Operation Cancelled", "FromDate"));
                }
                catch (InvalidUsernamePasswordException ex)
                {
                    ResetPasswordButtonVisible = true;
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                    if (!_cts.Token.IsCancellationRequested)
                        ShowErrorInBrowser(context.Active.DocumentElement.OuterHtml);
                }
                catch (InvalidOTPException ex)
                {
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                    DoCancel.Execute(null);
                }
                catch (Exception ex)
                {
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                    if (!_cts.Token.IsCancellationRequested)
                        ShowErrorInBrowser(context.Active.DocumentElement.OuterHtml);
                }
            }
            _cts = null;
        }
        public ICommand AddUpdateAgencyCommand => new MvxCommand(() => NavigateToAgency());

        /// <summary>
        /// An empty string tells the agency editor that there is no existing agency to load.
        /// </summary>
        private void NavigateToAgency()
        {
            if (_selectedAgency != null && !string.IsNullOrEmpty(_selectedAgency.Id.ToString()))
                _navigationService.Navigate<AgencyViewModel, string>(_selectedAgency.Id.ToString());
            else
                _navigationService.Navigate<AgencyViewModel, string>(string.Empty);
        }
        public ICommand DownloadCommand => new MvxCommand(() => DownloadCommandExecute());
        /// <summary>
        /// Validate may already have navigated to the agency editor, so an invalid state only
        /// returns here. In single-agency mode the list holds the selected agency. In multi-agency
        /// mode it starts empty, which NewPolicyDownloadAsync handles by falling back to
        /// _selectedAgency, while the FUP and birthday paths loop over the list. Options other than
        /// the three portal ones run none of the branches.
        /// </summary>
        private async Task DownloadCommandExecute()
        {
            Validate();
            if (ErrorCount > 0)
                return;
            IList<Agency> lstAgency = new List<Agency>();
            if (MultiAgency == false)
            {
                lstAgency.Add(_selectedAgency);
            }

            ImprovedMemoryCookieProvider improvedMemoryCookieProvider = new ImprovedMemoryCookieProvider();
            var config = Configuration.Default.WithDefaultLoader().WithDefaultCookies();
            var context = BrowsingContext.New(config);
            using (_cts = new CancellationTokenSource())
            {
                try
                {
                    if (_dataImportOption == PortalDataImportOption.Newpolicy)
                    {
                        await NewPolicyDownloadAsync(context, lstAgency, _cts.Token);
                    }
                    else if (_dataImportOption == PortalDataImportOption.Fup)
                    {
                        await FupDownloadAsync(context, lstAgency, _cts.Token);
                    }
                    else if (_dataImportOption == PortalDataImportOption.Birthday)
                    {
                        await BirthdateDownloadAsync(context, lstAgency, _cts.Token);
                    }
                    // Reached only when the chosen download returned normally. The FUP and
                    // birthday paths also return normally after catching their own errors.
                    ResetPasswordButtonVisible = false;
                }
                catch (OperationCanceledException ex)
                {
                    Errors.Add(new ValidationError("Operation Cancelled", "FromDate"));
                }
                catch (InvalidUsernamePasswordException ex)
                {
                    ResetPasswordButtonVisible = true;
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                    if (!_cts.Token.IsCancellationRequested)
                        ShowErrorInBrowser(context.Active.DocumentElement.OuterHtml);
                }
                catch (InvalidOTPException ex)
                {
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                    DoCancel.Execute(null);
                }
                catch (Exception ex)
                {
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                    // The else belongs to the inner null check. With no loaded page the agency
                    // panel is shown. When cancellation was requested, neither branch runs.
                    if (!_cts.Token.IsCancellationRequested)
                        if (context.Active != null)
                            ShowErrorInBrowser(context.Active.DocumentElement.OuterHtml);
                        else
                            ViewType = ShowView.AgencyView;
                }
            }
            _cts = null;
        }
        /// <summary>
        /// Runs three stages: new-policy listing, FUP details, then a premium-certificate lookup
        /// and save for policies not yet stored. It logs in with the first listed agency, or the
        /// selected one when the list is empty, and records that agency's code as the last one
        /// used.
        /// </summary>
        private async Task NewPolicyDownloadAsync(IBrowsingContext context, IList<Agency> lstAgency, CancellationToken token)
        {
            var log = Mvx.Resolve<IMvxLog>();
            IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
            ViewType = ShowView.ProgressView;
            int savedPoliciesCount = 0;
            Login portalLogin = new Login();
            Agency a = lstAgency.Count > 0 ? lstAgency[0] : _selectedAgency;
            await portalLogin.LoginToPortalAsync(context, a.UserName, token, progress);
            SaveAgencyCodeToSetting(a.AgencyCode);
            DateTime fromDate = StartDate;
            // Resumes after a partial run. If earlier records exist and their latest Fup is above
            // MinValue, the range starts there. For example, with records whose Fup values are a
            // month apart, the later date replaces StartDate.
            if (_policies.Count > 0)
            {
                var maxDate = _policies.Max(p => p.Fup);
                if (maxDate > DateTime.MinValue)
                {
                    fromDate = maxDate;
                }
            }
            StageStatus = "Stage 1 of 3";
            // The downloader receives this view model as well as the shared browsing context. The
            // listing range runs from fromDate up to today.
            NewPolicyDownload newPolicyDownload = new NewPolicyDownload(this, context);
            try
            {
                await newPolicyDownload.DownloadAsync(fromDate, DateTime.Today, a, token, progress);
                foreach (PortalDataImportPolicyRecord p in newPolicyDownload.Policies)
                {
                    // Only records whose PolicyNo is not already in _policies are added, so a
                    // resumed run does not duplicate policies.
                    if (_policies.Where(x => x.PolicyNo == p.PolicyNo).FirstOrDefault() == null)
                    {
                        _policies.Add(p);
                    }
                }
            }
            catch (Exception ex)
            {
                // Partial results are kept before rethrowing, so a retry can resume from their
                // latest Fup. Records taken from the failed stage here are not checked for
                // duplicates.
                if (newPolicyDownload.Policies.Count > 0)
                {
                    foreach (PortalDataImportPolicyRecord policy in newPolicyDownload.Policies)
                    {
                        _policies.Add(policy);
                    }
                }
                throw ex;
            }

            StageStatus = "Stage 2 of 3";
            // The FUP stage reuses the logged-in context and covers fromDate to EndDate. On
            // success it only enriches records already in _policies. FUP records with no matching
            // PolicyNo are dropped.
            FupDownload fupDownload = new FupDownload(this, context);
            try
            {
                await fupDownload.DownloadAsync(fromDate, EndDate, a, token, progress);
                foreach (PortalDataImportPolicyRecord p in fupDownload.Policies)
                {
                    PortalDataImportPolicyRecord policy = _policies.Where(x => x.PolicyNo == p.PolicyNo).FirstOrDefault();
                    if (policy != null)
                    {
                        policy.HolderName = p.HolderName;
                        policy.Term = p.Term;
                        policy.Premium = p.Premium;
                        policy.Fup = p.Fup;
                    }
                }
            }
            catch (Exception ex)
            {
                if (fupDownload.Policies.Count > 0)
                {
                    foreach (PortalDataImportPolicyRecord policy in fupDownload.Policies)
                    {
                        _policies.Add(policy);
                    }
                }
                throw ex;
            }
            // Fills a missing premium paying term on the merged list before anything is saved.
            await UpdatePolicyWithReverseCalculationAsync(_policies, token);
            StageStatus = "Stage 3 of 3";
            // The final stage saves only policies that the mini-policy service does not already
            // know, so existing entries are never overwritten by this path.
            PremiumCertificateDownload premiumCertificateDownload = new PremiumCertificateDownload(context);
            int iCount = 0;
            foreach (PortalDataImportPolicyRecord policy in _policies)
            {
                if (token.IsCancellationRequested)
                    token.ThrowIfCancellationRequested();
                iCount++;
                // Integer percentage of records processed. For example, the 3rd of 8 records gives
                // 300 / 8 = 37.
                PercentageCompleted = (iCount * 100) / _policies.Count();
                ProgressStatus = $"Saving {iCount} of {_policies.Count()}";
                if (_miniPolicyService.FindByPolicyNo(policy.PolicyNo) == null)
                {
                    // The cut-off is the start of the financial year containing today, moved back
                    // one year. An incomplete single-premium policy is refetched only when its Doc
                    // is on or after this cut-off. Any other incomplete policy is always
                    // refetched.
                    DateTime theEdge = Helper.FinancialYearStartDate(DateTime.Today);
                    theEdge = theEdge.AddYears(-1);
                    if ((policy.Mode == Mode.Single && policy.Doc >= theEdge && policy.Incomplete) ||
                        (policy.Mode != Mode.Single && policy.Incomplete)
                        )
                    {
                        try
                        {
                            // The premium certificate replaces mode, holder name, term, PPT,
                            // premium and FUP. PrintName copies the holder name. A failed lookup
                            // is only logged, and the policy is still saved with the data it
                            // already had.
                            PortalDataImportPolicyRecord p = await premiumCertificateDownload.DownloadAsync(policy.PolicyNo, null, token, progress);
                            policy.Mode = p.Mode;
                            policy.HolderName = p.HolderName;
                            policy.PrintName = policy.HolderName;
                            policy.Ppt = p.Ppt;
                            policy.Term = p.Term;
                            policy.Premium = p.Premium;
                            policy.Fup = p.Fup;
                        }
                        catch (Exception ex)
                        {
                            log.Trace(policy.PolicyNo + " - " + ex.Message);
                        }
                    }
                    await SavePolicyAsync(policy, token);
                    savedPoliciesCount++;
                }
            }
            // Reports only the policies newly saved in stage 3, then closes this screen and opens
            // the policy register.
            Messenger.Publish(new TextMessage(this, $"Successfully Saved {savedPoliciesCount} Policies"));
            await _navigationService.Close(this);
            await _navigationService.Navigate<MiniPolicyRegisterViewModel, string>(string.Empty);
        }
        /// <summary>
        /// For each listed agency it logs in, downloads FUP records from the resume date to
        /// EndDate, appends them to _policies and saves those whose policy number already exists in
        /// the store. Unknown policies are not created on this path. Cancellation and other
        /// failures are recorded as errors here and do not propagate to the caller.
        /// </summary>
        private async Task FupDownloadAsync(IBrowsingContext context, IList<Agency> lstAgency, CancellationToken token)
        {
            IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
            ViewType = ShowView.ProgressView;
            try
            {
                foreach (Agency agency in lstAgency)
                {
                    Login portalLogin = new Login();
                    await portalLogin.LoginToPortalAsync(context, agency.UserName, token, progress);
                    SaveAgencyCodeToSetting(agency.AgencyCode);
                    StageStatus = "Stage 1 of 1";
                    FupDownload fupDownload = new FupDownload(this, context);
                    DateTime fromDate = StartDate;
                    if (_policies.Count > 0)
                    {
                        var maxDate = _policies.Max(p => p.Fup);
                        if (maxDate >= DateTime.MinValue)
                        {
                            fromDate = maxDate;
                        }
                    }
                    try
                    {
                        await fupDownload.DownloadAsync(fromDate, EndDate, agency, token, progress);
                        foreach (var p in fupDownload.Policies)
                        {
                            _policies.Add(p);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (fupDownload.Policies.Count > 0)
                        {
                            foreach (var policy in fupDownload.Policies)
                            {
                                _policies.Add(policy);
                            }
                        }
                        throw ex;
                    }
                    int iCount = 0;
                    // The backing field is written directly, so no change notification is raised.
                    // The summary message reports this value, which is the size of _policies after
                    // the merge.
                    _totalPolicies = _policies.Count;
                    foreach (PortalDataImportPolicyRecord policy in _policies)
                    {
                        iCount++;
                        PercentageCompleted = (iCount * 100) / _policies.Count();
                        ProgressStatus = $"Saving {iCount} of {_policies.Count()}";
                        if (_miniPolicyService.FindByPolicyNo(policy.PolicyNo) != null)
                        {
                            await SavePolicyAsync(policy, token);
                        }
                    }
                }
                Messenger.Publish(new TextMessage(this, $"Successfully Saved {_totalPolicies} Policies"));
                // Close and Navigate are started without awaiting, so this method can return
                // before the screen changes.
                _navigationService.Close(this);
                _navigationService.Navigate<MiniPolicyRegisterViewModel, string>(string.Empty);
            }
            catch (OperationCanceledException ex)
            {
                Errors.Add(new ValidationError("Operation Cancelled", "FromDate"));
                return;
            }
            catch (Exception ex)
            {
                Errors.Add(new ValidationError(ex.Message, "FromDate"));
                if (!token.IsCancellationRequested)
                    ShowErrorInBrowser(context.Active.DocumentElement.OuterHtml);
                return;
            }
        }
        /// <summary>
        /// For each listed agency it logs in, downloads birthday records and saves only those whose
        /// policy number already exists in the store, counting them. The summary, the close and the
        /// navigation to the register all happen inside the agency loop, after each agency.
        /// </summary>
        private async Task BirthdateDownloadAsync(IBrowsingContext context, IList<Agency> lstAgency,
                CancellationToken token)
        {
            IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
            ViewType = ShowView.ProgressView;
            try
            {
                foreach (Agency agency in lstAgency)
                {
                    Login portalLogin = new Login();
                    await portalLogin.LoginToPortalAsync(context, agency.UserName, token, progress);
                    SaveAgencyCodeToSetting(agency.AgencyCode);
                    StageStatus = "Stage 1 of 1";
                    BirthdateDownload birthdateDownload = new BirthdateDownload(context);
                    IList<PortalDataImportPolicyRecord> policies = await birthdateDownload.DownloadAsync(agency, token, progress);
                    int iCount = 0;
                    int savedPoliciesCount = 0;
                    foreach (PortalDataImportPolicyRecord policy in policies)
                    {
                        iCount++;
                        PercentageCompleted = (iCount * 100) / policies.Count();
                        ProgressStatus = $"Saving {iCount} of {policies.Count()}";
                        if (_miniPolicyService.FindByPolicyNo(policy.PolicyNo) != null)
                        {
                            await SavePolicyAsync(policy, token);
                            savedPoliciesCount++;
                        }
                    }
                    Messenger.Publish(new TextMessage(this, $"Successfully Saved {savedPoliciesCount} Policies"));
                    _navigationService.Close(this);
                    _navigationService.Navigate<MiniPolicyRegisterViewModel, string>(string.Empty);
                }
            }
            catch (OperationCanceledException ex)
            {
                Errors.Add(new ValidationError("Operation Cancelled", "FromDate"));
                return;
            }
            catch (Exception ex)
            {
                Errors.Add(new ValidationError(ex.Message, "FromDate"));
                if (!token.IsCancellationRequested)
                    ShowErrorInBrowser(context.Active.DocumentElement.OuterHtml);
                return;
            }
        }

        /// <summary>
        /// For each agency it asks the portal to reset the password using the stored user name and
        /// email, then prompts for the password the portal sends and changes it. Every exception,
        /// cancellation included, is caught here. The error is recorded, and the page is shown
        /// unless cancellation was requested.
        /// </summary>
        private async Task ForgotPasswordAsync(IBrowsingContext context, IList<Agency> lstAgency, CancellationToken token)
        {
            IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
            ViewType = ShowView.ProgressView;
            try
            {
                foreach (Agency agency in lstAgency)
                {
                    ForgotPassword fp = new ForgotPassword();
                    await fp.ResetPasswordAsync(context, agency.UserName, agency.Email, token, progress);
                    await AskNewPasswordAsync(context, agency.UserName, token, progress);
                }
            }
            catch (Exception ex)
            {
                Errors.Add(new ValidationError(ex.Message, "FromDate"));
                if (!token.IsCancellationRequested)
                    ShowErrorInBrowser(context.Active.DocumentElement.OuterHtml);
                return;
            }
        }

        /// <summary>
        /// Cancel and blank input both cancel the current _cts and throw
        /// OperationCanceledException, which callers treat as a user abort. The change is sent only
        /// when the agency is found by portal id. It passes the entered text and the agency's
        /// stored password, and it raises the success alert after the call returns.
        /// </summary>
        private async Task AskNewPasswordAsync(IBrowsingContext context, string username, CancellationToken token, IProgress<ProgressRecord> progress)
        {
            PromptResult result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                InputType = InputType.Default,
                OkText = "Save",
                Title = "New Password",
                Message = "Please enter New Password received from portal"
            });
            if (!result.Ok)
            {
                _cts.Cancel();
                throw new OperationCanceledException("Operation Cancelled");
            }

            if (result.Ok && string.IsNullOrWhiteSpace(result.Text))
            {
                _cts.Cancel();
                throw new OperationCanceledException("No value entered for password");
            }
            Agency agency = _agencyService.FindByPortalId(username);
            if (agency != null)
            {
                Login portalLogin = new Login();
                await portalLogin.ChangePasswordAsync(context, username, result.Text, agency.Password, token, progress);
                await UserDialogs.Instance.AlertAsync("Password Reset Successful");
            }
        }

        /// <summary>
        /// Clears errors and both date strings, then reloads the policy total and the agency list.
        /// That reload can reselect the last used agency.
        /// </summary>
        public override void Refresh()
        {
            Errors.Clear();
            StringStartDate = string.Empty;
            StringEndDate = string.Empty;
            Initialize();
        }

        /// <summary>
        /// Agency checks come first. If any fails, the agency editor opens and the date checks are
        /// skipped. Date checks apply only to the FUP and new-policy options. Birthday and file
        /// imports need only a valid agency.
        /// </summary>
        public void Validate()
        {
            Errors.Clear();
            if (_selectedAgency == null)
            {
                Errors.Add(new ValidationError("No Agency Selected", "Username"));
            }
            if (_selectedAgency != null && string.IsNullOrEmpty(_selectedAgency.UserName))
            {
                Errors.Add(new ValidationError("User Id not defined", "UserName"));
            }
            if (_selectedAgency != null && string.IsNullOrEmpty(_selectedAgency.Password))
            {
                Errors.Add(new ValidationError("User Password not defined", "Password"));
            }
            if (Errors.Count() > 0)
            {
                NavigateToAgency();
                return;
            }

            if (_dataImportOption == PortalDataImportOption.Fup ||
                    _dataImportOption == PortalDataImportOption.Newpolicy)
            {
                // A successful parse updates StartDate. A failed parse leaves the value from an
                // earlier run in place, so the range checks below may compare older values.
                if (Helper.DateParse(StringStartDate, out DateTime result))
                {
                    StartDate = result;
                }
                else
                {
                    Errors.Add(new ValidationError("Invalid Start Date", "StartDate"));
                }
                if (Helper.DateParse(StringEndDate, out result))
                {
                    EndDate = result;
                }
                else
                {
                    Errors.Add(new ValidationError("Invalid End Date", "StartDate"));
                }
                if (StartDate > EndDate)
                {
                    Errors.Add(new ValidationError("From Date must be >= EndDate", "StartDate"));
                }
                // DateTime.MinValue is the default, so this catches a date that was never parsed
                // in this or any earlier run.
                if (StartDate == DateTime.MinValue || EndDate == DateTime.MinValue)
                {
                    Errors.Add(new ValidationError("Start Date & End Date Must be entered", "StartDate"));
                }
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Public, and called by both the constructor and Refresh. It passes an empty string to the
        /// service's TotalPolicies.
        /// </summary>
        public void Initialize()
        {
            TotalPolicies = _miniPolicyService.TotalPolicies(string.Empty);
            UpdateAgencyList();
        }

        /// <summary>
        /// Replaces the Agencies collection each time, so bindings see a new instance. Then it
        /// reselects the agency whose code matches LastAgencyUsed, which SaveAgencyCodeToSetting
        /// writes after each portal login. Assigning SelectedAgency clears _policies when the
        /// agency changes.
        /// </summary>
        private void UpdateAgencyList()
        {
            var allAgencies = _agencyService.FindInUse(0, int.MaxValue);
            if (allAgencies.Count > 0)
                Agencies = new ObservableCollection<Agency>(allAgencies);
            else
            {
                Agencies = new ObservableCollection<Agency>();
            }
            PolicyStatusSetting statusSetting = _settingService.FindById();
            if (statusSetting != null && !string.IsNullOrEmpty(statusSetting.LastAgencyUsed))
            {
                Agency a = allAgencies.Where(x => x.AgencyCode == statusSetting.LastAgencyUsed).FirstOrDefault();
                if (a != null)
                {
                    SelectedAgency = a;
                }
            }
        }

        /// <summary>
        /// Progress&lt;T&gt; runs this callback through the synchronization context captured when
        /// it was created, so the downloaders can report from any thread.
        /// </summary>
        private void ReportProgress(ProgressRecord pr)
        {
            PercentageCompleted = pr.Percentage;
            ProgressStatus = pr.DisplayText;
        }

        /// <summary>
        /// Runs the calculation on a thread-pool task. Its progress properties are therefore raised
        /// off the calling thread.
        /// </summary>
        public async Task UpdatePolicyWithReverseCalculationAsync(IList<PortalDataImportPolicyRecord> items, CancellationToken token)
        {
            await Task.Factory.StartNew(() => UpdatePolicyWithReverseCalculation(items));
        }
        /// <summary>
        /// Only selected records whose Ppt is still 0 are processed. Single-mode records get Ppt 1.
        /// Other records ask the plan returned by the factory for candidate terms. If the factory
        /// throws, OldPlan supplies the candidates from plan number, age and term. Any exception
        /// inside this block leaves the record's Ppt unchanged.
        /// </summary>
        public void UpdatePolicyWithReverseCalculation(IList<PortalDataImportPolicyRecord> items)
        {
            int iCount = 0;
            IPlan p = null;
            ProgressStatus = "Back Calculation in progress to determine Premium Paying Term...";
            foreach (PortalDataImportPolicyRecord item in items)
            {
                iCount++;
                PercentageCompleted = (iCount * 100) / items.Count;
                if (item.Ppt == 0 && item.Selected)
                {
                    DateTime docDate = item.Doc;
                    IList<int> pptList = null;
                    if (item.Mode == Mode.Single)
                    {
                        item.Ppt = 1;
                    }
                    else
                    {
                        try
                        {
                            try
                            {
                                p = _planFactory.CreateInstance(item.PlanNo);
                            }
                            catch
                            {
                                p = null;
                            }
                            if (p != null)
                            {
                                PolicyDetail pd = new PolicyDetail();
                                pd.Doc = item.Doc;
                                pd.Term = item.Term;
                                pd.Mode = item.Mode;
                                pd.Sa = item.Sa;
                                pptList = p.Ppt(pd);
                            }
                            else
                            {
                                pptList = OldPlan.Ppt(item.PlanNo, item.Age, item.Term, 0);
                            }
                            bool pptOne = false;
                            foreach (int ppt in pptList)
                            {
                                if (ppt == 1)
                                {
                                    pptOne = true;
                                    break;
                                }
                            }
                            // With at most two candidates including 1, the first value other than
                            // 1 is taken. For example, [1, 15] gives 15. A list of just [1] enters
                            // this branch, finds no other value and leaves Ppt at 0.
                            if (pptList.Count <= 2 & pptOne)
                            {
                                foreach (int ppt in pptList)
                                {
                                    if (ppt != 1)
                                    {
                                        item.Ppt = ppt;
                                        break;
                                    }
                                }
                            }
                            else if (pptList.Count == 1)
                            {
                                foreach (int ppt in pptList)
                                {
                                    item.Ppt = ppt;
                                    break;
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs SavePolicy on a thread-pool task.
        /// </summary>
        public async Task SavePolicyAsync(PortalDataImportPolicyRecord policy, CancellationToken token)
        {
            await Task.Factory.StartNew(() => SavePolicy(policy));
        }
        /// <summary>
        /// Finds the stored policy by number or creates one marked in use. PortalDownloadHelper
        /// then copies the downloaded fields onto it, and the result is saved. This makes it an
        /// upsert keyed by PolicyNo.
        /// </summary>
        public void SavePolicy(PortalDataImportPolicyRecord p)
        {
            MiniPolicy mp = _miniPolicyService.FindByPolicyNo(p.PolicyNo);
            if (mp == null)
            {
                mp = new MiniPolicy();
                mp.PolicyNo = p.PolicyNo;
                mp.InUse = true;
            }
            PortalDownloadHelper.UpdateMiniPolicy(mp, p);
            _miniPolicyService.Save(mp);
        }


        public async Task SavePoliciesAsync(IList<PortalDataImportPolicyRecord> items, bool showMessage, CancellationToken token)
        {
            await Task.Factory.StartNew(() => SavePolicies(items));
            if (showMessage)
                await UserDialogs.Instance.AlertAsync($"Successfully Saved {items.Count - 1} Records");
        }

        /// <summary>
        /// IsBusy stays true while the loop runs, so a DoCancel issued in that time takes its
        /// cancelling branch. The items are saved one by one through the same upsert.
        /// </summary>
        public void SavePolicies(IList<PortalDataImportPolicyRecord> items)
        {
            IsBusy = true;
            int iCount = 0;
            ProgressStatus = "Saving Policy...";
            foreach (PortalDataImportPolicyRecord p in items)
            {
                iCount++;
                PercentageCompleted = (iCount * 100) / items.Count;
                SavePolicy(p);
            }
            IsBusy = false;
        }

        /// <summary>
        /// FUP defaults run from five years before today to two years after it. New-policy defaults
        /// run from a fixed early start date to two years after today. Both are formatted with
        /// Constants.DATEFORMAT, the form Validate later parses. Other options leave the strings
        /// unchanged.
        /// </summary>
        private void DownloadTypeSelected()
        {

            if (_dataImportOption == PortalDataImportOption.Fup)
            {
                StringStartDate = DateTime.Today.AddYears(-5).ToString(Constants.DATEFORMAT);
                StringEndDate = DateTime.Today.AddYears(2).ToString(Constants.DATEFORMAT);
            }
            else if (_dataImportOption == PortalDataImportOption.Newpolicy)
            {
                StringStartDate = new DateTime(1956, 4, 1).ToString(Constants.DATEFORMAT);
                StringEndDate = DateTime.Today.AddYears(2).ToString(Constants.DATEFORMAT);
            }
        }
        /// <summary>
        /// When a run is active or the progress panel is shown, the current token source is
        /// cancelled. With true, an exception from a registered callback propagates at once. _cts
        /// is null between runs, hence the null check. Both branches end on the agency view.
        /// </summary>
        public ICommand DoCancel => new MvxCommand(() =>
        {
            if (IsBusy || ProgressVisible)
            {
                _cts?.Cancel(true);
                IsBusy = false;
                ViewType = ShowView.AgencyView;
                return;
            }
            ViewType = ShowView.AgencyView;
        });
        #region Unreleased
        /// <summary>
        /// Returns true when any required field is missing: number, holder, Doc, plan, PPT, mode or
        /// premium. A FUP date is also required unless the mode is Single.
        /// </summary>
        private bool InComplete(PortalDataImportPolicyRecord miniPolicy)
        {
            return
                    string.IsNullOrEmpty(miniPolicy.PolicyNo)
                    || string.IsNullOrEmpty(miniPolicy.HolderName)
                    || miniPolicy.Doc == DateTime.MinValue
                    || string.IsNullOrEmpty(miniPolicy.PlanNo)
                    || miniPolicy.Ppt == 0
                    || miniPolicy.Mode == Mode.None
                    || miniPolicy.Premium == decimal.Zero
                    || (miniPolicy.Mode != Mode.Single && miniPolicy.Fup == DateTime.MinValue)
                    ;
        }
        /// <summary>
        /// The token source is created here without a using block. The summary counts every input
        /// line, and the screen closes once the import finishes.
        /// </summary>
        public async Task TalsaRo2MiniPolicyAsync(IList<string> items)
        {
            _cts = new CancellationTokenSource();
            await Task.Factory.StartNew(() => TalsaRo2MiniPolicy(items, _cts.Token));
            Messenger.Publish(new TextMessage(this, $"Successfully Imported {items.Count} Policies"));
            _navigationService.Close(this);
        }

        /// <summary>
        /// Each line after the first is split on tabs. Lines with fewer than 14 fields are skipped.
        /// The columns, in order, are: policy number, name, birth date, family name, Doc, plan,
        /// term, PPT, mode letter, sum assured, premium, agency, branch and FUP, plus an optional
        /// status letter. Empty or unparseable fields keep the stored value, so rows merge onto
        /// existing policies.
        /// </summary>
        private void TalsaRo2MiniPolicy(IList<string> lst, CancellationToken token)
        {
            ViewType = ShowView.ProgressView;
            int iCount = 0;
            string msg;
            ProgressStatus = msg = "Saving Policy...";
            foreach (string r in lst)
            {
                // Stops without resetting ViewType. DoCancel has already switched to the agency
                // view when it cancelled.
                if (token.IsCancellationRequested)
                    return;
                iCount++;
                PercentageCompleted = (iCount * 100) / lst.Count;
                // The first line is treated as a header and is never imported.
                if (iCount > 1)
                {
                    List<string> fieldValues = r.Split('\t').ToList();
                    if (fieldValues.Count >= 14)
                    {
                        // The lookup uses the first field untrimmed, so surrounding spaces make a
                        // different policy number.
                        MiniPolicy miniPolicy = _miniPolicyService.FindByPolicyNo(fieldValues[0]);
                        if (miniPolicy == null)
                        {
                            miniPolicy = new MiniPolicy();
                            miniPolicy.PolicyNo = fieldValues[0];
                        }
                        if (!string.IsNullOrEmpty(fieldValues[1]))
                        {
                            miniPolicy.Name = fieldValues[1];
                        }
                        if (!string.IsNullOrEmpty(fieldValues[2]) && Helper.DateParse(fieldValues[2], out DateTime doc_dt))
                        {
                            miniPolicy.Dob = doc_dt;
                        }
                        if (!string.IsNullOrEmpty(fieldValues[3]))
                        {
                            miniPolicy.FamilyName = fieldValues[3];
                        }
                        // Doc is written before the mode column is read. The "S" mode branch below
                        // computes FUP from it.
                        if (!string.IsNullOrEmpty(fieldValues[4]) && Helper.DateParse(fieldValues[4], out DateTime doc)
                            && doc > DateTime.MinValue
                            )
                        {
                            miniPolicy.Doc = doc;
                        }
                        if (!string.IsNullOrEmpty(fieldValues[5]))
                        {
                            miniPolicy.PlanNo = fieldValues[5].Trim();
                        }
                        if (!string.IsNullOrEmpty(fieldValues[6]))
                        {
                            int term = 0;
                            // Zero or unparseable terms are ignored. The PPT, sum assured and
                            // premium columns follow the same rule, except that sum assured and
                            // premium must be positive.
                            if (int.TryParse(fieldValues[6], out term) && term != 0)
                            {
                                miniPolicy.Term = term;
                            }
                        }
                        if (!string.IsNullOrEmpty(fieldValues[7]))
                        {
                            int ppt = 0;
                            if (int.TryParse(fieldValues[7], out ppt) && ppt != 0)
                            {
                                miniPolicy.Ppt = ppt;
                            }
                        }
                        if (!string.IsNullOrEmpty(fieldValues[8]))
                        {
                            string mode = fieldValues[8].Trim();
                            // Each letter maps to the Mode member shown. An unrecognised letter
                            // leaves the existing mode.
                            if (mode == "Y")
                            {
                                miniPolicy.Mode = Mode.Yly;
                            }
                            else if (mode == "H")
                            {
                                miniPolicy.Mode = Mode.Hly;
                            }
                            else if (mode == "Q")
                            {
                                miniPolicy.Mode = Mode.Qly;
                            }
                            else if (mode == "E")
                            {
                                miniPolicy.Mode = Mode.MlyECS;
                            }
                            else if (mode == "M")
                            {
                                miniPolicy.Mode = Mode.Mly;
                            }
                            else if (mode == "S")
                            {
                                miniPolicy.Mode = Mode.SSS;
                                // FUP is derived from Doc for this mode. A non-empty FUP column
                                // later in the same row still overrides it.
                                miniPolicy.Fup = Helper.NextFup(miniPolicy.Doc, miniPolicy.Doc, miniPolicy.Mode);
                            }
                            else if (mode == "P")
                            {
                                miniPolicy.Mode = Mode.Single;
                            }
                        }
                        if (!string.IsNullOrEmpty(fieldValues[9]))
                        {
                            long sa = 0;
                            if (long.TryParse(fieldValues[9], out sa) && sa > 0)
                            {
                                miniPolicy.Sa = sa;
                            }
                        }
                        if (!string.IsNullOrEmpty(fieldValues[10]))
                        {
                            decimal premium = decimal.Zero;
                            if (decimal.TryParse(fieldValues[10], out premium) && premium > decimal.Zero)
                            {
                                miniPolicy.Premium = premium;
                            }
                        }
                        if (!string.IsNullOrEmpty(fieldValues[11]))
                        {
                            miniPolicy.Agency = fieldValues[11].Trim();
                            // The comparison trims and upper-cases the value, so "others" and "
                            // Others " both set IsService.
                            if (fieldValues[11].Trim().ToUpper() == OTHER_AGENCY_NAME)
                            {
                                miniPolicy.IsService = true;
                            }
                        }
                        if (!string.IsNullOrEmpty(fieldValues[12]))
                        {
                            miniPolicy.Branch = fieldValues[12].Trim();
                        }
                        if (!string.IsNullOrEmpty(fieldValues[13]) && Helper.DateParse(fieldValues[13], out DateTime fup) && fup > DateTime.MinValue)
                        {
                            miniPolicy.Fup = fup;
                        }

                        // Every imported row is marked in use first. The status letters M, S and C
                        // below clear the flag again. Unrecognised status letters leave both the
                        // status and the flag untouched.
                        miniPolicy.InUse = true;
                        if (fieldValues.Count > 14 && !string.IsNullOrEmpty(fieldValues[14]))
                        {
                            string status = fieldValues[14].Trim();
                            if (status == "I")
                            {
                                miniPolicy.PolicyStatus = PolicyStatus.Inforce;
                            }
                            else if (status == "L")
                            {
                                miniPolicy.PolicyStatus = PolicyStatus.Lapsed;
                            }
                            else if (status == "E")
                            {
                                miniPolicy.PolicyStatus = PolicyStatus.ExtendedClaimConcession;
                            }
                            else if (status == "R")
                            {
                                miniPolicy.PolicyStatus = PolicyStatus.Paidup;
                            }
                            else if (status == "F")
                            {
                                miniPolicy.PolicyStatus = PolicyStatus.FullyPaidup;
                            }
                            else if (status == "M")
                            {
                                miniPolicy.PolicyStatus = PolicyStatus.Matured;
                                miniPolicy.InUse = false;
                            }
                            else if (status == "S")
                            {
                                miniPolicy.PolicyStatus = PolicyStatus.Surrendered;
                                miniPolicy.InUse = false;
                            }
                            else if (status == "C")
                            {
                                miniPolicy.PolicyStatus = PolicyStatus.Claimed;
                                miniPolicy.InUse = false;
                            }
                        }

                        // Fills a missing FUP only for fully paid-up or matured policies with a
                        // known PPT. The value is Doc plus PPT years, so a PPT of 15 gives a FUP
                        // 15 years after Doc.
                        if (miniPolicy.Fup == DateTime.MinValue && miniPolicy.Ppt > 0)
                        {
                            if (miniPolicy.PolicyStatus == PolicyStatus.FullyPaidup || miniPolicy.PolicyStatus == PolicyStatus.Matured)
                            {
                                miniPolicy.Fup = miniPolicy.Doc.AddYears(miniPolicy.Ppt);
                            }
                        }
                        _miniPolicyService.Save(miniPolicy);
                    }
                }
            }
            ViewType = ShowView.AgencyView;
        }

        public PortalDataImportOption DownloadType { get { return _dataImportOption; } }

        #endregion
        /// <summary>
        /// Only saves from the agency editor reload the list. This keeps the agency choices and the
        /// last used agency current after a credential edit.
        /// </summary>
        private void PortalUserPasswordSavedMessageReceived(TransactionSavedMessage msg)
        {
            if (msg.Sender is AgencyViewModel)
            {
                UpdateAgencyList();
            }
        }

        #region Visibility Section
        /// <summary>
        /// Writes the backing fields directly, because the public setters call this method and
        /// would recurse. It then raises all four notifications together. In the agency view, the
        /// file panel is shown for the TalsaRoFile option and the portal download panel for any
        /// other option.
        /// </summary>
        private void EnableDisableViews()
        {
            if (_viewType == ShowView.ProgressView)
            {
                _progressVisible = true;
                _policyDownloadVisible = false;
                _fileDownloadVisible = false;
                _browserVisible = false;
            }
            else if (_viewType == ShowView.BrowserView)
            {
                _progressVisible = false;
                _fileDownloadVisible = false;
                _policyDownloadVisible = false;
                _browserVisible = true;
            }
            else
            {
                if (_dataImportOption == PortalDataImportOption.TalsaRoFile)
                {
                    _progressVisible = false;
                    _fileDownloadVisible = true;
                    _policyDownloadVisible = false;
                    _browserVisible = false;
                }
                else
                {
                    _progressVisible = false;
                    _fileDownloadVisible = false;
                    _policyDownloadVisible = true;
                    _browserVisible = false;
                }
            }
            RaisePropertyChanged(() => FileDownloadVisible);
            RaisePropertyChanged(() => PolicyDownloadVisible);
            RaisePropertyChanged(() => BrowserVisible);
            RaisePropertyChanged(() => ProgressVisible);
        }

        /// <summary>
        /// The view subscribes to ShowStringInBrowserMessage to render the HTML. The browser panel
        /// is made visible first.
        /// </summary>
        private void ShowErrorInBrowser(string html)
        {
            ViewType = ShowView.BrowserView;
            Messenger.Publish(new ShowStringInBrowserMessage(this, html));
        }
        /// <summary>
        /// Loads the single settings record or creates one with an empty SaveToFolder, then stores
        /// the agency code. UpdateAgencyList reads LastAgencyUsed to preselect this agency next
        /// time.
        /// </summary>
        private void SaveAgencyCodeToSetting(string agencyCode)
        {
            PolicyStatusSetting setting = _settingService.FindById();
            if (setting != null)
            {
                setting.LastAgencyUsed = agencyCode;
            }
            else
            {
                setting = new PolicyStatusSetting { SaveToFolder = string.Empty, LastAgencyUsed = agencyCode };
            }
            _settingService.Save(setting);
        }
        #endregion
        #endregion
    }
}
