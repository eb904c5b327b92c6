/*
 * Drives a screen that looks up one insurance policy number on a server and shows one of six kinds
 * of result: a status image, a premium statement image for a chosen year, or surrender, loan,
 * vested bonus or revival figures. Each download command sets the shared request URL, heading and
 * download kind, then starts the matching async method. That method resets the view through
 * ShowProgress, validates input into Errors, calls IPolicyStatusService and copies the reply into
 * bindable properties. EnableDisable then picks which result panel is shown. SavePolicyStatus
 * writes the current image into the folder kept in PolicyStatusSetting, and DoShare sends a text
 * summary of the figures.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Share;
using TalsaRo.Core.Helpers;
using System.Net.Http;

namespace TalsaRo.Core.ViewModels
{
    public class PolicyStatusViewModel : BaseEntryFormViewModel
    {
        #region Private variables

        /// <summary>
        /// Does the server calls for every download kind; each call receives the URL stored in _url
        /// and a request record.
        /// </summary>
        private readonly IPolicyStatusService _policyStatusService;
        /// <summary>
        /// Ensures the save folder exists and writes downloaded image files into it.
        /// </summary>
        private readonly IMvxFileStore _fileStore;
        /// <summary>
        /// Loads and stores the PolicyStatusSetting record whose SaveToFolder gives the folder used
        /// when saving images.
        /// </summary>
        private IPolicyStatusSettingService _settingService;

        /// <summary>
        /// Full endpoint for the next request; each command sets it before starting its download
        /// method, which reads it.
        /// </summary>
        string _url = string.Empty;
        /// <summary>
        /// Server root computed once; every command appends an "api/..." path, for example
        /// "api/Loan".
        /// </summary>
        private readonly string _baseUrl = Constants.ServerUrl("http://portal.example/");
        /// <summary>
        /// Last requested kind. Summary reads it to choose lines, and ShowProgress and
        /// InitializeAllFieds read it to set IsYearRequired.
        /// </summary>
        private DownloadType _downloadType;

        private bool _isBusy;
        private bool _isYearRequired;
        /// <summary>
        /// Starts true so the input area shows before any download; EnableDisable sets it false
        /// after a successful result.
        /// </summary>
        private bool _clientAreaVisible = true;
        private bool _imageVisible;
        private bool _revivalVisible;
        private bool _otherVisible;
        private string _policyNo = string.Empty;
        private string _imageUrl = string.Empty;
        private StringRecord _date;
        /// <summary>
        /// Replaced by UpdateDates in the constructor, which puts an empty-text entry first so it
        /// can act as "no year chosen".
        /// </summary>
        private ObservableCollection<StringRecord> _dates = new ObservableCollection<StringRecord>();

        #endregion

        private string _destinationDirectory = string.Empty;
        /// <summary>
        /// Only a default; a successful image download changes it to "&lt;policy number&gt;.jpeg".
        /// </summary>
        private string _destinationFileName = "PolicyNo.jpeg";

        private PolicyStatusSetting _policyStatusSetting;

        private string _planNo = string.Empty;
        private decimal _amount;
        private string _fup;
        private int _installmentsDue;
        private decimal _premium;
        private decimal _totalPremiumDue;
        private decimal _lateFee;
        private decimal _totalRevivalAmount;
        private string _quotationValidUpto;
        private string _heading = string.Empty;

        /// <summary>
        /// The setting record must be readable here, because its SaveToFolder seeds
        /// DestinationDirectory. UpdateDates then fills the year list and selects its first, empty
        /// entry.
        /// </summary>
        public PolicyStatusViewModel(IPolicyStatusService policyStatusService, IPolicyStatusSettingService settingService, IMvxFileStore fileStore)
        {
            _policyStatusService = policyStatusService;
            _settingService = settingService;
            _fileStore = fileStore;

            PolicyStatusSetting = _settingService.FindById();
            DestinationDirectory = PolicyStatusSetting.SaveToFolder;
            UpdateDates();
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

        public bool IsYearRequired
        {
            get { return _isYearRequired; }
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

        public bool RevivalVisible
        {
            get { return _revivalVisible; }
            set
            {
                _revivalVisible = value;
                RaisePropertyChanged(() => RevivalVisible);
            }
        }

        public bool OtherVisible
        {
            get { return _otherVisible; }
            set
            {
                _otherVisible = value;
                RaisePropertyChanged(() => OtherVisible);
            }
        }


        /// <summary>
        /// A new policy number makes earlier figures and errors stale, so an actual change clears
        /// every result field, resets panel visibility and the year, and removes all errors before
        /// notifying. Setting the same value does nothing.
        /// </summary>
        public string PolicyNo
        {
            get { return _policyNo; }
            set
            {
                if (_policyNo != value)
                {
                    _policyNo = value;
                    InitializeAllFieds();
                    RemoveErrors(Fields.All);
                    RaisePropertyChanged(() => PolicyNo);
                }
            }
        }

        /// <summary>
        /// Holds the server image address. SavePolicyStatus downloads from it, and a blank value
        /// blocks saving.
        /// </summary>
        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                _imageUrl = value;
                RaisePropertyChanged(() => ImageUrl);

            }
        }

        /// <summary>
        /// Notifies only when the new value differs. The premium statement request sends this
        /// record's Caption as the year.
        /// </summary>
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

        public ObservableCollection<StringRecord> Dates
        {
            // Never returns null: a missing collection yields a fresh empty one, though it is not
            // stored.
            get { return _dates ?? new ObservableCollection<StringRecord>(); }
            set
            {
                _dates = value;
                RaisePropertyChanged(() => Dates);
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

        public string DestinationFileName
        {
            get { return _destinationFileName; }
            set
            {
                _destinationFileName = value;
                RaisePropertyChanged(() => DestinationFileName);

            }

        }

        /// <summary>
        /// Has no change notification, so bindings will not see SaveSetting's reload.
        /// </summary>
        public PolicyStatusSetting PolicyStatusSetting
        {
            get { return _policyStatusSetting; }
            set { _policyStatusSetting = value; }
        }


        /// <summary>
        /// A new command object is built on every get. The download task is started but not
        /// awaited, so the command returns at once and the method reports results through
        /// properties and Errors.
        /// </summary>
        public ICommand DownloadPolicyCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    _url = _baseUrl + "api/policystatus";
                    Heading = "Policy Status";
                    _downloadType = DownloadType.Policy;
                    DownloadStatusAsync();

                });
            }
        }

        #region others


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

        public decimal Amount
        {
            get { return _amount; }
            set
            {
                if (_amount != value)
                {
                    _amount = value;
                    RaisePropertyChanged(() => Amount);
                }
            }
        }

        public string Fup
        {
            get { return _fup; }
            set
            {
                _fup = value;
                RaisePropertyChanged(() => Fup);
            }
        }

        public int InstallmentsDue
        {
            get { return _installmentsDue; }
            set
            {
                _installmentsDue = value;
                RaisePropertyChanged(() => InstallmentsDue);
            }
        }

        public decimal Premium
        {
            get { return _premium; }
            set
            {
                _premium = value;
                RaisePropertyChanged(() => Premium);
            }
        }

        public decimal TotalPremiumDue
        {
            get { return _totalPremiumDue; }
            set
            {
                _totalPremiumDue = value;
                RaisePropertyChanged(() => TotalPremiumDue);
            }
        }

        public decimal LateFee
        {
            get { return _lateFee; }
            set
            {
                _lateFee = value;
                RaisePropertyChanged(() => LateFee);
            }
        }

        public decimal TotalRevivalAmount
        {
            get { return _totalRevivalAmount; }
            set
            {
                _totalRevivalAmount = value;
                RaisePropertyChanged(() => TotalRevivalAmount);
            }
        }

        public string QuotationValidUpto
        {
            get { return _quotationValidUpto; }
            set
            {
                _quotationValidUpto = value;
                RaisePropertyChanged(() => QuotationValidUpto);
            }
        }

        #endregion

        public string Heading
        {
            get { return _heading; }
            set
            {
                _heading = value;
                RaisePropertyChanged(() => Heading);
            }
        }

        /// <summary>
        /// Read-only view of the last requested download kind.
        /// </summary>
        public DownloadType DownloadKind { get { return _downloadType; } }

        /// <summary>
        /// Starts SavePolicyStatus; problems appear as alert dialogs, not as entries in Errors.
        /// </summary>
        public ICommand SavePolicyCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    SavePolicyStatus();
                });
            }
        }

        public ICommand DownloadPremiumStatementCommand
        {
            get
            {
                // IsYearRequired is set to true here, and ShowProgress sets it to true again
                // because the kind is PremiumStatement. The heading embeds the current Date
                // record's string form.
                return new MvxCommand(() =>
                {
                    IsYearRequired = true;
                    _downloadType = DownloadType.PremiumStatement;
                    Heading = String.Format("Premium Statement - {0}", Date);
                    _url = _baseUrl + "api/PremiumStatement";
                    DownloadPremiumStatementAsync();
                });
            }
        }

        #region Commands
        public ICommand DownloadSurrenderCommand
        {
            get
            {
                // ShowProgress later sets IsYearRequired to whether the kind is PremiumStatement,
                // so for this command it ends false.
                return new MvxCommand(() =>
                {
                    IsYearRequired = true;
                    _url = _baseUrl + "api/Surrender";
                    Heading = "Surrender";
                    _downloadType = DownloadType.Surrender;
                    DownloadSurrenderAsync();
                });
            }
        }

        public ICommand DownloadLoanCommand
        {
            get
            {
                // Same sequence as the surrender command; only the endpoint, heading, download
                // kind and method differ.
                return new MvxCommand(() =>
                {
                    IsYearRequired = true;
                    _url = _baseUrl + "api/Loan";
                    Heading = "Loan";
                    _downloadType = DownloadType.Loan;
                    DownloadLoanAsync();
                });
            }
        }

        public ICommand DownloadBonusCommand
        {
            get
            {
                // Same sequence as the surrender command, aimed at the vested bonus endpoint.
                return new MvxCommand(() =>
                {
                    IsYearRequired = true;
                    _url = _baseUrl + "api/VestedBonus";
                    Heading = "Vested Bonus";
                    _downloadType = DownloadType.Bonus;
                    DownloadBonusAsync();
                });
            }
        }

        public ICommand DownloadRevivalCommand
        {
            get
            {
                // Same sequence as the surrender command; the reply fills the revival fields
                // rather than PlanNo and Amount alone.
                return new MvxCommand(() =>
                {
                    IsYearRequired = true;
                    _url = _baseUrl + "api/Revival";
                    Heading = "Revival";
                    _downloadType = DownloadType.Revival;
                    DownloadRevivalAsync();
                });
            }
        }
        #endregion

        #region Commands Fetch Status
        /// <summary>
        /// Every error goes on the PolicyNo field, whether it comes from validation, an empty
        /// reply, a server status or an exception. IsBusy is cleared at the end on each of these
        /// paths.
        /// </summary>
        public async Task DownloadStatusAsync()
        {
            // Runs before validation, so any earlier result panel is hidden even when the policy
            // number turns out to be blank.
            ShowProgress();
            RemoveErrors(Fields.All);

            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new ValidationError("Enter Policy No", Fields.PolicyNo.ToString()));
            }
            else
            {
                // The system id and registration key come from the inherited Setting, so each
                // request is tied to this installation.
                PolicyStatusRecord r = new PolicyStatusRecord
                {
                    PolicyNo = _policyNo,
                    SystemId = Setting.SystemId,
                    RegistrationKey = Setting.RegistrationKey
                };
                try
                {
                    // A null reply means nothing came back and is shown as a retry message;
                    // exceptions from the call are caught below.
                    var result = await _policyStatusService.DownloadPolicyStatusAsync(_url, r);
                    if (result == null)
                    {
                        Errors.Add(new ValidationError("Unable to Download. Please try later", Fields.PolicyNo.ToString()));
                    }
                    else
                    {
                        // Only status code "1" counts as success. Any other code shows the
                        // server's StatusName text as the error.
                        if (result.StatusCode == "1")
                        {
                            ImageUrl = result.ImageUrl;
                            ImageVisible = true;
                            DestinationFileName = $"{PolicyNo}.jpeg";
                            // Publishes the new image address to subscribers; ShowProgress
                            // published "about:blank" earlier to clear the old one.
                            Messenger.Publish(new TextMessage(this, ImageUrl));
                            EnableDisable(DownloadType.Policy);
                        }
                        else
                        {
                            Errors.Add(new ValidationError(result.StatusName, Fields.PolicyNo.ToString()));
                        }

                    }
                }
                catch (Exception exception)
                {
                    Errors.Add(new ValidationError(exception.Message, Fields.PolicyNo.ToString()));
                }

            }
            IsBusy = false;
        }
        #endregion
        #region Commands Fetch PremiumStatement
        /// <summary>
        /// Unlike the other downloads, both checks run and add errors together, so a blank year and
        /// a blank number give two errors. The request is sent only when Errors is still empty
        /// after the RemoveErrors call above.
        /// </summary>
        public async Task DownloadPremiumStatementAsync()
        {
            ShowProgress();
            RemoveErrors(Fields.All);

            // The first year entry has empty text, so leaving it selected fails this check.
            if (string.IsNullOrWhiteSpace(_date.Caption))
            {
                Errors.Add(new ValidationError("Please Selected Year", Fields.PolicyNo.ToString()));
            }

            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new ValidationError("Enter Policy No", Fields.PolicyNo.ToString()));
            }

            if (Errors.Count == 0)
            {
                // The year goes to the server as the selected entry's caption text, for example
                // "2013-2014".
                PremiumStatementRecord r = new PremiumStatementRecord
                {
                    PolicyNo = _policyNo,
                    SystemId = Setting.SystemId,
                    RegistrationKey = Setting.RegistrationKey,
                    Date = _date.Caption
                };
                try
                {
                    var result = await _policyStatusService.DownloadPremiumStatementAsync(_url, r);
                    if (result == null)
                    {
                        Errors.Add(new ValidationError("Unable to Download. Please try later", Fields.PolicyNo.ToString()));
                    }
                    else
                    {
                        // Success handling matches DownloadStatusAsync but marks the result as a
                        // premium statement, which also shows the image panel.
                        if (result.StatusCode == "1")
                        {
                            ImageUrl = result.ImageUrl;
                            ImageVisible = true;
                            DestinationFileName = $"{PolicyNo}.jpeg";
                            Messenger.Publish(new TextMessage(this, ImageUrl));
                            EnableDisable(DownloadType.PremiumStatement);
                        }
                        else
                        {
                            Errors.Add(new ValidationError(result.StatusName, Fields.PolicyNo.ToString()));
                        }

                    }
                }
                catch (Exception exception)
                {
                    Errors.Add(new ValidationError(exception.Message, Fields.PolicyNo.ToString()));
                }
            }
            IsBusy = false;
        }
        #endregion
        #region Commands Fetch Surrender

        /// <summary>
        /// The reply has no status code check: any non-null result is shown. Its SurrenderValue
        /// becomes Amount.
        /// </summary>
        public async Task DownloadSurrenderAsync()
        {
            ShowProgress();
            RemoveErrors(Fields.All);

            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new ValidationError("Enter Policy No", Fields.PolicyNo.ToString()));
            }
            else
            {
                PolicyStatusRecord r = new PolicyStatusRecord
                {
                    PolicyNo = _policyNo,
                    SystemId = Setting.SystemId,
                    RegistrationKey = Setting.RegistrationKey
                };
                try
                {
                    var result = await _policyStatusService.DownloadSurrenderAsync(_url, r);
                    if (result == null)
                    {
                        Errors.Add(new ValidationError("Unable to Download. Please try later", Fields.PolicyNo.ToString()));
                    }
                    else
                    {
                        // Surrender, loan and bonus replies all land in the same PlanNo and Amount
                        // pair, so the most recent one wins.
                        PlanNo = result.PlanNo;
                        Amount = result.SurrenderValue;
                        EnableDisable(DownloadType.Surrender);
                    }
                }
                catch (Exception exception)
                {
                    Errors.Add(new ValidationError(exception.Message, Fields.PolicyNo.ToString()));
                }
            }
            IsBusy = false;
        }
        #endregion
        #region Commands Fetch Loan

        /// <summary>
        /// Same flow as DownloadSurrenderAsync, except the reply's LoanValue fills Amount.
        /// </summary>
        public async Task DownloadLoanAsync()
        {
            ShowProgress();
            RemoveErrors(Fields.All);


            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new ValidationError("Enter Policy No", Fields.PolicyNo.ToString()));
            }
            else
            {
                PolicyStatusRecord r = new PolicyStatusRecord
                {
                    PolicyNo = _policyNo,
                    SystemId = Setting.SystemId,
                    RegistrationKey = Setting.RegistrationKey
                };
                try
                {
                    var result = await _policyStatusService.DownloadLoanAsync(_url, r);
                    if (result == null)
                    {
                        Errors.Add(new ValidationError("Unable to Download. Please try later", Fields.PolicyNo.ToString()));
                    }
                    else
                    {
                        PlanNo = result.PlanNo;
                        Amount = result.LoanValue;
                        EnableDisable(DownloadType.Loan);
                    }
                }
                catch (Exception exception)
                {
                    Errors.Add(new ValidationError(exception.Message, Fields.PolicyNo.ToString()));
                }
            }
            IsBusy = false;
        }
        #endregion
        #region Commands Fetch Bonus

        /// <summary>
        /// Same flow as DownloadSurrenderAsync, except the reply's Amount fills Amount.
        /// </summary>
        public async Task DownloadBonusAsync()
        {
            ShowProgress();
            RemoveErrors(Fields.All);

            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new ValidationError("Enter Policy No", Fields.PolicyNo.ToString()));
            }
            else
            {
                PolicyStatusRecord r = new PolicyStatusRecord
                {
                    PolicyNo = _policyNo,
                    SystemId = Setting.SystemId,
                    RegistrationKey = Setting.RegistrationKey
                };
                try
                {
                    var result = await _policyStatusService.DownloadVestedBonusAsync(_url, r);
                    if (result == null)
                    {
                        Errors.Add(new ValidationError("Unable to Download. Please try later", Fields.PolicyNo.ToString()));
                    }
                    else
                    {
                        PlanNo = result.PlanNo;
                        Amount = result.Amount;
                        EnableDisable(DownloadType.Bonus);
                    }
                }
                catch (Exception exception)
                {
                    Errors.Add(new ValidationError(exception.Message, Fields.PolicyNo.ToString()));
                }

            }
            IsBusy = false;
        }
        #endregion
        #region Commands Fetch Revival

        /// <summary>
        /// Fills the revival panel fields from a non-null reply, again with no status code check.
        /// </summary>
        public async Task DownloadRevivalAsync()
        {
            ShowProgress();
            RemoveErrors(Fields.All);

            if (string.IsNullOrWhiteSpace(_policyNo))
            {
                Errors.Add(new ValidationError("Enter Policy No", Fields.PolicyNo.ToString()));
            }
            else
            {
                PolicyStatusRecord r = new PolicyStatusRecord
                {
                    PolicyNo = _policyNo,
                    SystemId = Setting.SystemId,
                    RegistrationKey = Setting.RegistrationKey
                };
                try
                {
                    var result = await _policyStatusService.DownloadRevivalAsync(_url, r);
                    if (result == null)
                    {
                        Errors.Add(new ValidationError("Unable to Download. Please try later", Fields.PolicyNo.ToString()));
                    }
                    else
                    {
                        // Stored as text formatted with Constants.DATEFORMAT, which both the view
                        // and Summary use as is.
                        Fup = $"{result.Fup.ToString(Constants.DATEFORMAT)}";
                        Premium = result.Premium;
                        InstallmentsDue = result.InstallmentsDue;
                        TotalPremiumDue = result.TotalPremiumAmount;
                        TotalRevivalAmount = result.TotalRevivalAmount;
                        PlanNo = result.PlanNo;
                        LateFee = result.LateFee;
                        // DateTime.MinValue, the default DateTime, is treated as "no validity
                        // date" and shown as an empty string instead of a formatted date.
                        if (result.QuotationValidUpto == DateTime.MinValue)
                        {
                            QuotationValidUpto = string.Empty;
                        }
                        else
                        {
                            QuotationValidUpto = $"{result.QuotationValidUpto.ToString(Constants.DATEFORMAT)}"; ;
                        }

                        EnableDisable(DownloadType.Revival);

                    }
                }
                catch (Exception exception)
                {
                    Errors.Add(new ValidationError(exception.Message, Fields.PolicyNo.ToString()));
                }

            }
            IsBusy = false;
        }

        #endregion

        /// <summary>
        /// Fields.All clears every error. Any other value removes only errors whose Property equals
        /// the enum name, for example "PolicyNo".
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
            }
            else
            {
                string name = field.ToString();
                // Walks backwards so RemoveAt does not shift the items still to be checked. With
                // errors [PolicyNo, PolicyNo], index 1 is removed, then index 0.
                for (var index = Errors.Count - 1; index >= 0; index--)
                {
                    if (Errors[index].Property == name)
                    {
                        Errors.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing PolicyNo resets fields only when it was not already empty, so the explicit call
        /// below makes sure the reset always happens.
        /// </summary>
        public override void Refresh()
        {
            PolicyNo = string.Empty;
            InitializeAllFieds();
        }

        /// <summary>
        /// Puts every result field back to empty or zero and shows the input area again. It does
        /// not clear ImageUrl or DestinationFileName, so a later save still refers to the last
        /// image.
        /// </summary>
        private void InitializeAllFieds()
        {
            PlanNo = string.Empty;
            Amount = decimal.Zero;
            Fup = string.Empty;
            Premium = decimal.Zero;
            InstallmentsDue = 0;
            TotalPremiumDue = decimal.Zero;
            LateFee = decimal.Zero;
            TotalRevivalAmount = decimal.Zero;
            QuotationValidUpto = string.Empty;


            ClientAreaVisible = true;
            ImageVisible = false;
            RevivalVisible = false;
            OtherVisible = false;

            IsYearRequired = _downloadType == DownloadType.PremiumStatement;
            // Resets the year to the first, empty entry, so a premium statement needs a fresh year
            // choice after each number change.
            Date = Dates[0];
        }

        /// <summary>
        /// Reads the stored record, or makes a new one if none exists, writes the current folder
        /// into it and saves. It then reloads the record so PolicyStatusSetting matches storage.
        /// </summary>
        public void SaveSetting()
        {
            PolicyStatusSetting policyStatusSetting = _settingService.FindById() ?? new PolicyStatusSetting();
            policyStatusSetting.SaveToFolder = _destinationDirectory;
            _settingService.Save(policyStatusSetting);
            PolicyStatusSetting = _settingService.FindById();
        }

        /// <summary>
        /// The guard alerts are not awaited. The method returns right after starting the HTTP
        /// request, and later steps run in continuations.
        /// </summary>
        public void SavePolicyStatus()
        {
            if (string.IsNullOrWhiteSpace(_destinationDirectory))
            {
                Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Directory Path not defined");
                return;
            }
            if (string.IsNullOrWhiteSpace(ImageUrl))
            {
                Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Nothing downloaded to save");
                return;
            }
            // The folder is created before the request starts, so a directory that does not exist
            // yet can still be used.
            _fileStore.EnsureFolderExists(_destinationDirectory);
            HttpClient client = new HttpClient();

            // The first continuation calls res.Result and EnsureSuccessStatusCode, which throw if
            // the request failed or returned a non-success status. The final OnlyOnFaulted
            // continuation shows either error in an alert.
            client
                .GetAsync(ImageUrl)
                .ContinueWith(res =>
                {
                    var result = res.Result;
                    result.EnsureSuccessStatusCode();

                    // HandleSuccess runs only when reading the body did not fault. The
                    // continuation after it alerts only if that step itself faults.
                    result.Content
                        .ReadAsStreamAsync()
                        .ContinueWith(HandleSuccess, TaskContinuationOptions.NotOnFaulted)
                        .ContinueWith(ae => FireDownloadFailed(ae.Exception), TaskContinuationOptions.OnlyOnFaulted);
                })
                .ContinueWith(ae => FireDownloadFailed(ae.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Copies the response body into DestinationFileName inside the save folder. The using
        /// block disposes the stream afterwards. Any exception in this block is shown in an alert
        /// rather than rethrown.
        /// </summary>
        private void HandleSuccess(Task<System.IO.Stream> result)
        {
            string destinationFilePathTemp = _fileStore.PathCombine(_destinationDirectory, PolicyNo + ".tmp");
            string destinationFilePath = _fileStore.PathCombine(_destinationDirectory, DestinationFileName);

            try
            {
                using (var _ = result.Result)
                {
                    _fileStore.WriteFile(destinationFilePath, fileStream => result.Result.CopyTo(fileStream));
                }
                _fileStore.TryMove(destinationFilePathTemp, destinationFilePath, true);
            }
            catch (Exception ex)
            {
                FireDownloadFailed(ex);
            }

        }

        /// <summary>
        /// GetBaseException unwraps task AggregateExceptions, so the user sees the innermost
        /// message, such as the HTTP error text.
        /// </summary>
        private void FireDownloadFailed(Exception ex)
        {
            Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ex.GetBaseException().Message);
        }

        /// <summary>
        /// Writes the backing field directly, so no change notice is raised for Dates. Only the
        /// year options listed here can be chosen.
        /// </summary>
        private void UpdateDates()
        {
            _dates = new ObservableCollection<StringRecord>();
            _dates.Add(new StringRecord(string.Empty));
            _dates.Add(new StringRecord("2013-2014"));
            _dates.Add(new StringRecord("2014-2015"));
            Date = _dates[0];
        }


        /// <summary>
        /// Hides the input area and shows exactly one result panel. Policy and PremiumStatement
        /// show the image panel, Revival shows the revival panel, and Surrender, Loan and Bonus
        /// show the other panel; for example, Loan sets only OtherVisible.
        /// </summary>
        private void EnableDisable(DownloadType downloadType)
        {
            ClientAreaVisible = false;
            if (downloadType == DownloadType.Policy || downloadType == DownloadType.PremiumStatement)
            {
                ImageVisible = true;
                RevivalVisible = false;
                OtherVisible = false;
            }
            else if (downloadType == DownloadType.Revival)
            {
                ImageVisible = false;
                RevivalVisible = true;
                OtherVisible = false;
            }
            else
            {
                ImageVisible = false;
                RevivalVisible = false;
                OtherVisible = true;
            }
        }

        /// <summary>
        /// Marks the screen busy, publishes "about:blank" to clear any displayed image, and hides
        /// all result panels. IsYearRequired ends true only for premium statements, whatever the
        /// command set before.
        /// </summary>
        private void ShowProgress()
        {
            IsBusy = true;
            Messenger.Publish(new TextMessage(this, "about:blank"));
            ClientAreaVisible = true;
            ImageVisible = false;
            RevivalVisible = false;
            OtherVisible = false;
            IsYearRequired = _downloadType == DownloadType.PremiumStatement;
        }

        /// <summary>
        /// Shares nothing while validation or download errors remain. IMvxShareTask is resolved
        /// from the MvvmCross container on each call.
        /// </summary>
        public void DoShare()
        {
            if (Errors.Count == 0)
            {
                IMvxShareTask task = Mvx.Resolve<IMvxShareTask>();
                var summary = Summary();
                if (!string.IsNullOrWhiteSpace(summary))
                {
                    task.ShareShort(summary);
                }

            }
        }

        /// <summary>
        /// The heading line is always written, so the result is never blank. Policy and premium
        /// statement downloads add nothing else. Surrender, loan and bonus add number, plan and
        /// amount, and revival adds its full set of figures.
        /// </summary>
        private string Summary()
        {
            StringBuilder summary = new StringBuilder();
            summary.AppendLine($"{Heading} Quotation");
            if (_downloadType == DownloadType.Surrender || _downloadType == DownloadType.Loan || _downloadType == DownloadType.Bonus)
            {
                summary.AppendLine($"Policy No: {PolicyNo}");
                summary.AppendLine($"Plan: {PlanNo}");
                summary.AppendLine($"Amount: " + Helper.CurrencyFormat(Amount, false, true));
            }
            else if (_downloadType == DownloadType.Revival)
            {
                summary.AppendLine($"Policy No: {PolicyNo}");
                summary.AppendLine($"Plan: {PlanNo}");
                summary.AppendLine($"Premium: " + Helper.CurrencyFormat(Premium, false, true));
                summary.AppendLine($"Premium Paid Upto: {Fup}");
                summary.AppendLine($"Installments Due: {InstallmentsDue}");
                summary.AppendLine($"Total Premium Due: " + Helper.CurrencyFormat(TotalPremiumDue, false, true));
                summary.AppendLine($"Late Fee: " + Helper.CurrencyFormat(LateFee, false, true));
                summary.AppendLine($"Total Revival Amount: " + Helper.CurrencyFormat(TotalRevivalAmount, false, true));
                summary.AppendLine($"Quotation Valid Upto: {QuotationValidUpto}");
                summary.AppendLine("*Service Tax if applicable will be extra.");
            }
            return summary.ToString();
        }

        /// <summary>
        /// Identifies which of the six requests ran last; EnableDisable and Summary branch on it.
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

        /// <summary>
        /// Names used as error Property keys; All is only a signal to RemoveErrors to clear
        /// everything.
        /// </summary>
        enum Fields
        {
            PolicyNo,
            All
        }
    }
}
