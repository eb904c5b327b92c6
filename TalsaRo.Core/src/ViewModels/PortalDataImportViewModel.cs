/*
 * Imports policy data into the local store and exposes the state of that work for binding. The
 * data comes from three sources: a portal download run through an AngleSharp browsing context,
 * tab-separated text lines, and policy records passed in by callers. The constructor wires
 * messenger subscriptions, syncs the portal credentials into an agency record, loads counts and
 * agencies, and picks a default download type; that setter then fills the date range strings.
 * Validate turns those strings into StartDate and EndDate, which FupDownload uses for each agency
 * it logs in with. Downloaded records are merged into stored policies through UpdateMiniPolicy,
 * and long loops report progress through PercentageCompleted and ProgressStatus.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using AngleSharp;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Backs the import screen. Portal credentials live in a nested PortalUserPasswordViewModel,
    /// and selecting an agency copies that agency's credentials into it.
    /// </summary>
    public class PortalDataImportViewModel : BaseEntryFormViewModel
    {
        private readonly IPlanFactory _planFactory;
        private readonly IMiniPolicyService _miniPolicyService;
        private readonly IAgencyService _agencyService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Captions shown in DownloadTypes. The constructor, DownloadType and DownloadTypeSelected
        /// all compare SelectedDownloadType.Caption against these exact strings, so a change here
        /// must stay consistent across those places.
        /// </summary>
        private const String NEW_FUP = "New Policy & FUP";
        private const String FUP_ONLY = "FUP Only";
        /// <summary>
        /// DownloadType maps this caption to the Birthday option, but the constructor does not add
        /// it to DownloadTypes.
        /// </summary>
        private const String BIRTHDAY = "Birth Date";
        /// <summary>
        /// Compared with an imported agency name after trimming and upper-casing; a match marks the
        /// policy as a service policy.
        /// </summary>
        private const String OTHER_AGENCY_NAME = "OTHERS";
        private Boolean _multiAgency;

        public PortalDataImportViewModel(IPlanFactory planFactory,
        IMiniPolicyService miniPolicyService, IAgencyService agencyService,
        IMvxNavigationService navigationService, Boolean isMultiAgency = false)
        {
            _multiAgency = isMultiAgency;
            // Resolved from the MvvmCross container rather than injected. Every image path in this
            // class is built through this store.
            _fileStore = MvvmCross.Mvx.Resolve<IMvxFileStore>();
            // The returned tokens are stored in fields because the MvvmCross messenger keeps a
            // subscription only while its token is referenced. Dropping them would stop delivery
            // of the download-success and credential-saved messages.
            _mvxMessageTokenPolicyDownloadSuccess = Messenger.Subscribe<PolicyDownloadSuccessMessage>(msg => PolicyDownloadSuccessMessageReceived(msg));
            _mvxMessageTokenPortalUserPasswordSaved = Messenger.Subscribe<TransactionSavedMessage>(msg => PortalUserPasswordSavedMessageReceived(msg));
            _planFactory = planFactory;
            _miniPolicyService = miniPolicyService;
            _agencyService = agencyService;

            // Must exist before AddPortalUserNameToAgency and Initialize run, since both read its
            // UserName, Password and Clia values.
            _portalUserPasswordViewModel = new PortalUserPasswordViewModel(_agencyService);
            _navigationService = navigationService;
            AddPortalUserNameToAgency();


            // Initialize sets TotalPolicies, and the default download type chosen below depends on
            // it, so it has to run first.
            Initialize();
            BatchModes = new ObservableCollection<ModeRecord>
                                          {
                                              new ModeRecord {Id = Mode.All, ModeString = Mode.All.ToString()},
                                              new ModeRecord {Id = Mode.Yly, ModeString = Mode.Yly.ToString()},
                                              new ModeRecord {Id = Mode.Hly, ModeString = Mode.Hly.ToString()},
                                              new ModeRecord {Id = Mode.Qly, ModeString = Mode.Qly.ToString()},
                                              new ModeRecord {Id = Mode.Mly, ModeString = Mode.Mly.ToString()}
                                          };
            // Defaults to Mode.All, the first entry.
            SelectedBatchMode = BatchModes[0];

            DownloadTypes = new ObservableCollection<StringRecord>
                                {
                                    new StringRecord(NEW_FUP),
                                    new StringRecord(FUP_ONLY),
                                };

            // When policies are already stored, the screen defaults to FUP-only updates; an empty
            // store defaults to the new-policy download. Setting the property also runs
            // DownloadTypeSelected, which fills the date strings.
            if (TotalPolicies > 0)
            {
                SelectedDownloadType = new StringRecord(FUP_ONLY);
            }
            else
            {
                SelectedDownloadType = new StringRecord(NEW_FUP);
            }
        }

        /// <summary>
        /// Keeps an agency record in step with the portal credentials. When a user name is present,
        /// it looks the agency up by portal id, creates or updates it, and saves it. With an empty
        /// user name nothing is read or written.
        /// </summary>
        private void AddPortalUserNameToAgency()
        {
            if (!String.IsNullOrEmpty(_portalUserPasswordViewModel.UserName))
            {
                Agency agency = _agencyService.FindByPortalId(_portalUserPasswordViewModel.UserName);

                if (agency == null)
                {
                    // A new agency uses the portal user name for its name, its code and its login.
                    agency = new Agency
                    {
                        Name = _portalUserPasswordViewModel.UserName,
                        AgencyCode = _portalUserPasswordViewModel.UserName,
                        UserName = _portalUserPasswordViewModel.UserName,
                        Password = _portalUserPasswordViewModel.Password,
                        AgencyType = _portalUserPasswordViewModel.Clia ? AgencyType.Clia : AgencyType.Agent
                    };
                }
                else
                {
                    // An existing agency keeps its name and code; only the password and the agency
                    // type are refreshed from the credentials view model.
                    agency.Password = _portalUserPasswordViewModel.Password;
                    agency.AgencyType = _portalUserPasswordViewModel.Clia ? AgencyType.Clia : AgencyType.Agent;
                }

                _agencyService.Save(agency);
            }
        }

        /// <summary>
        /// Fills the date range strings for the chosen download type, formatted with
        /// Constants.DATEFORMAT so Validate can parse them back. FUP-only covers five years before
        /// today to two years after. The new-policy download starts at a fixed early date and also
        /// ends two years after today. Any other caption leaves both strings unchanged.
        /// SelectedDownloadType must not be null here, since its Caption is read directly.
        /// </summary>
        private void DownloadTypeSelected()
        {
            DateTime startDate;

            if (SelectedDownloadType.Caption == FUP_ONLY)
            {
                startDate = System.DateTime.Today;
                startDate = startDate.AddYears(-5);
                StringStartDate = startDate.ToString(Constants.DATEFORMAT);

                startDate = System.DateTime.Today;
                startDate = startDate.AddYears(2);
                StringEndDate = startDate.ToString(Constants.DATEFORMAT);
            }
            else if (SelectedDownloadType.Caption == NEW_FUP)
            {
                startDate = new DateTime(1956, 4, 1);
                StringStartDate = startDate.ToString(Constants.DATEFORMAT);

                startDate = System.DateTime.Today;
                startDate = startDate.AddYears(2);
                StringEndDate = startDate.ToString(Constants.DATEFORMAT);
            }
        }

        /// <summary>
        /// Held for the life of the view model so both messenger subscriptions stay alive.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenPolicyDownloadSuccess;
        private MvxSubscriptionToken _mvxMessageTokenPortalUserPasswordSaved;

        #region COncrete Properties

        public PortalUserPasswordViewModel PortalUserPasswordViewModel
        {
            get { return _portalUserPasswordViewModel; }
        }

        private IMvxFileStore _fileStore;
        private bool _cancelOperation;
        /// <summary>
        /// Source of the token for the current FupDownload run, kept here so CancelCommand can
        /// cancel it. It is null until the first download starts, which the null-conditional call
        /// in CancelCommand allows for.
        /// </summary>
        private CancellationTokenSource _downloadCts;
        private PortalUserPasswordViewModel _portalUserPasswordViewModel;

        private Boolean _isBusy;

        public Boolean IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Time of the first and of the latest download-success message in the current session;
        /// AverageDownloadSpeed is computed from them.
        /// </summary>
        private DateTime _newPolicyDownloadStartTime = DateTime.Now, _newPolicyDownloadEndTime = DateTime.Now;

        /// <summary>
        /// Set only by Validate from the date strings. They start at DateTime.MinValue and keep
        /// their previous values when parsing fails.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        private string _stringStartDate = string.Empty;
        private string _stringEndDate = string.Empty;

        public string StringStartDate
        {
            get { return _stringStartDate; }
            set
            {
                // Raises a change only when the text actually differs, so assigning the same
                // string is silent.
                if (_stringStartDate != value)
                {
                    _stringStartDate = value;
                    RaisePropertyChanged(() => StringStartDate);
                }
            }
        }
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

        private ModeRecord _selectedBatchMode;
        private ObservableCollection<ModeRecord> _batchModes;

        public ModeRecord SelectedBatchMode
        {
            get { return _selectedBatchMode; }
            set
            {
                _selectedBatchMode = value;
                RaisePropertyChanged(() => SelectedBatchMode);
            }
        }

        public ObservableCollection<ModeRecord> BatchModes
        {
            get { return _batchModes; }
            set
            {
                _batchModes = value;
                RaisePropertyChanged(() => BatchModes);
            }
        }

        private Agency _selectedAgency;
        private ObservableCollection<Agency> _agencies;

        public Agency SelectedAgency
        {
            get { return _selectedAgency; }
            set
            {
                _selectedAgency = value;
                // Copying the agency's credentials keeps the login fields showing the chosen
                // agency. A null selection is stored and announced, but the last credentials stay
                // in place.
                if (_selectedAgency != null)
                {
                    _portalUserPasswordViewModel.UserName = _selectedAgency.UserName;
                    _portalUserPasswordViewModel.Password = _selectedAgency.Password;
                    _portalUserPasswordViewModel.Clia = _selectedAgency.AgencyType == AgencyType.Clia;
                }
                RaisePropertyChanged(() => SelectedAgency);
            }
        }

        public ObservableCollection<Agency> Agencies
        {
            get { return _agencies; }
            set
            {
                _agencies = value;
                RaisePropertyChanged(() => Agencies);
            }
        }

        private StringRecord _selectedDownloadType;
        private ObservableCollection<StringRecord> _downloadTypes;

        public StringRecord SelectedDownloadType
        {
            get { return _selectedDownloadType; }
            set
            {
                _selectedDownloadType = value;
                // The dates are recomputed before the change notification, so a view reacting to
                // SelectedDownloadType already sees the new StringStartDate and StringEndDate.
                DownloadTypeSelected();
                RaisePropertyChanged(() => SelectedDownloadType);
            }
        }

        public ObservableCollection<StringRecord> DownloadTypes
        {
            get { return _downloadTypes; }
            set
            {
                _downloadTypes = value;
                RaisePropertyChanged(() => DownloadTypes);
            }
        }

        /// <summary>
        /// Translates the selected caption into the import option that FupDownload branches on; an
        /// unrecognised caption falls back to FupAndNewPolicy. Like DownloadTypeSelected, it needs
        /// a non-null selection.
        /// </summary>
        public PortalDataImportOption DownloadType
        {
            get
            {
                if (SelectedDownloadType.Caption == FUP_ONLY)
                {
                    return PortalDataImportOption.Fup;
                }
                else if (SelectedDownloadType.Caption == NEW_FUP)
                {
                    return PortalDataImportOption.FupAndNewPolicy;
                }
                else if (SelectedDownloadType.Caption == BIRTHDAY)
                {
                    return PortalDataImportOption.Birthday;
                }
                return PortalDataImportOption.FupAndNewPolicy;
            }
        }
        private Boolean _enableUserPasswordEntry;

        public bool EnableUserPasswordEntry
        {
            get { return _enableUserPasswordEntry; }
            set
            {
                _enableUserPasswordEntry = value;
                RaisePropertyChanged(() => EnableUserPasswordEntry);
            }
        }
        private Boolean _progressVisible;
        private Boolean _webviewVisible;

        public Boolean ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                RaisePropertyChanged(() => ProgressVisible);
            }
        }

        public Boolean WebviewVisible
        {
            get { return _webviewVisible; }
            set
            {
                _webviewVisible = value;
                RaisePropertyChanged(() => WebviewVisible);
            }
        }
        private Boolean _newPolicyDownloadProgress;

        public Boolean NewPolicyDownloadProgress
        {
            get { return _newPolicyDownloadProgress; }
            set
            {
                _newPolicyDownloadProgress = value;
                // Setting the flag either way restarts the session count by writing the backing
                // field directly. The next success message then resets the timing start in
                // PolicyDownloadSuccessMessageReceived.
                _successfullyDownloadedNewPoliciesInCurrentSession = 0;
                RaisePropertyChanged(() => NewPolicyDownloadProgress);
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

        private int _newPolicies;

        public int NewPolicies
        {
            get { return _newPolicies; }
            set
            {
                _newPolicies = value;
                RaisePropertyChanged(() => NewPolicies);
            }
        }

        private int _successfullyDownloadedNewPolicies;

        public int SuccessfullyDownloadedNewPolicies
        {
            get { return _successfullyDownloadedNewPolicies; }
            set
            {
                _successfullyDownloadedNewPolicies = value;
                RaisePropertyChanged(() => SuccessfullyDownloadedNewPolicies);
            }
        }
        private int _successfullyDownloadedNewPoliciesInCurrentSession;

        public int SuccessfullyDownloadedNewPoliciesInCurrentSession
        {
            get { return _successfullyDownloadedNewPoliciesInCurrentSession; }
            set
            {
                _successfullyDownloadedNewPoliciesInCurrentSession = value;
                RaisePropertyChanged(() => SuccessfullyDownloadedNewPoliciesInCurrentSession);
            }
        }
        private int _averageDownloadSpeed;

        /// <summary>
        /// Average seconds per policy in the current session, truncated to a whole number; see
        /// PolicyDownloadSuccessMessageReceived.
        /// </summary>
        public int AverageDownloadSpeed
        {
            get { return _averageDownloadSpeed; }
            set
            {
                _averageDownloadSpeed = value;
                RaisePropertyChanged(() => AverageDownloadSpeed);
            }
        }

        private Boolean _ocrProcessingVisible;

        public Boolean OcrProcessingVisible
        {
            get { return _ocrProcessingVisible; }
            set
            {
                _ocrProcessingVisible = value;
                RaisePropertyChanged(() => OcrProcessingVisible);
            }
        }

        private String _processingPolicyNo = String.Empty;

        public string ProcessingPolicyNo
        {
            get { return _processingPolicyNo; }
            set
            {
                _processingPolicyNo = value;
                // The image path is the image folder plus the policy number plus .png, converted
                // to the platform's native path. A view bound to PolicyImagePath therefore
                // switches images whenever the number being processed changes. Both notifications
                // are raised here because the image path field is written without going through
                // its own setter.
                _policyImagePath = _fileStore.PathCombine(Constants.POLICY_IMAGE_FOLDER, value + ".png");
                _policyImagePath = _fileStore.NativePath(_policyImagePath);
                RaisePropertyChanged(() => ProcessingPolicyNo);
                RaisePropertyChanged(() => PolicyImagePath);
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

        private string _policyImagePath = String.Empty;

        public string PolicyImagePath
        {
            get { return _policyImagePath; }
            set
            {
                _policyImagePath = value;
                RaisePropertyChanged(() => PolicyImagePath);
            }
        }

        public Boolean MultiAgency
        {
            get { return _multiAgency; }
            set
            {
                _multiAgency = value;
                RaisePropertyChanged(() => MultiAgency);
            }
        }

        private string _progressStatus = String.Empty;

        public string ProgressStatus
        {
            get { return _progressStatus; }
            set
            {
                _progressStatus = value;
                RaisePropertyChanged(() => ProgressStatus);
            }
        }

        #endregion

        #region Concrete Command Properties

        /// <summary>
        /// Cancel sets a flag and cancels the token of the running portal download, if any.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    _cancelOperation = true;
                    _downloadCts?.Cancel();
                });
            }
        }

        #endregion

        #region Concrete Methods

        /// <summary>
        /// Resets the form by clearing errors and both date strings, then reloading counts and
        /// agencies. The download type is not reapplied, so the dates stay empty until a type is
        /// selected again.
        /// </summary>
        public override void Refresh()
        {
            Errors.Clear();
            StringStartDate = string.Empty;
            StringEndDate = string.Empty;
            Initialize();
        }

        /// <summary>
        /// Rebuilds Errors from scratch on each call: first the credential errors from the nested
        /// view model, then the date checks.
        /// </summary>
        public void Validate()
        {
            Errors.Clear();
            PortalUserPasswordViewModel.Validate();
            if (PortalUserPasswordViewModel.ErrorCount > 0)
            {
                foreach (var error in PortalUserPasswordViewModel.Errors)
                {
                    Errors.Add(new ValidationError(error.Message, error.Property));
                }
            }

            DateTime startDate;
            // A parse failure leaves StartDate at its previous value. On a fresh instance that
            // value is DateTime.MinValue, so the final check below adds a second error.
            if (Helper.DateParse(StringStartDate, out startDate))
            {
                StartDate = startDate;
            }
            else
            {
                Errors.Add(new ValidationError("Invalid Start Date", "StartDate"));
            }

            // The startDate local is reused here for the end date.
            if (Helper.DateParse(StringEndDate, out startDate))
            {
                EndDate = startDate;
            }
            else
            {
                Errors.Add(new ValidationError("Invalid End Date", "StartDate"));
            }

            // Compares the values now held in StartDate and EndDate, which may be older values if
            // a string failed to parse. For example, a valid start with an unparseable end on a
            // fresh instance leaves EndDate at DateTime.MinValue, so both this check and the next
            // one add an error.
            if (StartDate > EndDate)
            {
                Errors.Add(new ValidationError("From Date must be >= EndDate", "StartDate"));
            }

            if (StartDate == DateTime.MinValue || EndDate == DateTime.MinValue)
            {
                Errors.Add(new ValidationError("Start Date & End Date Must be entered", "StartDate"));
            }
        }

        /// <summary>
        /// Called by the constructor and by Refresh. It asks the policy service for a total with an
        /// empty filter string, then reloads the agency list.
        /// </summary>
        public void Initialize()
        {
            TotalPolicies = _miniPolicyService.TotalPolicies(string.Empty);
            UpdateAgencyList();

        }

        public async Task DownloadAsync()
        {
            IsBusy = true;

            IsBusy = false;
        }

        /// <summary>
        /// Stores a portal image for a policy at folder/policyno.png, replacing any existing file.
        /// A PNG data-URI prefix is removed before decoding. Text that is not valid Base64 makes
        /// Convert.FromBase64String throw a FormatException before anything is written, after the
        /// previous file has already been deleted.
        /// </summary>
        public void SavePolicyImageFile(string policyno, string content)
        {
            _fileStore.EnsureFolderExists(Constants.POLICY_IMAGE_FOLDER);
            String savePath = _fileStore.PathCombine(Constants.POLICY_IMAGE_FOLDER, policyno + ".png");

            if (_fileStore.Exists(savePath))
            {
                _fileStore.DeleteFile(savePath);
            }

            byte[] imgStr = Convert.FromBase64String(content.Replace("data:image/png;base64,", String.Empty));
            _fileStore.WriteFile(savePath, imgStr);
        }

        /// <summary>
        /// Uses the same path rule as SavePolicyImageFile, so it reports whether an image was
        /// stored for that number.
        /// </summary>
        public Boolean PolicyFileExists(string policyno)
        {
            String savePath = _fileStore.PathCombine(Constants.POLICY_IMAGE_FOLDER, policyno + ".png");
            return _fileStore.Exists(savePath);
        }

        /// <summary>
        /// True when the local store already holds a policy with this number.
        /// </summary>
        public Boolean PolicyExists(string policyno)
        {
            return _miniPolicyService.FindByPolicyNo(policyno) != null;
        }


        /// <summary>
        /// Counts each successful download and recomputes AverageDownloadSpeed as the seconds
        /// elapsed since the session's first success, divided by the session count. For example,
        /// the first message sets start and end to the same moment, giving 0; a third message 12
        /// seconds later gives 12 / 3 = 4.
        /// </summary>
        private void PolicyDownloadSuccessMessageReceived(PolicyDownloadSuccessMessage msg)
        {
            if (SuccessfullyDownloadedNewPoliciesInCurrentSession == 0)
            {
                _newPolicyDownloadStartTime = DateTime.Now;
            }

            SuccessfullyDownloadedNewPolicies += 1;

            SuccessfullyDownloadedNewPoliciesInCurrentSession += 1;
            _newPolicyDownloadEndTime = DateTime.Now;

            AverageDownloadSpeed = (Int32)((_newPolicyDownloadEndTime - _newPolicyDownloadStartTime).TotalSeconds /
                SuccessfullyDownloadedNewPoliciesInCurrentSession);
        }

        /// <summary>
        /// Returns the stored image as plain Base64, without the data-URI prefix that
        /// SavePolicyImageFile accepts. Returns an empty string when the file cannot be read.
        /// </summary>
        public string PolicyAsString(string policyno)
        {
            String savePath = _fileStore.PathCombine(Constants.POLICY_IMAGE_FOLDER, policyno + ".png");
            byte[] imgStr;
            if (_fileStore.TryReadBinaryFile(savePath, out imgStr))
            {
                return Convert.ToBase64String(imgStr);
            }

            return string.Empty;
        }

        /// <summary>
        /// Picks a batch mode from a policy count. Under 1000 gives All, 1000 to 1499 Yly, 1500 to
        /// 2999 Hly, 3000 to 4999 Qly, and 5000 or more Mly. For example, 2400 falls in the third
        /// band and returns Hly. Only Id is set on the returned record; ModeString is not assigned
        /// here.
        /// </summary>
        public ModeRecord BatchMode(int count)
        {
            if (count < 1000)
            {
                return new ModeRecord { Id = Mode.All };
            }
            else if (count >= 1000 && count < 1500)
            {
                return new ModeRecord { Id = Mode.Yly };
            }
            else if (count >= 1500 && count < 3000)
            {
                return new ModeRecord { Id = Mode.Hly };
            }
            else if (count >= 3000 && count < 5000)
            {
                return new ModeRecord { Id = Mode.Qly };
            }
            else
            {
                return new ModeRecord { Id = Mode.Mly };
            }
        }

        /// <summary>
        /// Runs the back calculation on a worker task, so the property changes it raises come from
        /// that task.
        /// </summary>
        public async Task UpdatePolicyWithReverseCalculationAsync(Dictionary<string, PortalDataImportPolicyRecord> items, CancellationToken token)
        {
            await Task.Factory.StartNew(() =>
            {
                UpdatePolicyWithReverseCalculation(items);
            });
        }

        /// <summary>
        /// Fills in a missing premium paying term for each selected record whose Ppt is 0, updating
        /// PercentageCompleted as it goes. Records that already have a term, or are not selected,
        /// are only counted. Single-premium policies get a term of 1.
        /// </summary>
        public void UpdatePolicyWithReverseCalculation(Dictionary<string, PortalDataImportPolicyRecord> items)
        {
            var count = 0;
            ProgressStatus = "Back Calculation in progress to determine Premium Paying Term...";
            foreach (var p in items.Values)
            {
                count++;
                // Integer percentage of records visited; for example, 3 of 8 gives 300 / 8 = 37.
                // An empty dictionary never enters the loop, so this division never runs with a
                // zero count.
                PercentageCompleted = (count * 100) / items.Count;
                if (p.Ppt == 0 && p.Selected)
                {
                    var doc = p.Doc;
                    if (p.Mode == Mode.Single)
                    {
                        p.Ppt = 1;
                    }
                    else
                    {
                        try
                        {
                            // Asks the plan table for the terms allowed for this plan, age and
                            // term. Any exception from it is swallowed below and leaves Ppt at 0.
                            var premiumPayingTerms = OldPlan.Ppt(p.PlanNo, p.Age, p.Term, 0);

                            var containsSingle = false;
                            foreach (var ppt in premiumPayingTerms)
                            {
                                if (ppt == 1)
                                {
                                    containsSingle = true;
                                    break;
                                }
                            }
                            // With at most two candidates, one of them 1, the other candidate is
                            // taken: 1 and 15 give 15. A lone candidate of 1 also takes this
                            // branch, finds nothing else, and leaves Ppt at 0. A single candidate
                            // other than 1, such as 20, is taken by the next branch. Three or more
                            // candidates leave Ppt unchanged.
                            if (premiumPayingTerms.Count <= 2 & containsSingle)
                            {
                                foreach (var ppt in premiumPayingTerms)
                                {
                                    if (ppt != 1)
                                    {
                                        p.Ppt = ppt;
                                        break;
                                    }
                                }
                            }
                            else if (premiumPayingTerms.Count == 1)
                            {
                                foreach (var ppt in premiumPayingTerms)
                                {
                                    p.Ppt = ppt;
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
        /// Runs SavePolicy on a worker task.
        /// </summary>
        public async Task SavePolicyAsync(PortalDataImportPolicyRecord policy, CancellationToken token)
        {
            await Task.Factory.StartNew(() =>
            {
                SavePolicy(policy);
            });
        }

        /// <summary>
        /// Upserts one record. It finds the stored policy by number or creates a new one marked in
        /// use, then merges the record into it and saves it.
        /// </summary>
        public void SavePolicy(PortalDataImportPolicyRecord p)
        {
            var mp = _miniPolicyService.FindByPolicyNo(p.PolicyNo);

            if (mp == null)
            {
                mp = new MiniPolicy { PolicyNo = p.PolicyNo, InUse = true };
            }
            UpdateMiniPolicy(mp, p);
            _miniPolicyService.Save(mp);
        }

        /// <summary>
        /// Saves on a worker task and, when showMessage is set, alerts the user once the save has
        /// finished.
        /// </summary>
        public async Task SavePoliciesAsync(IList<PortalDataImportPolicyRecord> items, Boolean showMessage, CancellationToken token)
        {
            await Task.Factory.StartNew(() =>
            {
                SavePolicies(items);
            });
            if (showMessage)
            {
                UserDialogs.Instance.Alert(String.Format("Successfully Saved {0} Records", items.Count - 1));
            }
        }

        /// <summary>
        /// Saves every record in order through SavePolicy, so missing policies are created. IsBusy
        /// is set for the duration, and PercentageCompleted is updated after each record.
        /// </summary>
        public void SavePolicies(IList<PortalDataImportPolicyRecord> items)
        {
            IsBusy = true;
            var count = 0;
            ProgressStatus = "Saving Policy...";
            foreach (var p in items)
            {
                count++;
                PercentageCompleted = (count * 100) / items.Count;
                SavePolicy(p);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Reacts only to saves sent by a PortalUserPasswordViewModel. The new credentials are
        /// written into an agency, and the agency list is reloaded so it includes that agency.
        /// </summary>
        private void PortalUserPasswordSavedMessageReceived(TransactionSavedMessage msg)
        {
            if (msg.Sender is PortalUserPasswordViewModel)
            {
                AddPortalUserNameToAgency();
                UpdateAgencyList();
            }
        }

        /// <summary>
        /// Replaces Agencies with every agency the service returns for a page of unlimited size;
        /// both branches produce a collection, so Agencies is not null afterwards. When a portal
        /// user name is set, it then selects the agency with that portal id. Through the
        /// SelectedAgency setter, that selection copies the agency's stored credentials back into
        /// the nested view model.
        /// </summary>
        private void UpdateAgencyList()
        {
            var agencyList = _agencyService.FindAll(0, int.MaxValue);

            if (agencyList.Count > 0)
            {
                Agencies = new ObservableCollection<Agency>(agencyList);
            }
            else
            {
                Agencies = new ObservableCollection<Agency>();
            }

            if (!String.IsNullOrEmpty(_portalUserPasswordViewModel.UserName))
            {
                SelectedAgency = _agencyService.FindByPortalId(_portalUserPasswordViewModel.UserName);
            }
        }

        /// <summary>
        /// Parses and saves the lines on a worker task, then shows an alert with the number of
        /// lines passed in.
        /// </summary>
        public async Task TalsaRo2MiniPolicyAsync(IList<string> items)
        {
            await Task.Factory.StartNew(() =>
            {
                TalsaRo2MiniPolicy(items);
            });
            UserDialogs.Instance.Alert(String.Format("Successfully Imported {0} Policies", items.Count));
        }

        // Line delimter = new line
        // Field Delimiter = TAB
        // 0         1      2      3      4      5        6      7      8  9   10  11         12            13          14
        // PolicyNo, Name,  DOB, Family, Doc,  PlanNo, Term,  Ppt, Pmode,  Sa, Prem, Agency, Branch, FUP, Policy Statu/s
        private void TalsaRo2MiniPolicy(IList<string> lst)
        {
            // Merges each data line into the stored policy with the same number, creating the
            // policy when it is absent. A field that is empty or unparseable keeps the stored
            // value, and so does a zero term, term of payment, sum or premium.
            IsBusy = true;
            int count = 0;
            ProgressStatus = "Saving Policy...";
            foreach (var line in lst)
            {
                count++;
                PercentageCompleted = (count * 100) / lst.Count;
                // The first line is treated as a header and skipped, but it still counts toward
                // PercentageCompleted.
                if (count > 1)
                {
                    var fields = line.Split('\t').ToList();
                    // Lines with fewer than 14 fields are ignored; the fifteenth field, the policy
                    // status, is optional.
                    if (fields.Count >= 14)
                    {
                        var miniPolicy = _miniPolicyService.FindByPolicyNo(fields[0]);
                        if (miniPolicy == null)
                        {
                            miniPolicy = new MiniPolicy();
                            miniPolicy.PolicyNo = fields[0];
                        }
                        if (!String.IsNullOrEmpty(fields[1]))
                        {
                            miniPolicy.Name = fields[1];
                        }
                        DateTime dob;
                        if (!String.IsNullOrEmpty(fields[2]) && Helper.DateParse(fields[2], out dob)) { miniPolicy.Dob = dob; }
                        if (!String.IsNullOrEmpty(fields[3])) { miniPolicy.FamilyName = fields[3]; }

                        DateTime doc;
                        // Doc is parsed before the mode, so the S mode below computes its due date
                        // from this line's commencement date when one is given.
                        if (!String.IsNullOrEmpty(fields[4]) && Helper.DateParse(fields[4], out doc) && doc > DateTime.MinValue) { miniPolicy.Doc = doc; }
                        if (!String.IsNullOrEmpty(fields[5])) { miniPolicy.PlanNo = fields[5].Trim(); }
                        if (!String.IsNullOrEmpty(fields[6])) { int term = 0; if (Int32.TryParse(fields[6], out term) && term != 0) { miniPolicy.Term = term; } }
                        if (!String.IsNullOrEmpty(fields[7])) { int ppt = 0; if (Int32.TryParse(fields[7], out ppt) && ppt != 0) { miniPolicy.Ppt = ppt; } }
                        if (!String.IsNullOrEmpty(fields[8]))
                        {
                            var mode = fields[8].Trim();
                            if (mode == "Y") { miniPolicy.Mode = Mode.Yly; }
                            else if (mode == "H") { miniPolicy.Mode = Mode.Hly; }
                            else if (mode == "Q") { miniPolicy.Mode = Mode.Qly; }
                            else if (mode == "E") { miniPolicy.Mode = Mode.MlyECS; }
                            else if (mode == "M") { miniPolicy.Mode = Mode.Mly; }
                            else if (mode == "S")
                            {
                                miniPolicy.Mode = Mode.SSS;
                                // For S the due date is derived from Doc immediately, but a
                                // non-empty FUP field later on the line overrides it. An
                                // unrecognised mode letter leaves the stored mode unchanged.
                                miniPolicy.Fup = Helper.NextFup(miniPolicy.Doc, miniPolicy.Doc, miniPolicy.Mode);
                            }
                            else if (mode == "P") { miniPolicy.Mode = Mode.Single; }
                        }
                        if (!String.IsNullOrEmpty(fields[9])) { long sa = 0; if (Int64.TryParse(fields[9], out sa) && sa > 0) { miniPolicy.Sa = sa; } }
                        if (!String.IsNullOrEmpty(fields[10])) { decimal prem = 0; if (Decimal.TryParse(fields[10], out prem) && prem > 0) { miniPolicy.Premium = prem; } }
                        // An agency named OTHERS sets IsService; a different name does not clear a
                        // flag set earlier.
                        if (!String.IsNullOrEmpty(fields[11])) { miniPolicy.Agency = fields[11].Trim(); if (fields[11].Trim().ToUpper() == OTHER_AGENCY_NAME) { miniPolicy.IsService = true; } }
                        if (!String.IsNullOrEmpty(fields[12])) { miniPolicy.Branch = fields[12].Trim(); }
                        DateTime fup;
                        if (!String.IsNullOrEmpty(fields[13]) && Helper.DateParse(fields[13], out fup) && fup > DateTime.MinValue) { miniPolicy.Fup = fup; }

                        // Set before the status is read, so matured, surrendered and claimed
                        // policies can switch it back off.
                        miniPolicy.InUse = true;
                        if (fields.Count > 14 && !String.IsNullOrEmpty(fields[14]))
                        {
                            var status = fields[14].Trim();
                            if (status == "I") { miniPolicy.PolicyStatus = PolicyStatus.Inforce; }
                            else if (status == "L") { miniPolicy.PolicyStatus = PolicyStatus.Lapsed; }
                            else if (status == "E") { miniPolicy.PolicyStatus = PolicyStatus.ExtendedClaimConcession; }
                            else if (status == "R") { miniPolicy.PolicyStatus = PolicyStatus.Paidup; }
                            else if (status == "F") { miniPolicy.PolicyStatus = PolicyStatus.FullyPaidup; }
                            else if (status == "M") { miniPolicy.PolicyStatus = PolicyStatus.Matured; miniPolicy.InUse = false; }
                            else if (status == "S") { miniPolicy.PolicyStatus = PolicyStatus.Surrendered; miniPolicy.InUse = false; }
                            else if (status == "C") { miniPolicy.PolicyStatus = PolicyStatus.Claimed; miniPolicy.InUse = false; }
                        }

                        // When neither the data nor the store supplied a due date and the term is
                        // known, fully paid-up and matured policies get Doc plus Ppt years. For
                        // example, a Ppt of 20 gives the date twenty years after commencement.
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
            IsBusy = false;
        }

        /// <summary>
        /// Opens the policy register through the navigation service.
        /// </summary>
        public void ShowMiniPolicyRegister()
        {
            _navigationService.Navigate<MiniPolicyRegisterViewModel>();
        }
        #region Council For Insurance

        /// <summary>
        /// Downloads due-date data from the portal for each given agency and saves it; only the FUP
        /// option does any work. The run uses StartDate and EndDate as set by Validate and one
        /// shared browsing context whose cookies carry the login session. It also uses a token
        /// source that CancelCommand can cancel.
        /// </summary>
        public async Task FupDownload(IList<Agency> lstAgency)
        {
            // Progress<T> captures the current synchronization context here and posts each report
            // to it, so ReportProgress runs there rather than on the download's thread.
            IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
            var _cts = new CancellationTokenSource();
            _downloadCts = _cts;

            var cookieContainer = new ImprovedMemoryCookieProvider();
            var config = Configuration.Default.WithDefaultLoader().WithDefaultCookies();

            var context = BrowsingContext.New(config);
            if (DownloadType == PortalDataImportOption.FupAndNewPolicy)
            {

            }
            else if (DownloadType == PortalDataImportOption.Newpolicy)
            {

            }
            else if (DownloadType == PortalDataImportOption.Fup)
            {
                OcrProcessingVisible = true;
                var fupDownload = new FupDownload(this, context);
                var commissionDownload = new CommissionDownload(context);
                PremiumCertificateDownload premiumCertificateDownload = new PremiumCertificateDownload(context);
                // Accumulates across agencies, so later iterations revisit and save again the
                // records of agencies already processed.
                IList<PortalDataImportPolicyRecord> policies = new List<PortalDataImportPolicyRecord>();

                try
                {
                    foreach (var ag in lstAgency)
                    {
                        var login = new Login();
                        // Each agency logs in with its own user name before its downloads, and
                        // logs out at the end of its iteration.
                        await login.LoginToPortalAsync(context, ag.UserName, _cts.Token, progress);

                        await fupDownload.DownloadAsync(StartDate, EndDate, ag, _cts.Token, progress);
                        foreach (var dlPol in fupDownload.Policies)
                        {
                            policies.Add(dlPol);
                        }

                        // Update Modes with Commissions
                        var commissionDownloads = await commissionDownload.DownloadAsync(DateTime.Today.AddMonths(-6), DateTime.Today.AddMonths(6), ag, _cts.Token, progress);
                        // The commission window runs from six months before today to six months
                        // after. A matched policy takes the commission's mode, and only the first
                        // record with that number is changed.
                        foreach (var p in commissionDownloads)
                        {
                            var matchingPolicy = policies.Where(x => x.PolicyNo == p.PolicyNo).FirstOrDefault();
                            if (matchingPolicy != null)
                            {
                                matchingPolicy.Mode = p.Mode;
                            }
                        }


                        // This dictionary is rebuilt from the whole accumulated list for each
                        // agency. A policy number seen twice keeps the record that came last.
                        Dictionary<String, PortalDataImportPolicyRecord> newPolicies = new Dictionary<string, PortalDataImportPolicyRecord>();
                        foreach (var pol in policies)
                        {
                            newPolicies[pol.PolicyNo] = pol;
                        }

                        // The dictionary's values are the same record objects held in policies, so
                        // the Ppt values set here also appear in the loop below. For a duplicated
                        // number, only the last record is updated.
                        await UpdatePolicyWithReverseCalculationAsync(newPolicies, _cts.Token);

                        var count = 0;
                        foreach (var p in policies)
                        {
                            count++;
                            // Cancellation is checked once per record. The resulting exception is
                            // caught below and ends the run, including any remaining agencies.
                            _cts.Token.ThrowIfCancellationRequested();
                            // The cutoff is one year before the start of the current financial
                            // year; only policies due on or after it get a certificate lookup.
                            var oneYearBeforeStartDate = Helper.FinancialYearStartDate(DateTime.Today).AddYears(-1);
                            if (p.Fup >= oneYearBeforeStartDate)
                            {
                                if (p.Mode == Mode.None || p.Ppt == 0)
                                {
                                    // Certificates are fetched only for policies not yet stored
                                    // locally that still lack a mode or a term. A failed fetch is
                                    // ignored and the record is saved as it is.
                                    if (_miniPolicyService.FindByPolicyNo(p.PolicyNo) == null)
                                    {
                                        try
                                        {
                                            // The certificate supplies the mode, the holder name
                                            // and the term; the holder name is also used as the
                                            // print name.
                                            var pRec = await premiumCertificateDownload.DownloadAsync(p.PolicyNo, null, _cts.Token, progress);
                                            p.Mode = pRec.Mode;
                                            p.HolderName = pRec.HolderName;
                                            p.PrintName = p.HolderName;
                                            p.Ppt = pRec.Ppt;
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                            // Every accumulated record is saved, including those before the
                            // cutoff, through SavePolicy, which creates missing policies.
                            await SavePolicyAsync(p, _cts.Token);
                        }
                        await Logout.LogoutNormalAsync(context);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Both kinds of failure are reported under the FromDate key.
                    Errors.Add(new ValidationError("Operation Cancelled", "FromDate"));
                }
                catch (Exception ex)
                {
                    Errors.Add(new ValidationError(ex.Message, "FromDate"));
                }
                finally
                {
                    // Hides the OCR indicator however the run ends.
                    OcrProcessingVisible = false;
                }
            }
        }

        /// <summary>
        /// Copies each report into the bound progress properties.
        /// </summary>
        private void ReportProgress(ProgressRecord pr)
        {
            PercentageCompleted = pr.Percentage;
            ProgressStatus = pr.DisplayText;
        }

        #endregion

        /// <summary>
        /// Works like SavePoliciesAsync, but goes through SaveFup, which changes only policies that
        /// are already stored.
        /// </summary>
        public async Task SaveFupAsync(IList<PortalDataImportPolicyRecord> items, Boolean showMessage, CancellationToken token)
        {
            await Task.Factory.StartNew(() => { SaveFup(items); });
            if (showMessage)
            {
                UserDialogs.Instance.Alert(String.Format("Successfully Saved {0} Records", items.Count - 1));
            }
        }

        /// <summary>
        /// Unlike SavePolicies, a record with no stored policy is skipped instead of created.
        /// </summary>
        private void SaveFup(IList<PortalDataImportPolicyRecord> items)
        {
            IsBusy = true;
            var count = 0;
            ProgressStatus = "Saving Policy...";
            foreach (var p in items)
            {
                count++;
                PercentageCompleted = (count * 100) / items.Count;
                var mp = _miniPolicyService.FindByPolicyNo(p.PolicyNo);

                if (mp != null)
                {
                    UpdateMiniPolicy(mp, p);
                    _miniPolicyService.Save(mp);
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Merges an import record into a stored policy. The holder name fills Name and FamilyName
        /// only when they are empty. Dates, plan, term, premium paying term, mode, amounts and
        /// branch are copied only when the record carries a non-empty, positive, non-zero or
        /// later-than-MinValue value. PolicyStatus and Agency are always copied, even when the
        /// record leaves them at their defaults.
        /// </summary>
        private void UpdateMiniPolicy(MiniPolicy miniPolicy, PortalDataImportPolicyRecord p)
        {
            if (!String.IsNullOrEmpty(p.HolderName) && String.IsNullOrEmpty(miniPolicy.Name)) { miniPolicy.Name = p.HolderName; }
            if (!String.IsNullOrEmpty(p.HolderName) && String.IsNullOrEmpty(miniPolicy.FamilyName)) { miniPolicy.FamilyName = p.HolderName; }
            if (p.Dob > DateTime.MinValue && miniPolicy.Dob != p.Dob) { miniPolicy.Dob = p.Dob; }
            if (!String.IsNullOrEmpty(p.PlanNo)) { miniPolicy.PlanNo = p.PlanNo; }
            if (p.Doc > DateTime.MinValue) { miniPolicy.Doc = p.Doc; }
            if (p.Term != 0) { miniPolicy.Term = p.Term; }
            if (p.Ppt > 0) { miniPolicy.Ppt = p.Ppt; }
            // Compares the enum's underlying value, so only modes with a positive value are
            // copied.
            if (p.Mode > 0) { miniPolicy.Mode = p.Mode; }
            if (p.Sa > 0) { miniPolicy.Sa = p.Sa; }
            if (p.Premium > 0) { miniPolicy.Premium = p.Premium; }
            if (p.Fup > DateTime.MinValue) { miniPolicy.Fup = p.Fup; }
            miniPolicy.PolicyStatus = p.Status;
            if (!String.IsNullOrEmpty(p.Branch)) { miniPolicy.Branch = p.Branch; }
            miniPolicy.Agency = p.Agency;
        }
        #endregion
    }
}
