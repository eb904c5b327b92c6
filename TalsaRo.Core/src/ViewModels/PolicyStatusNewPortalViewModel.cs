/*
 * Looks up one policy number on the new portal and shows its status, dues and revival total in a
 * form. DownloadCommand drives the work. It clears the form, resolves the agency from the locally
 * stored mini policy or the default download agency, then either uses a cached portal token that
 * is still valid or publishes a PerformLoginMessage so that login is handled by the message's
 * subscriber. A downloaded record is kept in _portalDataImportPolicyRecord, copied into the
 * bindable properties by UpdateFromPolicyRecord, and saved as a MiniPolicy when it belongs to a
 * known agency. The shared CancellationTokenSource links the running attempt to DoCancel, and
 * ShareCommand turns the displayed values into plain text.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Services;
using TalsaRo.Core.NavigationEntities;

using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Share;
using MvvmCross.ViewModels;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Form view model whose navigation parameter is the policy number to show; every bindable
    /// property raises change notification when set, so bound views refresh.
    /// </summary>
    public class PolicyStatusNewPortalViewModel : BaseEntryFormViewModel<string>
    {
        private IPolicyStatusSettingService _policyStatusSettingService;
        private ISettingService _settingService;
        private IAgencyService _agencyService;
        private IMiniPolicyService _miniPolicyService;
        private IMvxJsonConverter _jsonConverter;
        private GeneralSetting _generalSetting;
        private IPlanFactory _planFactory;

        /// <summary>
        /// Last record downloaded successfully; PolicySaveCommand saves this one, and it stays set
        /// until a later successful download replaces it.
        /// </summary>
        private PortalDataImportPolicyRecord _portalDataImportPolicyRecord;

        public PolicyStatusNewPortalViewModel(
            ISettingService settingService,
            IPolicyStatusSettingService policyStatusSettingService,
            IAgencyService agencyService,
            IMiniPolicyService miniPolicyService,
            IMvxJsonConverter jsonConverter,
            IPlanFactory planFactory,
            IGeneralSettingService generalSettingService)
        {
            this._settingService = settingService;
            this._policyStatusSettingService = policyStatusSettingService;
            this._agencyService = agencyService;
            this._miniPolicyService = miniPolicyService;
            this._jsonConverter = jsonConverter;
            this._planFactory = planFactory;

            // The general setting is read once here, so DestinationDirectory holds the PDF
            // directory value taken at construction and is not re-read later.
            this._generalSetting = generalSettingService.FindById();
            this.DestinationDirectory = this._generalSetting.PdfDirectory;
        }

        /// <summary>
        /// An empty or null parameter leaves PolicyNo unchanged, so the form keeps the number it
        /// already holds, which is empty by default.
        /// </summary>
        public override void Prepare(string policyNo)
        {
            if (!string.IsNullOrEmpty(policyNo))
            {
                this.PolicyNo = policyNo;
            }
        }

        private bool _isBusy = false;
        public bool IsBusy
        {
            get { return this._isBusy; }
            set
            {
                this._isBusy = value;
                this.RaisePropertyChanged(() => this.IsBusy);
            }
        }

        int _progress;
        public int Progress
        {
            get { return _progress; }
            set { _progress = value; RaisePropertyChanged(() => Progress); }
        }

        private string _policyNo = string.Empty;
        public string PolicyNo
        {
            get { return this._policyNo; }
            set
            {
                // Notifies only on a real change, unlike most setters here, which notify on every
                // assignment.
                if (this._policyNo != value)
                {
                    this._policyNo = value;
                    this.RaisePropertyChanged(() => this.PolicyNo);
                }
            }
        }

        private string _doc = string.Empty;
        public string Doc
        {
            get { return this._doc; }
            set
            {
                this._doc = value;
                this.RaisePropertyChanged(() => this.Doc);
            }
        }

        private string _holder = string.Empty;
        public string Holder
        {
            get { return this._holder; }
            set
            {
                this._holder = value;
                this.RaisePropertyChanged(() => this.Holder);
            }
        }

        private string _dob = string.Empty;
        public string Dob
        {
            get { return this._dob; }
            set
            {
                this._dob = value;
                this.RaisePropertyChanged(() => this.Dob);
            }
        }

        private int _holderAge = 0;
        public int HolderAge
        {
            get { return this._holderAge; }
            set
            {
                this._holderAge = value;
                this.RaisePropertyChanged(() => this.HolderAge);
            }
        }

        private string _plan = string.Empty;
        public string Plan
        {
            get { return this._plan; }
            set
            {
                this._plan = value;
                this.RaisePropertyChanged(() => this.Plan);
            }
        }

        private string _term = string.Empty;
        public string Term
        {
            get { return this._term; }
            set
            {
                this._term = value;
                this.RaisePropertyChanged(() => this.Term);
            }
        }

        private string _ppt = string.Empty;
        public string Ppt
        {
            get { return this._ppt; }
            set
            {
                this._ppt = value;
                this.RaisePropertyChanged(() => this.Ppt);
            }
        }

        private string _mode = string.Empty;
        public string PlanMode
        {
            get { return this._mode; }
            set
            {
                this._mode = value;
                this.RaisePropertyChanged(() => this.PlanMode);
            }
        }

        private long _sa = 0;
        public long Sa
        {
            get { return this._sa; }
            set
            {
                this._sa = value;
                this.RaisePropertyChanged(() => this.Sa);
            }
        }

        private decimal _premium = 0;
        public decimal Premium
        {
            get { return this._premium; }
            set
            {
                this._premium = value;
                this.RaisePropertyChanged(() => this.Premium);
            }
        }

        private string _fup = string.Empty;
        public string Fup
        {
            get { return this._fup; }
            set
            {
                this._fup = value;
                this.RaisePropertyChanged(() => this.Fup);
            }
        }

        /// <summary>
        /// Count of overdue premium installments from FUP up to today; it is zero when no dues
        /// apply, and it is the multiplier for TotalPremiumDue and the loop count for premium GST.
        /// </summary>
        private int _installmentsPending = 0;
        public int InstallmentsPending
        {
            get { return this._installmentsPending; }
            set
            {
                this._installmentsPending = value;
                this.RaisePropertyChanged(() => this.InstallmentsPending);
            }
        }

        private decimal _totalPremiumDue = 0;
        public decimal TotalPremiumDue
        {
            get { return this._totalPremiumDue; }
            set
            {
                this._totalPremiumDue = value;
                this.RaisePropertyChanged(() => this.TotalPremiumDue);
            }
        }

        private decimal _lateFee = 0;
        public decimal LateFee
        {
            get { return this._lateFee; }
            set
            {
                this._lateFee = value;
                this.RaisePropertyChanged(() => this.LateFee);
            }
        }

        private decimal _serviceTax = 0;
        public decimal ServiceTax
        {
            get { return this._serviceTax; }
            set
            {
                this._serviceTax = value;
                this.RaisePropertyChanged(() => this.ServiceTax);
            }
        }

        private decimal _lateFeeServiceTax = 0;
        public decimal LateFeeServiceTax
        {
            get { return this._lateFeeServiceTax; }
            set
            {
                this._lateFeeServiceTax = value;
                this.RaisePropertyChanged(() => this.LateFeeServiceTax);
            }
        }

        /// <summary>
        /// Sum of TotalPremiumDue, LateFee, ServiceTax and LateFeeServiceTax; it is set only when
        /// the FUP lies before today.
        /// </summary>
        private decimal _totalRevivalAmount = 0;
        public decimal TotalRevivalAmount
        {
            get { return this._totalRevivalAmount; }
            set
            {
                this._totalRevivalAmount = value;
                this.RaisePropertyChanged(() => this.TotalRevivalAmount);
            }
        }

        /// <summary>
        /// Set to true after a record is downloaded and shown; Refresh does not reset it, so it
        /// stays true for later attempts on this instance.
        /// </summary>
        private bool _downloadSuccessful = false;
        public bool DownloadSuccessful
        {
            get { return this._downloadSuccessful; }
            set
            {
                this._downloadSuccessful = value;
                this.RaisePropertyChanged(() => this.DownloadSuccessful);
            }
        }

        /// <summary>
        /// Set to 50 just before the portal request starts; no other code here gives it a different
        /// value.
        /// </summary>
        private int _percentageCompleted = 0;
        public int PercentageCompleted
        {
            get { return this._percentageCompleted; }
            set
            {
                this._percentageCompleted = value;
                this.RaisePropertyChanged(() => this.PercentageCompleted);
            }
        }

        private string _progressStatus = string.Empty;
        public string ProgressStatus
        {
            get => _progressStatus;
            set { _progressStatus = value; RaisePropertyChanged(() => ProgressStatus); }
        }

        /// <summary>
        /// Which panel the screen shows; the values start at 1, so the enum's default zero value is
        /// not one of the named views.
        /// </summary>
        private enum ShowView
        {
            AgencyView = 1,
            ProgressView,
            ChangesRegisterView,
            BrowserView
        }

        private ShowView _viewType = ShowView.AgencyView;
        /// <summary>
        /// Private and raises no change notification, so views cannot bind to it; DoCancel reads
        /// its backing field to decide where to return.
        /// </summary>
        private ShowView ViewType
        {
            get => _viewType;
            set { _viewType = value; }
        }

        private string _agency = string.Empty;
        public string Agency
        {
            get { return this._agency; }
            set
            {
                this._agency = value;
                this.RaisePropertyChanged(() => this.Agency);
            }
        }

        private string _branch = string.Empty;
        public string Branch
        {
            get { return this._branch; }
            set
            {
                this._branch = value;
                this.RaisePropertyChanged(() => this.Branch);
            }
        }

        private string _policyStatus = string.Empty;
        public string PolicyStatus
        {
            get { return this._policyStatus; }
            set
            {
                this._policyStatus = value;
                this.RaisePropertyChanged(() => this.PolicyStatus);
            }
        }

        private string _add1 = string.Empty;
        public string Add1
        {
            get { return this._add1; }
            set
            {
                this._add1 = value;
                this.RaisePropertyChanged(() => this.Add1);
            }
        }

        private string _add2 = string.Empty;
        public string Add2
        {
            get { return this._add2; }
            set
            {
                this._add2 = value;
                this.RaisePropertyChanged(() => this.Add2);
            }
        }

        private string _add3 = string.Empty;
        public string Add3
        {
            get { return this._add3; }
            set
            {
                this._add3 = value;
                this.RaisePropertyChanged(() => this.Add3);
            }
        }

        private string _zip = string.Empty;
        public string Zip
        {
            get { return this._zip; }
            set
            {
                this._zip = value;
                this.RaisePropertyChanged(() => this.Zip);
            }
        }

        private string _fundType = string.Empty;
        public string FundType
        {
            get { return this._fundType; }
            set
            {
                this._fundType = value;
                this.RaisePropertyChanged(() => this.FundType);
            }
        }

        /// <summary>
        /// IsUnitLink is computed from this field, so its change is raised here as well.
        /// </summary>
        private decimal _noOfUnits = 0;
        public decimal NoOfUnits
        {
            get { return this._noOfUnits; }
            set
            {
                this._noOfUnits = value;
                this.RaisePropertyChanged(() => this.NoOfUnits);
                this.RaisePropertyChanged(() => this.IsUnitLink);
            }
        }

        /// <summary>
        /// A positive unit count marks a unit-linked policy; zero or negative units do not.
        /// </summary>
        public bool IsUnitLink => this._noOfUnits > 0;

        private decimal _bonus = 0;
        public decimal Bonus
        {
            get { return this._bonus; }
            set
            {
                this._bonus = value;
                this.RaisePropertyChanged(() => this.Bonus);
            }
        }

        private decimal _interimBonus = 0;
        public decimal InterimBonus
        {
            get { return this._interimBonus; }
            set
            {
                this._interimBonus = value;
                this.RaisePropertyChanged(() => this.InterimBonus);
            }
        }

        private decimal _fab = 0;
        public decimal Fab
        {
            get { return this._fab; }
            set
            {
                this._fab = value;
                this.RaisePropertyChanged(() => this.Fab);
            }
        }

        private decimal _ga = 0;
        public decimal Ga
        {
            get { return this._ga; }
            set
            {
                this._ga = value;
                this.RaisePropertyChanged(() => this.Ga);
            }
        }

        private decimal _la = 0;
        public decimal La
        {
            get { return this._la; }
            set
            {
                this._la = value;
                this.RaisePropertyChanged(() => this.La);
            }
        }

        private string _nominee = string.Empty;
        public string Nominee
        {
            get { return this._nominee; }
            set
            {
                this._nominee = value;
                this.RaisePropertyChanged(() => this.Nominee);
            }
        }

        private string _nomineeAge = string.Empty;
        public string NomineeAge
        {
            get { return this._nomineeAge; }
            set
            {
                this._nomineeAge = value;
                this.RaisePropertyChanged(() => this.NomineeAge);
            }
        }

        private string _nomineeRelationship = string.Empty;
        public string NomineeRelationship
        {
            get { return this._nomineeRelationship; }
            set
            {
                this._nomineeRelationship = value;
                this.RaisePropertyChanged(() => this.NomineeRelationship);
            }
        }

        private decimal _nomineeShare = 0;
        public decimal NomineeShare
        {
            get { return this._nomineeShare; }
            set
            {
                this._nomineeShare = value;
                this.RaisePropertyChanged(() => this.NomineeShare);
            }
        }

        private string _lastDateOfpayment = string.Empty;
        public string LastDateOfPayment
        {
            get { return this._lastDateOfpayment; }
            set
            {
                this._lastDateOfpayment = value;
                this.RaisePropertyChanged(() => this.LastDateOfPayment);
            }
        }

        private string _maturityDate = string.Empty;
        public string MaturityDate
        {
            get { return this._maturityDate; }
            set
            {
                this._maturityDate = value;
                this.RaisePropertyChanged(() => this.MaturityDate);
            }
        }

        private string _destinationDirectory = string.Empty;
        public string DestinationDirectory
        {
            get { return this._destinationDirectory; }
            set
            {
                this._destinationDirectory = value;
                this.RaisePropertyChanged(() => this.DestinationDirectory);
            }
        }

        /// <summary>
        /// Clears the downloaded values before a new download so that nothing from the previous
        /// policy stays on screen. Sa, Dob, HolderAge, DownloadSuccessful and PercentageCompleted
        /// are not touched and keep their old values until overwritten. ServiceTax must be zero
        /// before UpdateFromPolicyRecord runs, because that method adds to it.
        /// </summary>
        public override void Refresh()
        {
            this.Doc = string.Empty;
            this.Holder = string.Empty;
            this.Plan = string.Empty;
            this.Term = string.Empty;
            this.Ppt = string.Empty;
            this.PlanMode = string.Empty;
            this.Premium = 0;
            this.Fup = string.Empty;
            this.InstallmentsPending = 0;
            this.TotalPremiumDue = 0;
            this.LateFee = 0;
            this.ServiceTax = 0;
            this.LateFeeServiceTax = 0;
            this.TotalRevivalAmount = 0;
            this.Progress = 0;

            this.Agency = string.Empty;
            this.PolicyStatus = string.Empty;
            this.Add1 = string.Empty;
            this.Add2 = string.Empty;
            this.Add3 = string.Empty;
            this.Zip = string.Empty;
            this.FundType = string.Empty;
            this.NoOfUnits = 0;
            this.Bonus = 0;
            this.InterimBonus = 0;
            this.Fab = 0;
            this.Ga = 0;
            this.La = 0;
            this.Nominee = string.Empty;
            this.NomineeAge = string.Empty;
            this.NomineeRelationship = string.Empty;
            this.NomineeShare = 0;
            this.LastDateOfPayment = string.Empty;
            this.MaturityDate = string.Empty;
            this.Branch = string.Empty;
        }

        /// <summary>
        /// Names matched against ValidationError.Property by RemoveErrors; All clears every error.
        /// </summary>
        private enum Fields
        {
            PolicyNo,
            Year,
            All
        }

        /// <summary>
        /// Rebuilds Errors for the current policy number. It clears all errors and flags an empty
        /// number. It then resolves the agency the same way the download does, preferring the
        /// agency code of the locally stored mini policy and falling back to the default download
        /// agency. An agency that lacks a date of birth, a portal user name or a portal password is
        /// reported.
        /// </summary>
        public void Validate(bool limitedValidation)
        {
            this.RemoveErrors(Fields.All);

            Agency agency = null;
            if (string.IsNullOrWhiteSpace(this._policyNo))
            {
                this.Errors.Add(new ValidationError("Enter Policy No", "PolicyNo"));
            }
            // The lookup still runs when the number is blank; when no stored policy is found, the
            // default agency is used.
            MiniPolicy tmpMiniPolicy = this._miniPolicyService.FindByPolicyNo(this._policyNo);
            if (tmpMiniPolicy == null)
            {
                agency = _agencyService.DefaultAgencyForDataDownload();
            }
            else
            {
                agency = this._agencyService.FindByAgencyCode(tmpMiniPolicy.Agency);
                if (agency == null)
                {
                    agency = _agencyService.DefaultAgencyForDataDownload();
                }

            }
            if (agency == null)
            {
                this.Errors.Add(new ValidationError("No Agency entered to download from portal", "PolicyNo"));
            }

            if (agency != null && (!agency.Dob.HasValue || string.IsNullOrEmpty(agency.NewPortalUserName) || string.IsNullOrEmpty(agency.NewPortalPassword)))
            {
                // The message names the stored policy's agency code when there is one, otherwise
                // the default agency's own code.
                this.Errors.Add(new ValidationError("Portal Login details not entered for Agency " + (tmpMiniPolicy?.Agency ?? agency.AgencyCode), "PolicyNo"));
            }
            // Every error added here uses the PolicyNo property, so focus goes to the policy
            // number field whenever validation fails.
            if (this.Errors.Count() > 0)
            {
                this.FocussedName = this.Errors[0].Property;
            }
        }

        private void RemoveErrors(Fields field)
        {
            if (field == Fields.All)
            {
                this.Errors.Clear();
            }
            else
            {
                string tmpFieldString = field.ToString();
                // Walks backwards so that RemoveAt does not shift an unchecked element into the
                // slot just examined; with matches at 1 and 2, a forward loop would remove 1 and
                // then skip the element moved into 1.
                for (int i = this.Errors.Count - 1; i >= 0; i--)
                {
                    if (this.Errors[i].Property == tmpFieldString)
                    {
                        this.Errors.RemoveAt(i);
                    }
                }
            }
        }

        private string _focussedName;
        public string FocussedName
        {
            get => _focussedName;
            set { _focussedName = value; RaisePropertyChanged(() => FocussedName); }
        }

        private bool _progressVisible;
        public bool ProgressVisible
        {
            get => _progressVisible;
            set { _progressVisible = value; RaisePropertyChanged(() => ProgressVisible); }
        }

        /// <summary>
        /// Shared between DownloadCommandExecute, which replaces it for each attempt, and DoCancel,
        /// which cancels it.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private bool _loginUsingMPin = true;
        /// <summary>
        /// Each read of the property builds a new command; the lambda starts DownloadCommandExecute
        /// and does not wait for it.
        /// </summary>
        public IMvxCommand DownloadCommand => new MvxCommand(() => DownloadCommandExecute());

        /// <summary>
        /// Runs one download attempt. The form is cleared and validated, the agency is chosen and
        /// re-read, and then the cached portal token decides between an immediate download and a
        /// login request published on the messenger. Every path ends with ProgressVisible false and
        /// _cts null.
        /// </summary>
        private async Task DownloadCommandExecute()
        {
            this.ProgressVisible = true;
            try
            {
                this.Refresh();
                // Validation results go to Errors for display; the steps below repeat the agency
                // lookup and stop on their own conditions rather than reading Errors.
                this.Validate(false);
                Agency agency = null;
                // True when the policy is downloaded as belonging to another agency. In that case
                // the default download agency is used, the portal's DownloadOthers call is made,
                // and the result is not saved locally.
                bool tmpOtherAgency = false;
                MiniPolicy tmpMiniPolicy = this._miniPolicyService.FindByPolicyNo(this._policyNo);
                // A missing stored policy, or one with no agency code, falls back to the default
                // download agency; if there is none, the attempt ends without adding an error
                // here.
                if (tmpMiniPolicy == null || string.IsNullOrEmpty(tmpMiniPolicy.Agency))
                {
                    tmpOtherAgency = true;
                    agency = _agencyService.DefaultAgencyForDataDownload();
                    if (agency == null)
                    {
                        return;
                    }
                }
                else if (string.IsNullOrEmpty(tmpMiniPolicy.Agency))
                {
                    tmpOtherAgency = true;
                    agency = _agencyService.DefaultAgencyForDataDownload();
                    if (agency == null)
                    {
                        return;
                    }
                }
                else
                {
                    // A stored agency code that matches no agency record is treated like a policy
                    // of another agency.
                    agency = this._agencyService.FindByAgencyCode(tmpMiniPolicy.Agency);
                    if (agency == null)
                    {
                        tmpOtherAgency = true;
                        agency = _agencyService.DefaultAgencyForDataDownload();
                        if (agency == null)
                        {
                            return;
                        }
                    }
                    else
                    {
                        tmpOtherAgency = false;
                    }
                }

                // If for some reason Agency is still null, then return...
                if (agency == null || string.IsNullOrEmpty(agency.NewPortalUserName) || string.IsNullOrEmpty(agency.NewPortalPassword))
                {
                    return;
                }


                // Reloads the agency by Id so that the portal token and token date checked below
                // are the latest stored values.
                agency = this._agencyService.FindById(agency.Id);
                IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(this.ReportProgress);
                this.ViewType = ShowView.ProgressView;
                // Each attempt gets a fresh token source that DoCancel can cancel; it is disposed
                // when the block ends.
                using (this._cts = new CancellationTokenSource())
                {
                    try
                    {
                        if (agency != null && !string.IsNullOrEmpty(agency.PortalToken))
                        {
                            // The token is reused while its date plus PORTAL_TOKEN_VALIDITY
                            // minutes is not yet past. A null token date makes the lifted
                            // comparison false, so that case falls through to login. For example,
                            // with a validity of 30 minutes and a token set at 10:00, a download
                            // at 10:25 reuses the token and one at 10:31 publishes a login
                            // request.
                            if (agency.PortalTokenDate?.AddMinutes(Constants.PORTAL_TOKEN_VALIDITY) >= DateTime.Now)
                            {
                                await DownloadPolicyAsync(agency, tmpOtherAgency, this._cts.Token);
                                // The return still runs the finally below before leaving.
                                return;
                            }
                        }

                        // Login is left to the subscriber of this message; this method does not
                        // wait for it.
                        Messenger.Publish(new PerformLoginMessage(this, agency.NewPortalUserName, agency.NewPortalPassword));
                    }
                    catch (OperationCanceledException)
                    {
                        // Errors caught here are shown against the policy number field.
                        this.Errors.Add(new ValidationError("Operation Cancelled", "PolicyNo"));
                    }
                    catch (InvalidUsernamePasswordException ex)
                    {
                        this.Errors.Add(new ValidationError(ex.Message, "PolicyNo"));
                    }
                    catch (InvalidOTPException ex)
                    {
                        this.Errors.Add(new ValidationError(ex.Message, "PolicyNo"));
                        this.DoCancel.Execute(null);
                    }
                    catch (Exception ex)
                    {
                        this.Errors.Add(new ValidationError(ex.Message, "PolicyNo"));
                    }
                    finally
                    {
                        // Runs on every path, including a successful download. ProgressVisible is
                        // still true at this point, so DoCancel takes its cancelling branch: it
                        // cancels this attempt's token source and returns ViewType to AgencyView.
                        this.DoCancel.Execute(null);
                    }
                }

                this._cts = null;
            }
            finally
            {
                // Cleared last so that DoCancel above still sees an attempt in progress.
                this.ProgressVisible = false;
                this._cts = null;
            }
        }

        /// <summary>
        /// Time of the most recent portal request that returned; it is set whether or not a record
        /// came back.
        /// </summary>
        private DateTime _successfulTokenUsedAt = DateTime.Now;

        /// <summary>
        /// Downloads one policy using an existing portal token. Policies of another agency go
        /// through DownloadOthers and are only displayed. Own policies get the agency code stamped
        /// on them and are saved as a MiniPolicy before display. A null record leaves the form as
        /// Refresh left it.
        /// </summary>
        private async Task DownloadPolicyAsync(Agency agency, bool otherAgency, CancellationToken cancellationToken)
        {
            NewPolicyDownloadNewPortal download = new NewPolicyDownloadNewPortal();
            // Progress<T> posts each report to the synchronization context that is current when it
            // is created, so when this runs on the UI thread, ReportProgress updates
            // ProgressStatus there.
            IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(this.ReportProgress);
            this.ViewType = ShowView.ProgressView;
            string tmpPortalToken = agency.PortalToken;
            // Stops before contacting the portal if DoCancel has already fired;
            // ThrowIfCancellationRequested raises OperationCanceledException, which the caller
            // turns into an Operation Cancelled error.
            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            this.PercentageCompleted = 50;

            PortalDataImportPolicyRecord policyRecord;
            if (otherAgency)
            {
                policyRecord = await download.DownloadOthers
                    (this._policyNo,
                    tmpPortalToken,
                    cancellationToken,
                    progress);
            }
            else
            {
                policyRecord = await download.Download
                        (this._policyNo,
                        tmpPortalToken,
                        cancellationToken,
                        progress);
            }


            this._successfulTokenUsedAt = DateTime.Now;

            if (policyRecord != null)
            {
                if (!otherAgency)
                {
                    // The stored MiniPolicy needs the agency that the token belongs to, so it is
                    // set before saving.
                    policyRecord.Agency = agency.AgencyCode;
                    // Awaited so the save finishes before the form shows the record; a save
                    // failure reaches the caller's catch, and nothing is displayed.
                    await this.SavePolicyAsync(policyRecord, cancellationToken);
                }
                this._portalDataImportPolicyRecord = policyRecord;
                this.UpdateFromPolicyRecord(policyRecord);
                this.DownloadSuccessful = true;
            }
        }

        /// <summary>
        /// Copies a downloaded record into the displayed properties and derives the dues. Claimed,
        /// surrendered or matured policies show no maturity date, FUP or dues. For other policies,
        /// dues are worked out only when FUP is before today and still inside the premium paying
        /// term: installment count, premium due, late fee, GST on premiums, GST on the late fee,
        /// and their sum. ServiceTax is added to rather than set, so it must start at zero, as
        /// Refresh leaves it.
        /// </summary>
        public void UpdateFromPolicyRecord(PortalDataImportPolicyRecord tmpPolicyRecord)
        {
            this.PolicyNo = tmpPolicyRecord.PolicyNo;
            // In a .NET custom format the slash is replaced by the current culture's date
            // separator, so the shown text follows the device culture.
            this.Doc = tmpPolicyRecord.Doc.ToString("dd/MM/yyyy");
            this.Holder = tmpPolicyRecord.HolderName;

            this.Dob = tmpPolicyRecord.Dob.ToString("dd/MM/yyyy");
            this.HolderAge = tmpPolicyRecord.Age;
            this.Plan = tmpPolicyRecord.PlanNo;
            // PlanNo was just copied into Plan, so this tests PlanNo. With PlanNo 100 and PlanName
            // Sample the result is 100 (Sample); with a null PlanNo only the name is shown.
            if (tmpPolicyRecord.PlanName != null)
            {
                this.Plan = this.Plan != null
                    ? tmpPolicyRecord.PlanNo + " (" + tmpPolicyRecord.PlanName + ")"
                    : tmpPolicyRecord.PlanName ?? "";
            }
            // Shows the term and the premium paying term together; for example, 20 and 15 give 20
            // / 15.
            this.Term = tmpPolicyRecord.Term + " / " + tmpPolicyRecord.Ppt;
            this.PlanMode = tmpPolicyRecord.Mode.ToString();
            this.Sa = tmpPolicyRecord.Sa;
            this.Premium = tmpPolicyRecord.Premium;
            this.Agency = tmpPolicyRecord.Agency;
            this.Branch = tmpPolicyRecord.Branch;
            this.PolicyStatus = tmpPolicyRecord.StatusShortDesc;
            this.Add1 = tmpPolicyRecord.Add1;
            this.Add2 = tmpPolicyRecord.Add2;
            this.Add3 = tmpPolicyRecord.Add3;
            this.Zip = tmpPolicyRecord.Zip;
            this.FundType = tmpPolicyRecord.FundType;
            this.NoOfUnits = tmpPolicyRecord.NoOfUnits;
            this.Bonus = tmpPolicyRecord.Bonus;
            this.InterimBonus = tmpPolicyRecord.InterimBonus;
            this.Fab = tmpPolicyRecord.Fab;
            this.Ga = tmpPolicyRecord.Ga;
            this.La = tmpPolicyRecord.La;
            this.Nominee = tmpPolicyRecord.Nominee;
            this.NomineeAge = tmpPolicyRecord.NomineeAge.ToString();
            this.NomineeRelationship = tmpPolicyRecord.NomineeRelationship;
            // Only the single letters F, M and W are expanded; any other code is shown as
            // received.
            if (tmpPolicyRecord.NomineeRelationship == "F")
            {
                this.NomineeRelationship = "Father";
            }
            else if (tmpPolicyRecord.NomineeRelationship == "M")
            {
                this.NomineeRelationship = "Mother";
            }
            else if (tmpPolicyRecord.NomineeRelationship == "W")
            {
                this.NomineeRelationship = "Wife";
            }
            this.NomineeShare = tmpPolicyRecord.NomineeShare;

            // For closed policies the date and dues fields keep the values set by Refresh, so
            // nothing is shown as payable.
            if (tmpPolicyRecord.Status == TalsaRo.Core.PolicyStatus.Claimed || tmpPolicyRecord.Status == TalsaRo.Core.PolicyStatus.Surrendered || tmpPolicyRecord.Status == TalsaRo.Core.PolicyStatus.Matured)
            {
                LastDateOfPayment = string.Empty;
                MaturityDate = string.Empty;
                return;
            }

            // DateTime.MinValue marks a record without a maturity date.
            if (tmpPolicyRecord.MaturityDate > DateTime.MinValue)
            {
                this.MaturityDate = tmpPolicyRecord.MaturityDate.ToString("dd/MM/yyyy");
            }
            else
            {
                this.MaturityDate = string.Empty;
            }

            // Dues exist only while FUP is before the end of the premium paying term. For example,
            // with a 15 year paying term the limit is the commencement date plus 15 years, and an
            // FUP on or after that limit means every premium is paid. An FUP of MinValue is
            // treated as unknown.
            if (tmpPolicyRecord.Doc.AddYears(tmpPolicyRecord.Ppt) > tmpPolicyRecord.Fup && tmpPolicyRecord.Fup > DateTime.MinValue)
            {
                this.Fup = tmpPolicyRecord.Fup.ToString("dd/MM/yyyy");
                // An FUP of today or later shows the FUP but leaves every amount at zero.
                if (tmpPolicyRecord.Fup < DateTime.Today)
                {
                    this.InstallmentsPending = Helper.Installments(
                        tmpPolicyRecord.Fup,
                        DateTime.Today,
                        tmpPolicyRecord.Mode);

                    // This branch runs only when FUP is before today, so today plus one month is
                    // always on or after FUP, and a zero count becomes 1; an overdue FUP therefore
                    // always shows at least one installment.
                    if (this.InstallmentsPending == 0)
                    {
                        DateTime tmpDate = DateTime.Today;
                        if (tmpDate.AddMonths(1).Ticks >= tmpPolicyRecord.Fup.Ticks)
                        {
                            this.InstallmentsPending = 1;
                        }
                    }

                    // For example, 3 pending installments of 2,500 give 7,500.
                    this.TotalPremiumDue = this.InstallmentsPending * tmpPolicyRecord.Premium;
                    // No late fee is charged while today is on or before the FUP extended by the
                    // plan's grace period.
                    if (TalsaRo.Core.Helpers.LateFee.FupAfterGracePeriod(tmpPolicyRecord.PlanNo,
                            tmpPolicyRecord.Mode,
                            tmpPolicyRecord.Fup) >= DateTime.Today)
                    {
                        this.LateFee = 0;
                    }
                    else
                    {
                        decimal tmpLateFee =
                            TalsaRo.Core.Helpers.LateFee.LateFeeCalculation
                                (tmpPolicyRecord.PlanNo,
                                 tmpPolicyRecord.Fup,
                                 tmpPolicyRecord.Mode,
                                 tmpPolicyRecord.Premium,
                                 DateTime.Today,
                                 this.InstallmentsPending);
                        // A negative result from the helper is clamped to zero.
                        this.LateFee = tmpLateFee > 0 ? tmpLateFee : 0;
                    }

                    // A failure while building the plan or computing GST is passed on to the
                    // caller, so an understated revival total is not shown.
                    try
                    {
                        PolicyDetail tmpPolicyDetail = new PolicyDetail
                        {
                            Doc = tmpPolicyRecord.Doc,
                            Term = tmpPolicyRecord.Term,
                            Ppt = tmpPolicyRecord.Ppt,
                            Mode = tmpPolicyRecord.Mode,
                            Premium = tmpPolicyRecord.Premium,
                        };

                        // These plan numbers are priced for GST with the plan 814 instance; every
                        // other plan uses its own instance from the factory.
                        if (tmpPolicyRecord.PlanNo == "808"
                            || tmpPolicyRecord.PlanNo == "812"
                            || tmpPolicyRecord.PlanNo == "809"
                            || tmpPolicyRecord.PlanNo == "813")
                        {
                            tmpPolicyDetail.Plan = this._planFactory.CreateInstance("814");
                        }
                        else
                        {
                            tmpPolicyDetail.Plan = this._planFactory.CreateInstance(tmpPolicyRecord.PlanNo);
                        }
                        // GST is summed per installment, each at its own due date: installment i
                        // falls MonthsInMode times i months after FUP. For example, if
                        // MonthsInMode returns 3, three installments are taxed at FUP, FUP plus 3
                        // months and FUP plus 6 months.
                        for (int i = 0; i < this.InstallmentsPending; i++)
                        {
                            this.ServiceTax = this.ServiceTax + tmpPolicyDetail.Plan.ServiceTax(
                                    tmpPolicyRecord.Premium,
                                    tmpPolicyDetail,
                                    tmpPolicyRecord.Fup.AddMonths(i * Helper.MonthsInMode(tmpPolicyRecord.Mode)),
                                    DateTime.Today);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    // SeviceTax for LateFee
                    this.LateFeeServiceTax = 0;
                    // LateFeeServiceTax was just reset, unlike ServiceTax, so it stays zero when
                    // there is no late fee.
                    if (this.LateFee != 0)
                    {
                        PolicyDetail tmpPolicyDetail = new PolicyDetail
                        {
                            Doc = tmpPolicyRecord.Doc,
                            Term = tmpPolicyRecord.Term,
                            Ppt = tmpPolicyRecord.Ppt,
                            Mode = tmpPolicyRecord.Mode,
                            Premium = tmpPolicyRecord.Premium,
                            Fup = tmpPolicyRecord.Fup
                        };
                        // Late fee GST is always worked out with the plan 814 instance, whatever
                        // the policy's own plan.
                        tmpPolicyDetail.Plan = this._planFactory.CreateInstance("814");
                        // The installment count is recomputed from FUP and today, so the
                        // zero-to-one adjustment applied to InstallmentsPending above does not
                        // reach this call.
                        this.LateFeeServiceTax =
                            TalsaRo.Core.Helpers.LateFeeServiceTax.Amount(tmpPolicyDetail,
                            DateTime.Today,
                            Helper.Installments(tmpPolicyRecord.Fup, DateTime.Today, tmpPolicyDetail.Mode));
                    }

                    // For example, 7,500 premium due, 150 late fee, 337.50 GST on premium and 27
                    // GST on the late fee give 8,014.50.
                    this.TotalRevivalAmount = TotalPremiumDue + this.LateFee + this.ServiceTax + this.LateFeeServiceTax;
                }
            }
        }

        /// <summary>
        /// Each read of the property builds a new command.
        /// </summary>
        public IMvxCommand ShareCommand => new MvxCommand(() => this.DoShare());

        /// <summary>
        /// Builds plain text from the displayed values, one labelled line each, and passes it to
        /// the platform share task. The first ten lines are written every time; later amounts
        /// appear only when positive, and later text fields only when not empty.
        /// </summary>
        private void DoShare()
        {
            StringBuilder tmpResult = new StringBuilder();
            tmpResult.AppendLine("Policy No: " + this.PolicyNo);
            tmpResult.AppendLine("Commencement Date: " + this.Doc);
            tmpResult.AppendLine("Name: " + this.Holder + " (Age: " + this.HolderAge + ")");
            tmpResult.AppendLine("Plan: " + this.Plan);
            tmpResult.AppendLine("Term: " + this.Term);
            tmpResult.AppendLine("Mode: " + this.PlanMode);
            tmpResult.AppendLine("Sa: " + this.Sa.ToString());
            tmpResult.AppendLine("Premium: " + this.Premium.CurrencyFormat(false, false));
            tmpResult.AppendLine("Status: " + this.PolicyStatus);
            // The maturity line is written even when MaturityDate is empty, as it is for closed
            // policies.
            tmpResult.AppendLine("Maturity On: " + MaturityDate);
            if (!string.IsNullOrEmpty(this.Fup))
            {
                tmpResult.AppendLine("FUP: " + this.Fup);
            }

            if (InstallmentsPending > 0)
            {
                tmpResult.AppendLine("Installments Pending: " + this.InstallmentsPending.ToString());
            }

            if (this.LateFee > 0)
            {
                tmpResult.AppendLine("Late Fee: " + this.LateFee.CurrencyFormat(false, false));
            }

            if (this.TotalPremiumDue > 0)
            {
                tmpResult.AppendLine("Total Premium Due: " + this.TotalPremiumDue.CurrencyFormat(false, false));
            }
            if (this.ServiceTax > 0)
            {
                tmpResult.AppendLine("GST (Premium): " + this.ServiceTax.CurrencyFormat(false, false));
            }
            if (this.LateFeeServiceTax > 0)
            {
                tmpResult.AppendLine("GST (Late Fee): " + this.LateFeeServiceTax.CurrencyFormat(false, false));
            }
            if (this.TotalRevivalAmount > 0)
            {
                tmpResult.AppendLine("Net Premium Due: " + this.TotalRevivalAmount.CurrencyFormat(false, false));
            }

            if (this.Bonus > 0)
            {
                tmpResult.AppendLine("Bonus: " + this.Bonus.CurrencyFormat(false, false));
            }
            if (this.InterimBonus > 0)
            {
                tmpResult.AppendLine("Interim Bonus: " + this.InterimBonus.CurrencyFormat(false, false));
            }
            if (this.Fab > 0)
            {
                tmpResult.AppendLine("F.A.B.: " + this.Fab.CurrencyFormat(false, false));
            }
            if (this.Ga > 0)
            {
                tmpResult.AppendLine("Guaranteed Addition: " + this.Ga.CurrencyFormat(false, false));
            }
            if (this.La > 0)
            {
                tmpResult.AppendLine("Loyalty: " + this.La.CurrencyFormat(false, false));
            }


            if (!string.IsNullOrEmpty(this.Nominee))
            {
                tmpResult.AppendLine("Nominee: " + this.Nominee);
            }

            if (!string.IsNullOrEmpty(this.Add1))
            {
                tmpResult.AppendLine("Add1: " + this.Add1);
            }

            if (!string.IsNullOrEmpty(this.Add2))
            {
                tmpResult.AppendLine("Add2: " + this.Add2);
            }

            if (!string.IsNullOrEmpty(this.Add3))
            {
                tmpResult.AppendLine("Add3: " + this.Add3);
            }

            if (!string.IsNullOrEmpty(this.Zip))
            {
                tmpResult.AppendLine("Pincode: " + this.Zip);
            }
            // The builder always holds the labelled lines above, so the share call is reached on
            // every run.
            if (!string.IsNullOrWhiteSpace(tmpResult.ToString()))
            {
                Mvx.Resolve<IMvxShareTask>().ShareShort(tmpResult.ToString());
            }
        }

        /// <summary>
        /// Cancels a running attempt; when idle, it returns to the agency view unless the changes
        /// register view is showing. While an attempt is running, _cts is the source created for
        /// that attempt.
        /// </summary>
        public IMvxCommand DoCancel => new MvxCommand(() =>
        {
            if (this.IsBusy || this.ProgressVisible)
            {
                // With true, the first exception thrown by a registered cancellation callback
                // propagates at once, and the remaining callbacks are not run.
                this._cts.Cancel(true);
                this.IsBusy = false;
                this.ViewType = ShowView.AgencyView;
            }
            else
            {
                if (this._viewType != ShowView.ChangesRegisterView)
                {
                    this.ViewType = ShowView.AgencyView;
                }
            }
        });

        /// <summary>
        /// Saves the record kept from the last successful download and does nothing before one
        /// exists. The save task is not awaited, so the toast appears as soon as the save starts.
        /// </summary>
        public ICommand PolicySaveCommand => new MvxCommand(() =>
        {
            if (_portalDataImportPolicyRecord != null)
            {
                this.DoPolicySave(this._portalDataImportPolicyRecord);
                UserDialogs.Instance.Toast("Policy " + _portalDataImportPolicyRecord.PolicyNo + " Saved...");
            }
        });

        /// <summary>
        /// Runs SavePolicy through Task.Factory.StartNew and completes when it does; with the
        /// default scheduler current, the database work runs off the calling thread.
        /// </summary>
        public async Task DoPolicySave(PortalDataImportPolicyRecord policy)
        {
            await System.Threading.Tasks.Task.Factory.StartNew(() => this.SavePolicy(policy));
        }

        /// <summary>
        /// Does the same work as DoPolicySave; the download path awaits this one so the save
        /// finishes before the form is filled.
        /// </summary>
        public async Task SavePolicyAsync(PortalDataImportPolicyRecord policy, CancellationToken token)
        {
            await System.Threading.Tasks.Task.Factory.StartNew(() => this.SavePolicy(policy));
        }

        /// <summary>
        /// Upserts by policy number. An existing MiniPolicy is updated in place; otherwise a new
        /// one is created with this number and marked in use. The helper then applies the
        /// downloaded record to it before Save.
        /// </summary>
        public void SavePolicy(PortalDataImportPolicyRecord p)
        {
            MiniPolicy tmpMiniPolicy = this._miniPolicyService.FindByPolicyNo(p.PolicyNo);
            if (tmpMiniPolicy == null)
            {
                tmpMiniPolicy = new MiniPolicy();
                tmpMiniPolicy.PolicyNo = p.PolicyNo;
                tmpMiniPolicy.InUse = true;
            }
            PortalDownloadHelper.UpdateMiniPolicy(tmpMiniPolicy, p);
            this._miniPolicyService.Save(tmpMiniPolicy);
        }

        /// <summary>
        /// Target of the Progress&lt;ProgressRecord&gt; instances; it only copies the display text,
        /// so PercentageCompleted is not driven from here.
        /// </summary>
        private void ReportProgress(ProgressRecord pr) => this.ProgressStatus = pr.DisplayText;
    }
}
