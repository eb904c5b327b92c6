/*
 * Logs in to an agency portal with AngleSharp, downloads one policy's premium record and derives
 * the arrears, late fee, GST and revival total shown on screen and shared as text. DownloadCommand
 * runs DownloadCommandExecute, which clears old results with Refresh and validates. Only when
 * there are no errors does it call DownloadPolicyAsync, which logs in, downloads the record and
 * hands it to UpdateFromPolicyRecord. Credentials come from UpdateUserNamePassword, which prefers
 * the agency stored for the policy and falls back to SelectedAgency or the embedded
 * PortalUserPasswordViewModel. Progress reports pass through ReportProgress, whose scaling depends
 * on _stage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AngleSharp;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Share;
using MvvmCross.ViewModels;

namespace TalsaRo.Core.ViewModels
{
    public class PolicyStatusCertificateViewModel : BaseEntryFormViewModel
    {
        /// <summary>
        /// The messenger holds only a weak reference to this subscription, so keeping the token in
        /// a field keeps the subscription alive as long as the view model lives.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenPortalUserPasswordSaved;

        private ISettingService _settingService;

        /// <summary>
        /// 1 while logging in, 2 while downloading; ReportProgress scales percentages only in stage
        /// 1.
        /// </summary>
        private int _stage = 1;

        /// <summary>
        /// Replaced by a new source at the start of each download and set to null when the download
        /// ends.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();

        private DownloadType _downloadType;

        private string _userName = string.Empty;

        private string _password = string.Empty;

        private string _merchantUserName = string.Empty;

        private string _merchantPassword = string.Empty;

        private string _policyNo = string.Empty;

        private ObservableCollection<StringRecord> _dates = new ObservableCollection<StringRecord>();

        private IPolicyStatusSettingService _policyStatusSettingService;

        private IAgencyService _agencyService;

        private IMiniPolicyService _miniPolicyService;

        private IMvxJsonConverter _jsonConverter;

        private bool _compulsoryUseMerchantId = false;

        /// <summary>
        /// Name of the agency taken from the stored policy, or null when the selected agency
        /// supplied the credentials.
        /// </summary>
        private string _agency = null;

        private IPlanFactory _planFactory;

        /// <summary>
        /// Holds the credential fields shown in the view. SelectedAgency copies the chosen agency's
        /// values into it, and UpdateUserNamePassword reads them back as its last fallback.
        /// </summary>
        private PortalUserPasswordViewModel _portalUserPasswordViewModel;

        private ObservableCollection<Agency> _agencies;

        private bool _isMerchantIdRequired = false;

        private bool _isBusy = false;

        private int _progress = 0;

        private string _doc = string.Empty;
        private string _holder = string.Empty;
        private string _plan = string.Empty;
        private string _term = string.Empty;
        private string _ppt = string.Empty;
        private string _mode = string.Empty;
        private string _fup = string.Empty;

        private StringRecord _date = null;

        private decimal _premium = 0.0M;

        private int _installmentsPending = 0;

        private decimal _totalPremiumDue = 0.0M;

        private decimal _lateFee = 0.0M;

        private decimal _serviceTax = 0.0M;

        private decimal _lateFeeServiceTax = 0.0M;

        private decimal _totalRevivalAmount = 0.0M;

        private DownloadType _downloadKind;

        private bool _downloadSuccessful = false;

        private int _percentageCompleted;

        private Agency _selectedAgency = null;

        private bool _agencyVisible = false;

        private string _focussedName = null;

        private bool _progressVisible = false;

        private string _progressStatus = string.Empty;

        /// <summary>
        /// The nested credential view model is built before Initialize runs. Initialize sets
        /// SelectedAgency, whose setter writes into that view model.
        /// </summary>
        public PolicyStatusCertificateViewModel(ISettingService settingService, IPolicyStatusSettingService policyStatusSettingService, IMvxFileStore fileStore, IAgencyService agencyService, IMiniPolicyService miniPolicyService, IMvxJsonConverter jsonConverter, IPlanFactory planFactory)
        {
            _settingService = settingService;
            _policyStatusSettingService = policyStatusSettingService;
            _agencyService = agencyService;
            _miniPolicyService = miniPolicyService;
            _jsonConverter = jsonConverter;
            _planFactory = planFactory;

            _portalUserPasswordViewModel = new PortalUserPasswordViewModel(_agencyService);
            _portalUserPasswordViewModel.ShowViewType = PortalUserPasswordViewModel.ViewType.OldPortal;

            _mvxMessageTokenPortalUserPasswordSaved = Messenger.Subscribe<TransactionSavedMessage>((msg) => PortalUserPasswordSavedMessageReceived(msg), MvxReference.Weak, null);

            Initialize();
        }

        public PortalUserPasswordViewModel PortalUserPasswordViewModel => _portalUserPasswordViewModel;

        /// <summary>
        /// Read by DownloadPolicyAsync for the login; filled by UpdateUserNamePassword during
        /// validation.
        /// </summary>
        public string UserName => _userName;

        public string Password => _password;

        public ObservableCollection<Agency> Agencies { get { return _agencies; } set { _agencies = value; RaisePropertyChanged(() => Agencies); } }

        public bool IsMerchantIdRequired => _isMerchantIdRequired;

        public bool IsBusy { get { return _isBusy; } set { _isBusy = value; RaisePropertyChanged(() => IsBusy); } }

        public int Progress { get { return _progress ; } set { _progress = value; RaisePropertyChanged(() => Progress); } }




        /// <summary>
        /// Setting the same value raises no notification. UpdateFromPolicyRecord later overwrites
        /// the value with the number returned by the portal.
        /// </summary>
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

        public StringRecord Date
        {
            get
            {
                return _date;
            }

            set
            {
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged(() => Date);
                }
            }
        }

        public ObservableCollection<StringRecord> Dates
        {
            // When the field is null, each read yields a fresh empty collection that is not kept
            // in the field.
            get { return _dates ?? new ObservableCollection<StringRecord>(); }

            set
            {
                _dates = value;
                
                RaisePropertyChanged(() => Dates);
            }
        }

        public string Doc
        {
            get
            {
                return _doc;
            }

            set
            {
                _doc = value;
                RaisePropertyChanged(() => Doc);
            }
        }
        public string Holder
        {
            get
            {
                return _holder;
            }

            set
            {
                _holder = value;
                RaisePropertyChanged(() => Holder);
            }
        }
        public string Plan
        {
            get
            {
                return _plan;
            }

            set
            {
                _plan = value;
                RaisePropertyChanged(() => Plan);
            }
        }
        public string Term
        {
            get
            {
                return _term;
            }

            set
            {
                _term = value;
                RaisePropertyChanged(() => Term);
            }
        }
        public string Ppt
        {
            get
            {
                return _ppt;
            }

            set
            {
                _ppt = value;
                RaisePropertyChanged(() => Ppt);
            }
        }
        public string PlanMode
        {
            get
            {
                return _mode;
            }

            set
            {
                _mode = value;
                RaisePropertyChanged(() => PlanMode);
            }
        }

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

        public int InstallmentsPending
        {
            get
            {
                return _installmentsPending;
            }

            set
            {
                _installmentsPending = value;
                RaisePropertyChanged(() => InstallmentsPending);
            }
        }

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

        public decimal ServiceTax
        {
            get
            {
                return _serviceTax;
            }

            set
            {
                _serviceTax = value;
                RaisePropertyChanged(() => ServiceTax);
            }
        }

        public decimal LateFeeServiceTax
        {
            get
            {
                return _lateFeeServiceTax;
            }

            set
            {
                _lateFeeServiceTax = value;
                RaisePropertyChanged(() => LateFeeServiceTax);
            }
        }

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

        /// <summary>
        /// Unlike the other properties, its setter raises no change notification.
        /// </summary>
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

        public DownloadType DownloadKind
        {
            get { return _downloadKind; }

            set
            {
                _downloadKind = value;
                RaisePropertyChanged(() => DownloadKind);
            }
        }

        public int PercentageCompleted
        {
            get
            {
                return _percentageCompleted;
            }

            set
            {
                _percentageCompleted = value;
                RaisePropertyChanged(() => PercentageCompleted);
            }
        }

        public string ProgressStatus
        {
            get
            {
                return _progressStatus;
            }

            set
            {
                _progressStatus = value;
                RaisePropertyChanged(() => ProgressStatus);
            }
        }

        /// <summary>
        /// Clears previous results before each download. ServiceTax must start at zero here because
        /// UpdateFromPolicyRecord adds to it rather than assigning it.
        /// </summary>
        public override void Refresh()
        {
            Doc = string.Empty;
            Holder = string.Empty;
            Plan = string.Empty;
            Term = string.Empty;
            Ppt = string.Empty;
            PlanMode = string.Empty;
            Premium = 0.0M;
            Fup = string.Empty;
            InstallmentsPending = 0;
            TotalPremiumDue = 0.0M;
            LateFee = 0.0M;
            ServiceTax = 0.0M;
            LateFeeServiceTax = 0.0M;
            TotalRevivalAmount = 0.0M;
            Progress = 0;
        }

        public void Initialize()
        {
            UpdateAgencyList();
        }

        /// <summary>
        /// Loads every agency through an empty prefix and an int.MaxValue limit. The agency whose
        /// code matches the saved LastAgencyUsed becomes the selection; otherwise the first in the
        /// list is chosen. For example, saved code "B2" with agencies A1 and B2 selects B2, while a
        /// blank saved code selects A1. With no agencies the list is empty and SelectedAgency stays
        /// unset.
        /// </summary>
        private void UpdateAgencyList()
        {
            IList<Agency> agencies = _agencyService.FindAllStartingWith(string.Empty, "Name", 0, int.MaxValue);

            if (agencies.Count > 0)
            {
                Agencies = new ObservableCollection<Agency>(agencies);

                bool found = false;
                PolicyStatusSetting setting = _policyStatusSettingService.FindById();

                foreach (Agency agency in agencies)
                {
                    if (!string.IsNullOrEmpty(setting.LastAgencyUsed) && agency.AgencyCode == setting.LastAgencyUsed)
                    {
                        SelectedAgency = agency;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    SelectedAgency = agencies[0];
                }
            }
            else
            {
                Agencies = new ObservableCollection<Agency>();
            }
        }


        /// <summary>
        /// Assigning null only stores it and notifies. A non-null agency also overwrites each
        /// credential field of the nested view model, replacing anything typed there.
        /// </summary>
        public Agency SelectedAgency
        {
            get
            {
                return _selectedAgency;
            }

            set
            {
                _selectedAgency = value;

                if (_selectedAgency != null)
                {
                    _portalUserPasswordViewModel.UserName = _selectedAgency.UserName;
                    _portalUserPasswordViewModel.Password = _selectedAgency.Password;
                    _portalUserPasswordViewModel.AlternatePassword = _selectedAgency.AlternatePassword;
                    _portalUserPasswordViewModel.Email = _selectedAgency.Email;
                    _portalUserPasswordViewModel.Clia = _selectedAgency.AgencyType == AgencyType.Clia;
                    _portalUserPasswordViewModel.NewPortalPassword = _selectedAgency.NewPortalPassword;
                    // A missing date of birth stays null instead of being formatted.
                    // AutoPasswordManagement is on exactly when the agency has a non-empty
                    // alternate password.
                    _portalUserPasswordViewModel.Dob = _selectedAgency.Dob?.ToString(Constants.DATEFORMAT);
                    _portalUserPasswordViewModel.AutoPasswordManagement = (!string.IsNullOrEmpty(_selectedAgency.AlternatePassword));
                }

                RaisePropertyChanged(() => SelectedAgency);
            }
        }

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

        private void PortalUserPasswordSavedMessageReceived(TransactionSavedMessage msg)
        {
            var sender = msg.Sender as PortalUserPasswordViewModel;

        }

        /// <summary>
        /// Credentials are reloaded before checking, so each validation uses the agency for the
        /// current policy number. Both failures are keyed to PolicyNo, and the credential check is
        /// skipped while _isMerchantIdRequired is true. When any error exists, FocussedName is set
        /// to the first error's field name.
        /// </summary>
        public void Validate(bool limitedValidation)
        {
            UpdateUserNamePassword(_policyNo);

            RemoveErrors(Fields.All);
            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new ValidationError("Enter Policy No", Fields.PolicyNo.ToString()));
            }

            if (!_isMerchantIdRequired) 
            {
                if (string.IsNullOrWhiteSpace(_userName) || string.IsNullOrEmpty(_password))
                {
                    Errors.Add(new ValidationError(string.Format("UserId/Password must be entered", _agency), Fields.PolicyNo.ToString()));
                }
            }
            
            if (Errors.Count() > 0)
            {
                FocussedName = Errors[0].Property;
            }
        }

        /// <summary>
        /// All credential state is reset first so values from an earlier policy cannot carry over.
        /// A blank policy number leaves the credentials empty, which Validate then reports.
        /// Otherwise a stored policy that names an agency looks that agency up by name, and a
        /// missing policy or one without an agency falls back to SelectedAgency. If the chosen
        /// agency is not found or has no user name, the nested view model's user name and password
        /// are used.
        /// </summary>
        private void UpdateUserNamePassword(string policyNo)
        {
            _userName = string.Empty;
            _password = string.Empty;
            _isMerchantIdRequired = false;
            _agency = null;

            _compulsoryUseMerchantId = false;

            if (_compulsoryUseMerchantId && !string.IsNullOrWhiteSpace(_merchantUserName) && !string.IsNullOrWhiteSpace(_merchantPassword))
            {
                _userName = _merchantUserName;
                _password = _merchantPassword;
                return;
            }

            // Find userId based on policyNo

            if (!string.IsNullOrWhiteSpace(policyNo))
            {
                MiniPolicy miniPolicy = _miniPolicyService.FindByPolicyNo(_policyNo);

                Agency agency = null;
                if (miniPolicy != null && !string.IsNullOrWhiteSpace(miniPolicy.Agency))
                {
                    agency = _agencyService.FindByName(miniPolicy.Agency);
                    _agency = miniPolicy.Agency;
                }
                else
                {
                    agency = SelectedAgency;
                }

                if (agency != null && !string.IsNullOrWhiteSpace(agency.UserName))
                {
                    _userName = agency.UserName;
                    _password = agency.Password;
                    _isMerchantIdRequired = false;
                }
                else
                {
                    _userName = _portalUserPasswordViewModel.UserName;
                    _password = _portalUserPasswordViewModel.Password;
                    _isMerchantIdRequired = false;
                }
            }
        }

        /// <summary>
        /// All clears the list. Any other value removes the matching errors, iterating backwards so
        /// RemoveAt does not skip entries.
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                this.Errors.Clear();
                return;
            }

            string fieldName = field.ToString();

            for (int i = this.Errors.Count - 1; i >= 0; i--)
            {
                if (Errors[i].Property == fieldName)
                {
                    Errors.RemoveAt(i);
                }
            }
        }

        public ICommand DownloadCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    this.DownloadCommandExecute();
                });
            }
        }

        public string FocussedName
        {
            get { return _focussedName; }

            set { _focussedName = value; RaisePropertyChanged(() => FocussedName); }
        }

        public bool ProgressVisible
        {
            get
            {
                return _progressVisible;
            }

            set
            {
                _progressVisible = value;
                RaisePropertyChanged(() => ProgressVisible);
            }
        }

        /// <summary>
        /// The steps run in this order: old results are cleared, the kind is set to Policy, a fresh
        /// cancellation source is created, and validation decides whether to download. The finally
        /// block hides progress and drops the source even if a step throws.
        /// </summary>
        private async Task DownloadCommandExecute()
        {
            ProgressVisible = true;

            try
            {
                this.Refresh();

                DownloadKind = DownloadType.Policy;

                _cts = new CancellationTokenSource();

                this.Validate(false);

                if (this.ErrorCount == 0)
                {
                    await DownloadPolicyAsync(_cts.Token);

                }
            }
            finally
            {
                ProgressVisible = false;
                _cts = null;
            }
        }


        /// <summary>
        /// The browsing context is built with the default loader and cookie handling. Login and
        /// certificate download both use that same context, so the session set up by the login is
        /// available to the download. Failures and cancellation are shown as alerts and not
        /// rethrown, which leaves DownloadSuccessful false.
        /// </summary>
        private async Task DownloadPolicyAsync(CancellationToken token)
        {
            var cookieProvider = new ImprovedMemoryCookieProvider();

            var browsingContext = BrowsingContext.New(Configuration.Default.WithDefaultLoader().WithDefaultCookies());

            var progress = new Progress<ProgressRecord>(ReportProgress);

            ProgressVisible = true;

            PremiumCertificateDownload premiumCertificateDownload = new PremiumCertificateDownload(browsingContext);

            DownloadSuccessful = false;

            try
            {
                _stage = 1;
                Login login = new Login();

                await login.LoginToPortalAsync(browsingContext, UserName, _cts.Token, progress);

                _stage = 2;

                // The bar moves to 60 when login finishes. In stage 2 ReportProgress changes only
                // the status text, so the bar stays at 60 for the rest of the download.
                PercentageCompleted = 60;

                var policyRecord = await premiumCertificateDownload.DownloadAsync(_policyNo, null, _cts.Token, progress);

                UpdateFromPolicyRecord(policyRecord);

                DownloadSuccessful = true;
            }
            catch (OperationCanceledException)
            {
                Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Operation Cancelled");
            }
            catch (Exception ex)
            {
                Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ex.Message);
            }

        }

        /// <summary>
        /// Copies the record into the display properties, then fills Fup only when Ppt years after
        /// Doc still lies beyond Fup. Dues are computed only when that Fup is also before today. If
        /// the term has already ended, Fup stays empty; if Fup is today or later, only Fup is
        /// filled and the amounts stay at the zeros Refresh set.
        /// </summary>
        public void UpdateFromPolicyRecord(PortalDataImportPolicyRecord tmpPolicyRecord)
        {
            PolicyNo = tmpPolicyRecord.PolicyNo;
            Doc = tmpPolicyRecord.Doc.ToString("dd/MM/yyyy");
            Holder = tmpPolicyRecord.HolderName;
            Plan = tmpPolicyRecord.PlanNo;
            Term = tmpPolicyRecord.Term.ToString();
            Ppt = tmpPolicyRecord.Ppt.ToString();
            PlanMode = tmpPolicyRecord.Mode.ToString();
            Premium = tmpPolicyRecord.Premium;

            // Example: Doc 15/03/2010 with Ppt 15 gives 15/03/2025. A Fup of 15/09/2024 passes
            // this check; a Fup of 15/03/2025 does not.
            if (tmpPolicyRecord.Doc.AddYears(tmpPolicyRecord.Ppt) > tmpPolicyRecord.Fup)
            {
                Fup = tmpPolicyRecord.Fup.ToString("dd/MM/yyyy");
                if (tmpPolicyRecord.Fup < DateTime.Today)
                {
                    // Calculate FUP, installments Due, Premium Due & Late Fee
                    InstallmentsPending = Helper.Installments(tmpPolicyRecord.Fup, DateTime.Today, tmpPolicyRecord.Mode);

                    // This branch runs only when Fup is before today, so today plus one month is
                    // always past Fup. A count of zero therefore becomes 1, and at least one
                    // installment is charged.
                    if (InstallmentsPending == 0)
                    {
                        if (DateTime.Today.AddMonths(1).Ticks >= (tmpPolicyRecord.Fup).Ticks)
                            InstallmentsPending = 1;
                    }

                    // For example, 3 pending installments of 5000 give 15000.
                    TotalPremiumDue = InstallmentsPending * tmpPolicyRecord.Premium;

                    // No late fee is charged while today is on or before the date
                    // LateFee.FupAfterGracePeriod returns. After that date the fee is computed
                    // over all pending installments.
                    if(Helpers.LateFee.FupAfterGracePeriod(tmpPolicyRecord.PlanNo, tmpPolicyRecord.Mode, tmpPolicyRecord.Fup) >= DateTime.Today)
                    {
                        LateFee = 0.0M;
                    }
                    else
                    {
                        LateFee = Helpers.LateFee.LateFeeCalculation(tmpPolicyRecord.PlanNo, tmpPolicyRecord.Fup, tmpPolicyRecord.Mode, tmpPolicyRecord.Premium, DateTime.Today, InstallmentsPending);
                    }

                    try
                    {
                        PolicyDetail p = new PolicyDetail()
                        {
                            Doc = tmpPolicyRecord.Doc,
                            Term = tmpPolicyRecord.Term,
                            Ppt = tmpPolicyRecord.Ppt,
                            Mode = tmpPolicyRecord.Mode,
                            Premium = tmpPolicyRecord.Premium
                        };
                        // Plans 808, 809, 812 and 813 take their tax rules from the plan created
                        // for 814.
                        if ((tmpPolicyRecord.PlanNo == "808") || (tmpPolicyRecord.PlanNo == "812") || (tmpPolicyRecord.PlanNo == "809") || (tmpPolicyRecord.PlanNo == "813"))
                        {
                            p.Plan = _planFactory.CreateInstance("814");
                        }
                        else
                        {
                            p.Plan = _planFactory.CreateInstance(tmpPolicyRecord.PlanNo);
                        }
                        // Tax is summed per installment, each dated Fup plus i times the months
                        // per mode. With 3 months per mode and 3 installments, the dates are Fup,
                        // Fup plus 3 months and Fup plus 6 months.
                        for (int i = 0; i < InstallmentsPending; i++)
                        {
                            ServiceTax += p.Plan.ServiceTax(tmpPolicyRecord.Premium, p, tmpPolicyRecord.Fup.AddMonths(i * Helper.MonthsInMode(tmpPolicyRecord.Mode)), DateTime.Today);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    // Reset before the check so a zero late fee always gives zero tax on it. This
                    // tax uses plan 814 whatever the policy's plan. It takes the raw
                    // Helper.Installments count rather than the adjusted InstallmentsPending, so
                    // the zero-to-one rule above does not reach it.
                    LateFeeServiceTax = 0.0M;
                    if (LateFee != 0.0M)
                    {
                        PolicyDetail p = new PolicyDetail()
                        {
                            Doc = tmpPolicyRecord.Doc,
                            Term = tmpPolicyRecord.Term,
                            Ppt = tmpPolicyRecord.Ppt,
                            Mode = tmpPolicyRecord.Mode,
                            Premium = tmpPolicyRecord.Premium,
                            Fup = tmpPolicyRecord.Fup
                        };

                        p.Plan = _planFactory.CreateInstance("814");
                        LateFeeServiceTax = Helpers.LateFeeServiceTax.Amount(p, DateTime.Today, Helper.Installments(tmpPolicyRecord.Fup, DateTime.Today, p.Mode));
                    }

                    // Calculate Amount for Revival
                    TotalRevivalAmount = TotalPremiumDue + LateFee + ServiceTax + LateFeeServiceTax;
                }

            }
        }

        /// <summary>
        /// Policy is the only value this class assigns to DownloadKind.
        /// </summary>
        public enum DownloadType { Policy, Surrender, Loan, Revival, Bonus, PremiumStatement }

        /// <summary>
        /// Names used as error property keys through ToString; All tells RemoveErrors to clear
        /// everything.
        /// </summary>
        private enum Fields
        {
            PolicyNo,
            Year,
            All
        }

        public ICommand ShareCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoShare();
                });
            }
        }

        /// <summary>
        /// Reads the current display properties, so sharing before a download, or after a failed
        /// one, sends empty or zero values. Money values go through Helper.CurrencyFormat, and the
        /// share task is resolved from the container on each call.
        /// </summary>
        private void DoShare()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Policy No: " + this.PolicyNo);
            sb.AppendLine("Commencement Date: " + Doc);
            sb.AppendLine("Name: "+ Holder);
            sb.AppendLine("Plan: " + Plan);
            sb.AppendLine("Term: " + Term);
            sb.AppendLine("PPT: " + Ppt);
            sb.AppendLine("Mode: " + PlanMode);
            sb.AppendLine("Premium: " + Helper.CurrencyFormat(Premium, false, false));

            sb.AppendLine("FUP: " + Fup);
            sb.AppendLine("Installments Pending: " + InstallmentsPending.ToString());
            sb.AppendLine("Late Fee: " + Helper.CurrencyFormat(LateFee, false, false));
            sb.AppendLine("Total Premium Due: " + Helper.CurrencyFormat(TotalPremiumDue, false, false));
            sb.AppendLine("GST (Premium): " + Helper.CurrencyFormat(ServiceTax, false, false));
            sb.AppendLine("GST (Late Fee): " + Helper.CurrencyFormat(LateFeeServiceTax, false, false));
            sb.AppendLine("Net Premium Due: " + Helper.CurrencyFormat(TotalRevivalAmount, false, false));

            if (!string.IsNullOrWhiteSpace(sb.ToString()))
            {
                var shareTask = Mvx.Resolve<IMvxShareTask>();
                shareTask.ShareShort(sb.ToString());
            }
        }

        /// <summary>
        /// In stage 1 the reported percentage is halved with integer division, so 55 becomes 27 and
        /// login stays within the first half of the bar. In stage 2 a report updates only the
        /// status text.
        /// </summary>
        private void ReportProgress(ProgressRecord pr)
        {
            if(_stage == 1)
            {
                PercentageCompleted = (pr.Percentage / 2);
            }
            

            ProgressStatus = pr.DisplayText;
        }
    }
}
