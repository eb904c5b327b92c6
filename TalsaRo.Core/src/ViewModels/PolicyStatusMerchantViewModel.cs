/*
 * Backs a screen where a user enters a policy number and picks a download kind; the class checks
 * that input and turns the result values into share text. On construction it subscribes to
 * saved-transaction messages, loads the save-folder setting, builds the year list and loads the
 * agencies. Validate first works out which credentials apply, taking them from the policy's
 * recorded agency, the selected agency or the merchant credentials, and then records errors
 * against PolicyNo or Year. Results are bindable properties that Refresh resets, and SummarySms
 * turns those of the current kind into plain text that DoShare passes to the platform share task.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.File;
using MvvmCross.Base;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Services;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Exceptions;
using MvvmCross.Plugin.Share;
using MvvmCross;

namespace TalsaRo.Core.ViewModels
{
    public class PolicyStatusMerchantViewModel : BaseEntryFormViewModel
    {
        #region Private Readonly Fields
        /// <summary>
        /// Holds the token for the TransactionSavedMessage subscription. The MvvmCross messenger
        /// keeps subscriptions by weak reference by default, so keeping the token in a field keeps
        /// the handler alive as long as this view model.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenPortalUserPasswordSaved;
        private readonly ISettingService _settingService;
        private DownloadType _downloadType;
        private readonly IMvxFileStore _fileStore;
        private readonly IAgencyService _agencyService;
        private readonly IMiniPolicyService _miniPolicyService;
        private readonly IMvxJsonConverter _jsonConverter;
        #endregion

        #region Private Fields
        /// <summary>
        /// Credentials chosen by UpdateUserNamePassword. They are reset to empty on every call and
        /// then filled from an agency or from the merchant fields.
        /// </summary>
        private string _userName = string.Empty;
        private string _password = string.Empty;
        /// <summary>
        /// Merchant credentials. UpdateUserNamePassword falls back to them when no agency with a
        /// user name is found, and Validate needs both for the Bonus and Revival kinds.
        /// </summary>
        private string _merchantUserName = string.Empty;
        private string _merchantPassword = string.Empty;
        /// <summary>
        /// When true, UpdateUserNamePassword uses the merchant credentials before any policy
        /// lookup, provided both are non-blank.
        /// </summary>
        private bool _compulsoryUseMerchantId;
        /// <summary>
        /// Name of the agency recorded for the looked-up policy. It stays null when the policy has
        /// no agency, and it is used only in the missing-credentials error text.
        /// </summary>
        private string _agency;

        private PortalUserPasswordViewModel _portalUserPasswordViewModel;

        /// <summary>
        /// Recomputed by each UpdateUserNamePassword call. It decides whether Validate asks for a
        /// merchant id or for agency credentials, and which year limit applies to premium
        /// statements.
        /// </summary>
        private bool _isMerchantIdRequired;
        private bool _isBusy;
        private bool _isYearRequired;
        private bool _clientAreaVisible;
        private bool _imageVisible;
        private bool _policyImageVisible;
        private bool _revivalVisible;
        private bool _otherVisible;
        private bool _bonusVisible;
        private bool _merchantBonusVisible;
        private bool _loanVisible;
        private bool _surrenderVisible;
        private bool _paidupVisible;
        #endregion

        #region Constructor

        /// <summary>
        /// The order of setup matters: the portal view model must exist before Initialize, because
        /// UpdateAgencyList reads its UserName and SelectedAgency writes credentials into it.
        /// </summary>
        public PolicyStatusMerchantViewModel(ISettingService settingService, IMvxFileStore fileStore,
            IAgencyService agencyService, IMiniPolicyService miniPolicyService, IMvxJsonConverter jsonConverter)
        {
            _settingService = settingService;
            _fileStore = fileStore;
            _agencyService = agencyService;
            _miniPolicyService = miniPolicyService;
            _jsonConverter = jsonConverter;

            _portalUserPasswordViewModel = new PortalUserPasswordViewModel(_agencyService);
            _mvxMessageTokenPortalUserPasswordSaved =
                Messenger.Subscribe<TransactionSavedMessage>((msg) =>
                {
                    // Only messages whose sender is a PortalUserPasswordViewModel cause any work;
                    // see PortalUserPasswordSavedMessageReceived.
                    PortalUserPasswordSavedMessageReceived(msg);
                });
            // Runs LoadSetting, UpdateDates and UpdateAgencyList, so Dates holds its blank first
            // entry and Agencies is non-null before any binding reads them.
            Initialize();
        }
        #endregion

        #region Public Properties
        public PortalUserPasswordViewModel PortalUserPasswordViewModel
        {
            get { return _portalUserPasswordViewModel; }
        }

        /// <summary>
        /// Read-only, because the value is derived. It reflects the credentials picked by the last
        /// UpdateUserNamePassword run, not user input.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
        }

        public string Password
        {
            get { return _password; }
        }

        /// <summary>
        /// Reflects the last credential resolution. Validate and Refresh both recompute it, so its
        /// value is stale after PolicyNo changes until one of them runs.
        /// </summary>
        public bool IsMerchantIdRequired
        {
            get
            {
                return _isMerchantIdRequired;
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public bool IsYearRequired
        {
            get
            {
                return _isYearRequired;
            }
            set
            {
                _isYearRequired = value;
                RaisePropertyChanged(() => IsYearRequired);
            }
        }

        public bool ClientAreaVisible
        {
            get { return _clientAreaVisible; }
            set
            {
                _clientAreaVisible = value;
                RaisePropertyChanged(() => ClientAreaVisible);
            }
        }

        public bool ImageVisible
        {
            get { return _imageVisible; }
            set
            {
                _imageVisible = value;
                RaisePropertyChanged(() => ImageVisible);
            }
        }

        public bool PolicyImageVisible
        {
            get { return _policyImageVisible; }
            set
            {
                _policyImageVisible = value;
                RaisePropertyChanged(() => PolicyImageVisible);
            }
        }

        private string _policyNo = string.Empty;
        public string PolicyNo
        {
            get { return _policyNo; }
            set
            {
                if (_policyNo != value)
                {
                    _policyNo = value;
                    RaisePropertyChanged(() => PolicyNo);
                }
            }
        }

        private string _imageUrl = string.Empty;
        public  string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
                RaisePropertyChanged(() => ImageUrl);
            }
        }

        public bool WebViewVisible
        {
            get
            {
                return _webViewVisible;
            }
            set
            {
                _webViewVisible = value;
                RaisePropertyChanged(() => WebViewVisible);
            }
        }

        /// <summary>
        /// Starts true. InitializeAllFieds sets it back to true on every Refresh.
        /// </summary>
        private bool _webViewVisible = true;

        private StringRecord _date;
        public StringRecord Date
        {
            get { return _date; }
            set
            {
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged(() => Date);
                }
            }
        }

        private ObservableCollection<StringRecord> _dates = new ObservableCollection<StringRecord>();
        public ObservableCollection<StringRecord> Dates
        {
            // When the backing field is null, a new empty collection is returned without being
            // stored, so items added to it are lost.
            get { return _dates != null ? _dates : new ObservableCollection<StringRecord>(); }
            set
            {
                _dates = value;
                RaisePropertyChanged(() => Dates);
            }
        }

        private string _destinationDirectory = string.Empty;
        public string DestinationDirectory
        {
            get
            {
                return _destinationDirectory;
            }
            set
            {
                _destinationDirectory = value;
                RaisePropertyChanged(() => DestinationDirectory);
            }
        }

        /// <summary>
        /// Default name for a saved file. Nothing in this class changes it apart from the property
        /// setter.
        /// </summary>
        private string _destinationFileName = "PolicyNo.jpeg";
        public string DestinationFileName
        {
            get
            {
                return _destinationFileName;
            }
            set
            {
                _destinationFileName = value;
                RaisePropertyChanged(() => DestinationFileName);
            }
        }

        private string _planNo = string.Empty;
        public string PlanNo
        {
            get { return _planNo; }
            set
            {
                if (_planNo != value)
                {
                    _planNo = value;
                    RaisePropertyChanged(() => PlanNo);
                }
            }
        }

        private decimal _paidupValue;
        public decimal PaidupValue
        {
            get { return _paidupValue; }
            set
            {
                if (_paidupValue != value)
                {
                    _paidupValue = value;
                    RaisePropertyChanged(() => PaidupValue);
                }
            }
        }

        private decimal _surrenderAmount;
        public decimal SurrenderAmount
        {
            get { return _surrenderAmount; }
            set
            {
                if (_surrenderAmount != value)
                {
                    _surrenderAmount = value;
                    RaisePropertyChanged(() => SurrenderAmount);
                }
            }
        }

        private decimal _loanAmount;
        public decimal LoanAmount
        {
            get { return _loanAmount; }
            set
            {
                if (_loanAmount != value)
                {
                    _loanAmount = value;
                    RaisePropertyChanged(() => LoanAmount);
                }
            }
        }

        private string _fup;
        public string Fup
        {
            get
            {
                return _fup;
            }
            set
            {
                _fup = value;
                RaisePropertyChanged(() => Fup);
            }
        }

        private int _installmentsDue;
        public int InstallmentsDue
        {
            get
            {
                return _installmentsDue;
            }
            set
            {
                _installmentsDue = value;
                RaisePropertyChanged(() => InstallmentsDue);
            }
        }

        private decimal _premium;
        public decimal Premium
        {
            get
            {
                return _premium;
            }
            set
            {
                _premium = value;
                RaisePropertyChanged(() => Premium);
            }
        }

        private decimal _totalPremiumDue;
        public decimal TotalPremiumDue
        {
            get
            {
                return _totalPremiumDue;
            }
            set
            {
                _totalPremiumDue = value;
                RaisePropertyChanged(() => TotalPremiumDue);
            }
        }

        private decimal _lateFee;
        public decimal LateFee
        {
            get
            {
                return _lateFee;
            }
            set
            {
                _lateFee = value;
                RaisePropertyChanged(() => LateFee);
            }
        }

        private decimal _totalRevivalAmount;
        public decimal TotalRevivalAmount
        {
            get
            {
                return _totalRevivalAmount;
            }
            set
            {
                _totalRevivalAmount = value;
                RaisePropertyChanged(() => TotalRevivalAmount);
            }
        }

        private string _quotationValidUpto;
        public string QuotationValidUpto
        {
            get
            {
                return _quotationValidUpto;
            }
            set
            {
                _quotationValidUpto = value;
                RaisePropertyChanged(() => QuotationValidUpto);
            }
        }

        public bool RevivalVisible
        {
            get
            {
                return _revivalVisible;
            }
            set
            {
                _revivalVisible = value;
                RaisePropertyChanged(() => RevivalVisible);
            }
        }

        public bool OtherVisible
        {
            get
            {
                return _otherVisible;
            }
            set
            {
                _otherVisible = value;
                RaisePropertyChanged(() => OtherVisible);
            }
        }

        private long _vestedBonus;
        public long VestedBonus
        {
            get
            {
                return _vestedBonus;
            }
            set
            {
                _vestedBonus = value;
                RaisePropertyChanged(() => VestedBonus);
            }
        }

        private long _interimBonus;
        public long InterimBonus
        {
            get
            {
                return _interimBonus;
            }
            set
            {
                _interimBonus = value;
                RaisePropertyChanged(() => InterimBonus);
            }
        }

        private long _fab;
        public long Fab
        {
            get
            {
                return _fab;
            }
            set
            {
                _fab = value;
                RaisePropertyChanged(() => Fab);
            }
        }

        private long _la;
        public long La
        {
            get
            {
                return _la;
            }
            set
            {
                _la = value;
                RaisePropertyChanged(() => La);
            }
        }

        
        public bool BonusVisible
        {
            get
            {
                return _bonusVisible;
            }
            set
            {
                _bonusVisible = value;
                RaisePropertyChanged(() => BonusVisible);
            }
        }

        public bool MerchantBonusVisible
        {
            get
            {
                return _merchantBonusVisible;
            }
            set
            {
                _merchantBonusVisible = value;
                RaisePropertyChanged(() => MerchantBonusVisible);
            }
        }

        public bool LoanVisible
        {
            get
            {
                return _loanVisible;
            }
            set
            {
                _loanVisible = value;
                RaisePropertyChanged(() => LoanVisible);
            }
        }

        public bool SurrenderVisible
        {
            get
            {
                return _surrenderVisible;
            }
            set
            {
                _surrenderVisible = value;
                RaisePropertyChanged(() => SurrenderVisible);
            }
        }

        public bool PaidupVisible
        {
            get
            {
                return _paidupVisible;
            }
            set
            {
                _paidupVisible = value;
                RaisePropertyChanged(() => PaidupVisible);
            }
        }

        /// <summary>
        /// The setter does not raise a change notification, so bound views won't see later updates
        /// to this flag.
        /// </summary>
        private bool _downloadSuccessful;
        public bool DownloadSuccessful
        {
            get
            {
                return _downloadSuccessful;
            }
            set
            {
                _downloadSuccessful = value;
            }
        }

        /// <summary>
        /// Has no backing field and is computed from DownloadKind each time. For example, Revival
        /// yields "Revival", and any value outside the six listed kinds yields "Unknown Download
        /// Type".
        /// </summary>
        public string Heading
        {
            get
            {
                string captionStr;

                switch (DownloadKind)
                {
                    case DownloadType.Policy:
                        {
                            captionStr = "Policy Status";
                            break;
                        }
                    case DownloadType.Surrender:
                        {
                            captionStr = "Surrender";
                            break;
                        }
                    case DownloadType.Loan:
                        {
                            captionStr = "Loan";
                            break;
                        }
                    case DownloadType.Bonus:
                        {
                            captionStr = "Bonus";
                            break;
                        }
                    case DownloadType.PremiumStatement:
                        {
                            captionStr = "Premium Statement";
                            break;
                        }
                    case DownloadType.Revival:
                        {
                            captionStr = "Revival";
                            break;
                        }
                    default:
                        {
                            captionStr = "Unknown Download Type";
                            break;
                        }
                }
                return captionStr;
            }
        }

        public DownloadType DownloadKind
        {
            get
            {
                return _downloadKind;
            }
            // Heading depends on this value, so its change is raised here. IsYearRequired is kept
            // true only for PremiumStatement, matching the year checks in Validate.
            set
            {
                _downloadKind = value;

                IsYearRequired = _downloadKind == DownloadType.PremiumStatement;
                RaisePropertyChanged(() => DownloadKind);
                RaisePropertyChanged(() => Heading);
                RaisePropertyChanged(() => IsYearRequired);
            }
        }

        /// <summary>
        /// Defaults to the first enum member, Policy, until DownloadKind is set.
        /// </summary>
        private DownloadType _downloadKind;

        private Agency _selectedAgency;
        public Agency SelectedAgency
        {
            get
            {
                return _selectedAgency;
            }
            // A non-null agency copies its user name and password into the portal view model and
            // sets Clia only for AgencyType.Clia. Setting null leaves the portal view model
            // unchanged.
            set
            {
                _selectedAgency = value;

                if (_selectedAgency != null)
                {
                    _portalUserPasswordViewModel.UserName = _selectedAgency.UserName;
                    _portalUserPasswordViewModel.Password = _selectedAgency.Password;
                    _portalUserPasswordViewModel.Clia = _selectedAgency.AgencyType == AgencyType.Clia;
                }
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

        private bool _agencyVisible;
        public bool AgencyVisible
        {
            get
            {
                return _agencyVisible;
            }
            set
            {
                _agencyVisible = value;
                RaisePropertyChanged(() => AgencyVisible);
            }
        }
        #endregion

        #region Validation Methods
        /// <summary>
        /// The limitedValidation argument is not read. Credentials are resolved first so the checks
        /// see the current policy's agency. Every credential error is attached to PolicyNo and
        /// every year error to "Year", so FocussedName lands on one of those two fields.
        /// </summary>
        public void Validate(bool limitedValidation)
        {
            // Must run before the checks, because it sets _userName, _password, _agency and
            // _isMerchantIdRequired for the current policy number.
            UpdateUserNamePassword(_policyNo);

            RemoveErrors(Fields.All);

            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new ValidationError("Enter Policy No", nameof(PolicyNo)));
            }
            if (_isMerchantIdRequired && string.IsNullOrWhiteSpace(_userName))
                Errors.Add(new ValidationError("This policy requires merchant Id. Merchant User Id must be entered", nameof(PolicyNo)));

            // With agency credentials, a blank user name or an empty password is an error. If no
            // agency was recorded for the policy, _agency is null and the message shows a blank
            // agency name.
            if (!_isMerchantIdRequired)
            {
                if (string.IsNullOrWhiteSpace(_userName) || string.IsNullOrEmpty(_password))
                    Errors.Add(new ValidationError(string.Format("UserId/Password for agency {0} must be entered", _agency), nameof(PolicyNo)));
            }

            // Bonus and Revival need both merchant fields whatever the resolved credentials are,
            // so an agency login alone does not pass.
            if (DownloadKind == DownloadType.Bonus || DownloadKind == DownloadType.Revival)
            {
                if (string.IsNullOrWhiteSpace(_merchantUserName) || string.IsNullOrWhiteSpace(_merchantPassword))
                    Errors.Add(new ValidationError("This feature requires merchant Id. Merchant User Id must be entered", nameof(PolicyNo)));
            }

            if (DownloadKind == DownloadType.PremiumStatement)
            {
                // A blank caption means the first, empty entry of Dates is still selected.
                if (string.IsNullOrWhiteSpace(Date.Caption))
                    Errors.Add(new ValidationError("Please select Year", Fields.Year.ToString()));
            }

            // Takes the leading year from a caption such as "Y-(Y+1)" and rejects it when it is
            // below the limit. With financial-year start year Y, the limit is Y-1 for merchant
            // credentials and Y-4 otherwise. So choosing Y-2 fails under a merchant id, while
            // every entry UpdateDates builds (Y down to Y-4) passes with agency credentials. A
            // blank caption gives an empty string, TryParse fails, and only the earlier "Please
            // select Year" error is raised.
            if (DownloadKind == DownloadType.PremiumStatement)
            {
                string yearStr = Date2Year();
                int yearLimit = 0;
                if (_isMerchantIdRequired)
                    yearLimit = Helper.FinancialYearStartDate(DateTime.Today).Year - 1;
                else
                    yearLimit = Helper.FinancialYearStartDate(DateTime.Today).Year - 4;

                int year = 0;
                if(int.TryParse(yearStr, out year) && year < yearLimit)
                {
                    Errors.Add(new ValidationError("Please select Year <= " + yearLimit, Fields.Year.ToString()));
                }
            }

            // The first recorded error decides which field receives focus.
            if (Errors.Count > 0)
            {
                FocussedName = Errors[0].Property;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Called once from the constructor. UpdateDates must run before any Refresh, because
        /// InitializeAllFieds reads Dates[0].
        /// </summary>
        public void Initialize()
        {

            LoadSetting();
            UpdateDates();
            UpdateAgencyList();
        }

        /// <summary>
        /// Reads the stored JSON for the save-to-folder setting. An empty setting, a null result, a
        /// blank folder or any deserialization exception all leave DestinationDirectory unchanged.
        /// </summary>
        void LoadSetting()
        {
            string settingValue = _settingService.FindById(DataEntryType.SaveToFolder);
            if (!string.IsNullOrEmpty(settingValue))
            {
                try
                {
                    var setting = _jsonConverter.DeserializeObject<SaveToFolderSetting>(settingValue);
                    if (setting != null)
                    {
                        if (!string.IsNullOrEmpty(setting.SaveToFolder))
                            DestinationDirectory = setting.SaveToFolder;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// All acts as a sentinel that clears the whole list. Any other member removes only the
        /// errors whose Property equals the member's name, which matches nameof(PolicyNo) and
        /// Fields.Year.ToString() used in Validate. The loop runs backwards so RemoveAt does not
        /// shift entries that are still to be checked.
        /// </summary>
        void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
            }
            else
            {
                string propertyName = field.ToString();
                for (int ctr = Errors.Count - 1; ctr >= 0; ctr--)
                {
                    if (Errors[ctr].Property == propertyName)
                    {
                        Errors.RemoveAt(ctr);
                    }
                }
            }
        }

        private string _focussedName;
        public string FocussedName
        {
            get { return _focussedName; }
            set
            {
                _focussedName = value;
                RaisePropertyChanged(() => FocussedName);
            }
        }

        /// <summary>
        /// Clearing PolicyNo first means the UpdateUserNamePassword call inside InitializeAllFieds
        /// sees a blank policy and leaves the credentials empty.
        /// </summary>
        public override void Refresh()
        {
            PolicyNo = string.Empty;
            InitializeAllFieds();
        }

        /// <summary>
        /// Zeroes the result values, hides every result section and reselects the blank first year
        /// entry, so a premium statement needs the year picked again. InterimBonus, Fab and La are
        /// not reset here.
        /// </summary>
        void InitializeAllFieds()
        {
            PlanNo = string.Empty;
            PaidupValue = 0.00M;
            LoanAmount = 0.00M;
            SurrenderAmount = 0.00M;
            VestedBonus = 0;
            Fup = string.Empty;
            Premium = 0.00M;
            InstallmentsDue = 0;
            TotalPremiumDue = 0.00M;
            LateFee = 0.00M;
            TotalRevivalAmount = 0.00M;
            QuotationValidUpto = string.Empty;

            ClientAreaVisible = false;
            ImageVisible = false;
            RevivalVisible = false;
            OtherVisible = false;
            MerchantBonusVisible = false;
            BonusVisible = false;
            LoanVisible = false;
            SurrenderVisible = false;
            PaidupVisible = false;
            IsYearRequired = _downloadKind == DownloadType.PremiumStatement;
            UpdateUserNamePassword(_policyNo);

            Date = Dates[0];

            WebViewVisible = true;
        }

        /// <summary>
        /// A save from the portal credentials view model triggers a reload of the folder setting.
        /// Messages from other senders are ignored.
        /// </summary>
        void PortalUserPasswordSavedMessageReceived(TransactionSavedMessage msg)
        {
            if (msg.Sender is PortalUserPasswordViewModel)
            {
                LoadSetting();
            }
        }

        /// <summary>
        /// Resolution order: the merchant credentials when they are compulsory and both present;
        /// otherwise, for a non-blank policy, the agency recorded for that policy, else the
        /// merchant credentials, else SelectedAgency; and finally the merchant credentials if the
        /// chosen agency has no user name. The lookup reads the _policyNo field rather than the
        /// parameter, and callers pass that field. A blank policy leaves the credentials empty,
        /// with the merchant flag equal to _compulsoryUseMerchantId.
        /// </summary>
        void UpdateUserNamePassword(string policyNo)
        {
            _userName = string.Empty;
            _password = string.Empty;
            _isMerchantIdRequired = _compulsoryUseMerchantId;
            _agency = null;

            if (_compulsoryUseMerchantId)
            {
                if (!string.IsNullOrWhiteSpace(_merchantUserName) &&
                                   !string.IsNullOrWhiteSpace(_merchantPassword))
                {
                    _userName = _merchantUserName;
                    _password = _merchantPassword;
                    return;
                }
            }

            // For example, when the policy has no recorded agency and both merchant fields are
            // set, the agency stays null, the flag is set to true here, and the merchant
            // credentials are then copied in the else branch below.
            if (!string.IsNullOrWhiteSpace(policyNo))
            {
                var miniPolicy = _miniPolicyService.FindByPolicyNo(_policyNo);
                Agency agency = null;
                if (miniPolicy != null && !string.IsNullOrWhiteSpace(miniPolicy.Agency))
                {
                    agency = _agencyService.FindByName(miniPolicy.Agency);
                    _agency = miniPolicy.Agency;
                }
                else if(!string.IsNullOrWhiteSpace(_merchantUserName) && !string.IsNullOrWhiteSpace(_merchantPassword))
                {
                    _isMerchantIdRequired = true;
                }
                else
                {
                    // SelectedAgency is used only when the policy has no recorded agency and no
                    // merchant credentials exist. This is the case where AgencyVisible lets the
                    // user pick one.
                    agency = SelectedAgency;
                }
                // An agency without a user name counts as missing, so the code falls through to
                // the merchant credentials. If those are blank too, both credentials stay empty.
                if (agency != null && !string.IsNullOrWhiteSpace(agency.UserName))
                {
                    _userName = agency.UserName;
                    _password = agency.Password;
                    _isMerchantIdRequired = false;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(_merchantUserName) &&
                                 !string.IsNullOrWhiteSpace(_merchantPassword))
                    {
                        _userName = _merchantUserName;
                        _password = _merchantPassword;
                        _isMerchantIdRequired = true;
                    }
                }
            }
        }

        /// <summary>
        /// The list starts with an empty entry, which lets Validate detect that no year is chosen,
        /// followed by five captions. With financial-year start year Y these run from "Y-(Y+1)"
        /// down to "(Y-4)-(Y-3)". The field is replaced directly, so no Dates change notification
        /// is raised here.
        /// </summary>
        void UpdateDates()
        {
            _dates = new ObservableCollection<StringRecord>();
            _dates.Add(new StringRecord(string.Empty));

            DateTime fyStartDate = Helper.FinancialYearStartDate(DateTime.Today);
            int fyStartYear = fyStartDate.Year;
            // The yr >= fyStartYear - 4 bound is what stops the countdown, giving exactly five
            // years.
            for (int yr = fyStartYear; yr <= fyStartYear && yr >= fyStartYear - 4; yr--)
            {
                _dates.Add(new StringRecord(string.Format("{0}-{1}", yr, yr + 1)));
            }

            Date = _dates[0];
        }

        /// <summary>
        /// Writes DestinationDirectory as JSON under the same setting key that LoadSetting reads,
        /// so a saved folder is restored on the next construction.
        /// </summary>
        public void SaveFolderSetting()
        {
            SaveToFolderSetting setting = new SaveToFolderSetting
            {
                SaveToFolder = DestinationDirectory
            };
            var jsonSetting = _jsonConverter.SerializeObject(setting);
            _settingService.Save(DataEntryType.SaveToFolder, jsonSetting);
        }

        /// <summary>
        /// Returns the text before the first dash of the selected caption. For example, "Y-(Y+1)"
        /// gives "Y", and a caption with no dash, including the blank entry, gives an empty string.
        /// The method reads _date directly, so Date must be set.
        /// </summary>
        public string Date2Year()
        {
            string yearStr = string.Empty;
            int dashPos = _date.Caption.IndexOf('-');
            if (dashPos >= 0)
            {
                yearStr = _date.Caption.Substring(0, dashPos);
            }
            return yearStr;
        }

        /// <summary>
        /// Returns without sharing while IsBusy is set. Otherwise it resolves the share task from
        /// the MvvmCross container on each call and shares the summary for the current kind.
        /// </summary>
        public void DoShare()
        {
            if (IsBusy)
                return;

            var shareTask = Mvx.Resolve<IMvxShareTask>();
            string text = SummarySms();
            shareTask.ShareShort(text);
        }

        /// <summary>
        /// Loan uses the same builder as Surrender, and only the positive amounts appear in the
        /// output. Policy and PremiumStatement produce an empty string.
        /// </summary>
        public string SummarySms()
        {
            string summary = string.Empty;

            if (_downloadKind == DownloadType.Surrender)
            {
                summary = PrepareSurrenderSms();
            }
            else if (_downloadKind == DownloadType.Loan)
            {
                summary = PrepareSurrenderSms();
            }
            else if (_downloadKind == DownloadType.Revival)
            {
                summary = PrepareRevivalSms();
            }
            else if (_downloadKind == DownloadType.Bonus)
            {
                summary = PrepareBonusSms();
            }
            return summary;
        }

        string PrepareSurrenderSms()
        {
            StringBuilder builder = new StringBuilder();
            // The heading uses the enum member name. For example, Loan with policy 123 gives "Loan
            // Status for Policy No 123".
            string heading = string.Format("{0} Status for Policy No {1}", _downloadKind.ToString(), _policyNo);
            builder.AppendLine(heading);

            builder.AppendLine("Plan No : " + _planNo);
            if (_surrenderAmount > 0.00M)
                builder.AppendLine("Surrender Value : " + _surrenderAmount.ToString());
            if (_loanAmount > 0.00M)
                builder.AppendLine("Loan Value : " + _loanAmount.ToString());
            if (_paidupValue > 0.00M)
                builder.AppendLine("Paidup Value : " + _paidupValue.ToString());

            // Zero amounts are left out. For example, surrender 1500.00 and loan 0 produce a
            // single "Surrender Value : 1500.00" line after the plan number.
            if (_vestedBonus > 0)
                builder.AppendLine("Vested Bonus : " + _vestedBonus.ToString());

            return builder.ToString();
        }

        string PrepareRevivalSms()
        {
            StringBuilder builder = new StringBuilder();
            string heading = string.Format("{0} Status for Policy No {1}", _downloadKind.ToString(), _policyNo);
            builder.AppendLine(heading);

            builder.AppendLine("Plan No : " + _planNo);
            if (!string.IsNullOrWhiteSpace(_fup))
                builder.AppendLine("Not Paid Since : " + _fup);
            if (_installmentsDue > 0)
                builder.AppendLine("Installments Due : " + _installmentsDue.ToString());
            if (_premium > 0)
                builder.AppendLine("Premium : " + _premium.ToString());
            // Computed from the installment count and the premium rather than read from
            // TotalPremiumDue. For example, 3 installments at 250.50 give "Total Premium Due :
            // 751.50".
            if (_installmentsDue > 0 && _premium > 0)
                builder.AppendLine("Total Premium Due : " + (_installmentsDue * _premium).ToString());

            // Late fee and total revival amount are always printed, even when they are zero.
            builder.AppendLine("Late Fee : " + _lateFee.ToString());
            builder.AppendLine("Total Revival Amt : " + _totalRevivalAmount.ToString());

            if (!string.IsNullOrWhiteSpace(_quotationValidUpto))
                builder.AppendLine("Quotation Valid Upto : " + _quotationValidUpto);

            return builder.ToString();
        }

        string PrepareBonusSms()
        {
            StringBuilder builder = new StringBuilder();
            string heading = string.Format("{0} Status for Policy No {1}", _downloadKind.ToString(), _policyNo);
            builder.AppendLine(heading);

            builder.AppendLine("Plan No : " + _planNo);
            // Vested bonus is always printed. Interim bonus, F.A.B. and loyalty appear only when
            // they are greater than zero.
            builder.AppendLine("Vested Bonus : " + _vestedBonus.ToString());
            if (_interimBonus > 0)
                builder.AppendLine("Interim Bonus : " + _interimBonus.ToString());
            if (_fab > 0)
                builder.AppendLine("F.A.B. : " + _fab.ToString());
            if (_la > 0)
                builder.AppendLine("Loyalty : " + _la.ToString());

            return builder.ToString();
        }

        /// <summary>
        /// Loads every agency the service returns for the range 0 to int.MaxValue. A non-empty
        /// portal user name then selects the matching agency, and through the SelectedAgency setter
        /// that agency's credentials are copied back into the portal view model. The agency picker
        /// is shown only when agencies exist and the service reports a policy count of zero for an
        /// empty filter.
        /// </summary>
        void UpdateAgencyList()
        {
            var agencies = _agencyService.FindAll(0, int.MaxValue);
            if (agencies.Count > 0)
            {
                Agencies = new ObservableCollection<Agency>(agencies);
            }
            else
            {
                Agencies = new ObservableCollection<Agency>();
            }

            if (!string.IsNullOrEmpty(_portalUserPasswordViewModel.UserName))
            {
                SelectedAgency = _agencyService.FindByPortalId(_portalUserPasswordViewModel.UserName);
            }
            if (_agencies.Count > 0 && _miniPolicyService.TotalPolicies(string.Empty) == 0)
                AgencyVisible = true;
        }
        #endregion

        #region Internal Types
        /// <summary>
        /// The names of PolicyNo and Year double as error property keys, and All serves only as the
        /// clear-everything switch in RemoveErrors.
        /// </summary>
        private enum Fields
        {
            PolicyNo,
            Year,
            All,
        }
        /// <summary>
        /// Drives Heading, IsYearRequired, the extra checks in Validate and the choice of summary
        /// text. Its first member, Policy, is the default kind.
        /// </summary>
        public enum DownloadType
        {
            Policy,
            Surrender,
            Loan,
            Revival,
            Bonus,
            PremiumStatement
        }
        #endregion
    }
}
