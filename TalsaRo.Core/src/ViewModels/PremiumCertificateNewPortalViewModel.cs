/*
 * Drives a form where the user enters a policy number and picks one of three financial-year
 * ranges, then downloads that policy's premium certificate from the new portal. Validate checks
 * that the policy is in the local register and that its agency has a date of birth and portal
 * credentials. DownloadCommandExecute then downloads directly if the agency's stored portal token
 * is still within its validity window; otherwise it publishes a PerformLoginMessage carrying the
 * agency's credentials. Progress text flows from the downloader through ReportProgress into
 * ProgressStatus, and a non-empty result file is announced with PolicyDownloadSuccessMessage. The
 * current download's CancellationTokenSource sits in _cts, which DoCancel uses to cancel while the
 * progress panel is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Exceptions;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Xamarin.Essentials;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// The string navigation parameter is the policy number, received in Prepare.
    /// </summary>
    public class PremiumCertificateNewPortalViewModel : BaseEntryFormViewModel<string>
    {
        #region Interface Services

        private readonly ISettingService _settingService;
        private readonly IPolicyStatusSettingService _policyStatusSettingService;
        private readonly IAgencyService _agencyService;
        private readonly IMiniPolicyService _miniPolicyService;
        private readonly IMvxJsonConverter _jsonConverter;
        /// <summary>
        /// Loaded once in the constructor; its PdfDirectory seeds DestinationDirectory.
        /// </summary>
        private GeneralSetting _generalSetting;
        private Entities.Plans.IPlanFactory _planFactory;

        #endregion

        #region Fields

        private bool _isBusy;
        private int _progress ;
        /// <summary>
        /// Holds the source for the download in flight. DownloadCommandExecute swaps in a new one
        /// per run and sets it to null when that run ends.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private StringRecord _date;
        private ObservableCollection<StringRecord> _dates = new ObservableCollection<StringRecord>();
        private bool _downloadSuccessful;
        private bool _loginUsingMPin = true;
        private readonly LoginNewPortal _loginService = new LoginNewPortal();
        private int _percentageCompleted;
        /// <summary>
        /// Refreshed after each successful download.
        /// </summary>
        private DateTime _successfulTokenUsedAt = DateTime.Now;
        private string _destinationDirectory = string.Empty;
        private ShowView _viewType = ShowView.AgencyView;
        private string _focussedName;
        private bool _progressVisible;
        private string _progressStatus = string.Empty;
        private string _policyNo = string.Empty;
        private string _otp = string.Empty;

        #endregion

        #region Enumerators

        /// <summary>
        /// RemoveErrors matches a member's ToString() against each error's Property. All clears
        /// every error instead.
        /// </summary>
        private enum Fields
        {
            PolicyNo,
            Year,
            All
        }

        /// <summary>
        /// AgencyView starts at 1, so the default enum value 0 is not a named view.
        /// </summary>
        private enum ShowView
        {
            AgencyView = 1,
            ProgressView,
            ChangesRegisterView,
            BrowserView
        }

        #endregion

        /// <summary>
        /// UpdateDates runs last, so the year list is filled and its first entry selected before
        /// any binding reads Date.
        /// </summary>
        public PremiumCertificateNewPortalViewModel(ISettingService settingService,
            IPolicyStatusSettingService policyStatusSettingService, IAgencyService agencyService,
            IMiniPolicyService miniPolicyService, IGeneralSettingService generalSettingService,
            IMvxJsonConverter jsonConverter, Entities.Plans.IPlanFactory planFactory)
        {
            this._settingService = settingService;
            this._policyStatusSettingService = policyStatusSettingService;
            this._agencyService = agencyService;
            this._miniPolicyService = miniPolicyService;
            this._jsonConverter = jsonConverter;
            this._planFactory = planFactory;
            this._generalSetting = generalSettingService.FindById();
            DestinationDirectory = _generalSetting.PdfDirectory;
            UpdateDates();
        }

        public override void Prepare(string policyNo)
        {
            // A null or empty argument keeps the existing policy number, which starts as an empty
            // string.
            if (!string.IsNullOrEmpty(policyNo))
            {
                PolicyNo = policyNo;
            }
        }
         

        public string DestinationDirectory
        {
            get { return _destinationDirectory; }
            set
            {
                _destinationDirectory = value;
                RaisePropertyChanged(() => DestinationDirectory);
            }
        }
        
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                RaisePropertyChanged(() => Progress);
            }
        }
        

        public string PolicyNo
        {
            get { return _policyNo; }
            set
            {
                // Notifies only on a real change, so rebinding the same number raises nothing.
                if (_policyNo != value)
                {
                    _policyNo = value;
                    RaisePropertyChanged(() => PolicyNo);
                }
            }
        }

        

      
       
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

       

        /// <summary>
        /// Private and raises no change notification, so view switches here are internal state
        /// only.
        /// </summary>
        private ShowView ViewType
        {
            get { return _viewType; }
            set
            {
                _viewType = value;
            }
        }

        /// <summary>
        /// Unlike most properties here, setting this raises no property-changed notification.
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

        public ObservableCollection<StringRecord> Dates
        {
            // When the field is null, this returns a fresh empty collection that is not stored in
            // the field.
            get { return _dates ?? new ObservableCollection<StringRecord>(); }
            set
            {
                _dates = value;
                RaisePropertyChanged(() => Dates);
            }
        }

        public string ProgressStatus
        {
            get { return _progressStatus; }
            set
            {
                _progressStatus = value;
                RaisePropertyChanged(() => ProgressStatus);
            }
        }

        /// <summary>
        /// Every assignment, even of the same value, immediately starts a download attempt.
        /// DoCancel therefore clears the _otp field directly rather than going through this setter.
        /// </summary>
        public string Otp
        {
            get { return _otp; }
            set
            {
                _otp = value;
                RaisePropertyChanged(() => Otp);
                DownloadCommand.Execute(null);
            }
        }

        public override void Refresh()
        {

        }

        /// <summary>
        /// Rebuilds Errors from scratch. Every error targets PolicyNo, so FocussedName always ends
        /// up as that property name when anything fails. The register lookup runs even when the
        /// number is blank.
        /// </summary>
        public void Validate(bool limitedValidation)
        {
            RemoveErrors(Fields.All);
            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new Entities.Rules.ValidationError("Enter Policy No", nameof(PolicyNo)));
            }
          
            MiniPolicy miniPolicy = _miniPolicyService.FindByPolicyNo(_policyNo);
            if (miniPolicy == null)
            {
                Errors.Add(new Entities.Rules.ValidationError("Policy No entered must be present in policy register to download",
                    nameof(PolicyNo)));
            }
            else
            {
                var agency = _agencyService.FindByAgencyCode(miniPolicy.Agency);
                if (agency == null)
                {
                    Errors.Add(new Entities.Rules.ValidationError("Premium Certificate available for own agency policy",
                        nameof(PolicyNo)));
                }
                else if (!agency.Dob.HasValue || string.IsNullOrEmpty(agency.NewPortalUserName) || string.IsNullOrEmpty(agency.NewPortalPassword))
                {
                    Errors.Add(new Entities.Rules.ValidationError("Portal Login details not entered for Agency " + miniPolicy.Agency,
                    nameof(PolicyNo)));
                }
            }

            if (Errors.Count > 0)
            {
                FocussedName = Errors[0].Property;
            }
        }

        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
                return;
            }
            string fieldName = field.ToString();
            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for (int cc = Errors.Count - 1; cc >= 0; cc--)
            {
                if (Errors[cc].Property == fieldName)
                {
                    Errors.RemoveAt(cc);
                }
            }
        }

        public string FocussedName
        {
            get { return _focussedName; }
            set
            {
                _focussedName = value;
                RaisePropertyChanged(() => FocussedName);
            }
        }

        public bool ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                RaisePropertyChanged(() => ProgressVisible);
            }
        }

        public ICommand DownloadCommand
        {
            // Each read builds a new command. The lambda discards the returned Task, so Execute
            // returns at the first await inside DownloadCommandExecute.
            get { return new MvxCommand(() => DownloadCommandExecute());}
        }

        /// <summary>
        /// Validates first and then runs one download attempt under its own
        /// CancellationTokenSource. All failures are turned into PolicyNo validation errors instead
        /// of propagating.
        /// </summary>
        private async Task DownloadCommandExecute()
        {
            ProgressVisible = true;
            CancellationTokenSource cts = null;
            try
            {
                Refresh();
                Validate(false);
                // Returning here leaves cts null. The outer finally then nulls _cts only if _cts
                // is already null, so an earlier source stays in place.
                if (ErrorCount > 0)
                {
                    return;
                }
                // The using block disposes this source on exit; DoCancel in the finally below
                // still calls Cancel on it before disposal while it is the current source, and
                // _cts is nulled afterwards so later cancels cannot reach a disposed source.
                cts = new CancellationTokenSource();
                using (_cts = cts)
                {
                    try
                    {
                        MiniPolicy miniPolicy = _miniPolicyService.FindByPolicyNo(_policyNo);
                        var agency = _agencyService.FindByAgencyCode(miniPolicy.Agency);
                        // The token counts as valid only when it is non-empty, it has a date, and
                        // that date plus Constants.PORTAL_TOKEN_VALIDITY minutes is not yet past.
                        if (agency != null && !string.IsNullOrEmpty(agency.PortalToken) && agency.PortalTokenDate.HasValue && agency.PortalTokenDate.Value.AddMinutes(Constants.PORTAL_TOKEN_VALIDITY) >= DateTime.Now)
                        {
                            await DownloadPolicyAsync(agency, _cts.Token);
                            return;
                        }
                        // Login is not awaited here. The inner finally still runs DoCancel, which
                        // cancels this run's source because ProgressVisible is still true.
                        Messenger.Publish(new PerformLoginMessage(this, agency.NewPortalUserName, agency.NewPortalPassword));

                    }
                    catch (OperationCanceledException)
                    {
                        Errors.Add(new Entities.Rules.ValidationError("Operation Cancelled",
                nameof(PolicyNo)));
                    }
                    catch (InvalidUsernamePasswordException iux)
                    {
                        Errors.Add(new Entities.Rules.ValidationError(iux.Message, nameof(PolicyNo)));
                    }
                    catch (InvalidOTPException iox)
                    {
                        Errors.Add(new Entities.Rules.ValidationError(iox.Message, nameof(PolicyNo)));
                        // DoCancel runs here and runs again in the finally below, because _cts
                        // still equals cts at that point.
                        DoCancel.Execute(null);
                    }
                    catch (Exception ex)
                    {
                        Errors.Add(new Entities.Rules.ValidationError(ex.Message,
                     nameof(PolicyNo)));
                    }
                    finally
                    {
                        // Cancels only if no newer run has replaced _cts, for example one started
                        // by the Otp setter while this one was awaiting.
                        if (_cts == cts)
                        {
                            DoCancel.Execute(null);
                        }
                    }
                }
                if (_cts == cts)
                {
                    _cts = null;
                }
            }
            finally
            {
                ProgressVisible = false;
                if (_cts == cts)
                {
                    _cts = null;
                }
            }
        }

        /// <summary>
        /// Throws InvalidTokenException when the token has expired; the caller's general catch
        /// shows its message. On success, the token date is reset to now and saved, so every
        /// successful download starts a new validity window for that agency.
        /// </summary>
        private async Task DownloadPolicyAsync(Entities.Agency agency, CancellationToken cancellationToken)
        {
            if(agency == null)
            {
                throw new ArgumentNullException("Agency must not be null");
            }
            // Progress<T> captures the current synchronization context when it is constructed, so
            // ReportProgress updates ProgressStatus on that context rather than on the
            // downloader's thread.
            IProgress<ProgressRecord> progress = new Progress<ProgressRecord>(ReportProgress);
            ViewType = ShowView.ProgressView;
            MiniPolicy miniPolicy = _miniPolicyService.FindByPolicyNo(_policyNo);
            if (miniPolicy == null)
            {
                return;
            }

            // With no agency code on the policy, this returns silently without an error or a
            // message.
            if (string.IsNullOrEmpty(miniPolicy.Agency))
            {
                return;
            }
            PremiumCertificateNewPortal ekyc = new PremiumCertificateNewPortal();
            var portalToken = string.Empty;
            if (agency.PortalTokenDate.HasValue && agency.PortalTokenDate.Value.AddMinutes(Constants.PORTAL_TOKEN_VALIDITY) >= DateTime.Now && !string.IsNullOrEmpty(agency.PortalToken))
            {
                portalToken = agency.PortalToken;
            }
            else
            {
                throw new InvalidTokenException("Unable to Login to Portal");
            }
            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            
            // Progress is coarse: 50 before the portal call and 100 after it, with finer detail
            // only in ProgressStatus.
            PercentageCompleted = 50;
            // _date.Caption is the selected range built by UpdateDates, in the form "Y-(Y+1)".
            var resultFile = await ekyc.Download(_policyNo, _date.Caption, miniPolicy.Agency, portalToken, cancellationToken, progress);
            _successfulTokenUsedAt = DateTime.Now;
            PercentageCompleted = 100;
            agency.PortalToken = portalToken;
            agency.PortalTokenDate = DateTime.Now;
            _agencyService.Save(agency);
            // A null or empty result still saves the refreshed token date but publishes no success
            // message.
            if (!string.IsNullOrEmpty(resultFile))
            { 
                Messenger.Publish(new PolicyDownloadSuccessMessage(this, _policyNo, resultFile));
            }
        }

        /// <summary>
        /// While busy or showing progress, this cancels the current source, clears busy and OTP,
        /// and returns to the agency view. Otherwise it returns to the agency view unless the
        /// changes-register view is showing.
        /// </summary>
        public ICommand DoCancel
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (IsBusy || ProgressVisible)
                    {
                        // The argument true makes Cancel throw an exception from a callback
                        // immediately, rather than gathering callback exceptions into an
                        // AggregateException.
                        _cts.Cancel(true);
                        IsBusy = false;
                        _otp = string.Empty;
                        ViewType = ShowView.AgencyView;
                    }
                    else
                    {
                        if (_viewType != ShowView.ChangesRegisterView)
                        {
                            ViewType = ShowView.AgencyView;
                        }
                    }
                });
            }
        }



        /// <summary>
        /// Only the display text is used; other fields of ProgressRecord are ignored.
        /// </summary>
        private void ReportProgress(ProgressRecord pr)
        {

            ProgressStatus =pr.DisplayText;
        }

        /// <summary>
        /// Builds three ranges, newest first, from the start year of the current financial year.
        /// For a start year Y they read "Y-(Y+1)", "(Y-1)-Y" and "(Y-2)-(Y-1)".
        /// </summary>
        private void UpdateDates()
        {
            // Writes the field directly, so no Dates notification is raised for the new
            // collection.
            _dates = new ObservableCollection<StringRecord>();
            int year = Helper.FinancialYearStartDate(DateTime.Now).Year;
            _dates.Add(new StringRecord( string.Format("{0}-{1}", year, year + 1))); 
            _dates.Add(new StringRecord(string.Format("{0}-{1}", year - 1, year))); 
            _dates.Add(new StringRecord(string.Format("{0}-{1}", year - 2, year - 1)));

            // Goes through the Date setter so the view is told the newest range is selected.
            Date = _dates[0];
        }
 
    }
}
