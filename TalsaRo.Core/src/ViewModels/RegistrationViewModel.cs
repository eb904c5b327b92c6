/*
 * Shows and edits this device's registration details. They are loaded from Setting in the
 * constructor and written back during validation. The first register attempt looks the record up
 * online by mobile number through the registration service and fills the form from the reply. Once
 * a lookup has failed, registering instead validates the fields the user typed. Both paths publish
 * TransactionSavedMessage only after Validate reports no errors. VisibleAll is set when the
 * application status is Normal, or when an online lookup fails or its returned data do not pass
 * validation.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.RestApi.Registration;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.Share;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class RegistrationViewModel : BaseEntryFormViewModel
    {
        #region [Members]
        private readonly IRegistrationService _registrationService;
        /// <summary>
        /// Counts failed online lookups. While it is zero, DoRegister goes online; any other value
        /// sends DoRegister to local validation.
        /// </summary>
        private int _downloadError;
        private string _systemId;
        private string _phoneModel;
        private string _osVersion;
        private string _platform;
        private string _regName;
        private string _address;
        private string _phone;
        private string _emailId;
        private string _branch;
        private string _productInit;
        private string _nextAmcDue;
        private string _registrationKey;
        private bool _visibleAll;
        private bool _isBusy;

        private enum Fields
        {
            RegName,
            Address,
            Branch,
            Phone,
            NextAmcDue,
            RegistrationKey,
            All
        }
        #endregion

        #region [Constructor]
        public RegistrationViewModel(IRegistrationService registrationService)
        {
            _registrationService = registrationService;
            
            RegName = Setting.RegName;
            // With no stored due date, the default is one year from now less one day, written in
            // Constants.DATEFORMAT.
            if (Setting.NextAmcDue != DateTime.MinValue)
            {
                var date = Setting.NextAmcDue;
                NextAmcDue = date.ToString(Constants.DATEFORMAT);
            }
            else
            {
                var dt = DateTime.Now;
                dt = dt.AddYears(1);
                dt = dt.AddDays(-1);
                NextAmcDue = dt.ToString(Constants.DATEFORMAT);
            }
            Address = Setting.Address;
            Phone = Setting.Mobile;
            Branch = Setting.Branch;
            RegistrationKey = Setting.RegistrationKey;
            SystemId = Setting.SystemId;
            EmailId = Setting.EmailId;

            // Only the Normal status sets VisibleAll here. Otherwise it stays false until an
            // online lookup fails or returns data that do not pass validation.
            if (Setting.Status == ApplicationStatus.Normal)
            {
                VisibleAll = true;
            }
        }
        #endregion

        #region [Properties]
        public string SystemId
        {
            get => _systemId;
            set
            {
                _systemId = value;
                RaisePropertyChanged(()=> SystemId);
            }
        }
        public string PhoneModel
        {
            get
            {
                return _phoneModel;
            }
            set
            {
                _phoneModel = value;
                RaisePropertyChanged(() => PhoneModel);
            }
        }
        public string OsVersion
        {
            get
            {
                return _osVersion;
            }
            set
            {
                _osVersion = value;
                RaisePropertyChanged(() => OsVersion);
            }
        }

        public string Platform
        {
            get
            {
                return _platform;
            }
            set
            {
                _platform = value;
                RaisePropertyChanged(() => Platform);
            }
        }
        public string RegName
        {
            get
            {
                return _regName;
            }
            set
            {
                _regName = value;
                RaisePropertyChanged(() => RegName);
            }
        }
        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
                RaisePropertyChanged(() => Address);
            }
        }

        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                _phone = value;
                RaisePropertyChanged(() => Phone);
            }
        }

        public string EmailId
        {
            get
            {
                return _emailId;
            }
            set
            {
                _emailId = value;
                RaisePropertyChanged(() => EmailId);
            }
        }

        public string Branch
        {
            get
            {
                return _branch;
            }
            set
            {
                _branch = value;
                RaisePropertyChanged(() => Branch);
            }
        }

		public string ProductInit
		{
			get
			{
                // Fixed value used as the prefix of the shared system id, giving
                // "<ProductInit>-<SystemId>".
                return TalsaRoConst.PRODUCT_INIT;
            }
		}

        public string NextAmcDue
        {
            get
            {
                return _nextAmcDue;
            }
            set
            {
                _nextAmcDue = value;
                RaisePropertyChanged(() => NextAmcDue);
            }
        }

        public string RegistrationKey
        {
            get
            {
                return _registrationKey;
            }
            set
            {
                _registrationKey = value;
                RaisePropertyChanged(() => RegistrationKey);
            }
        }

        public bool VisibleAll
        {
            get
            {
                return _visibleAll;
            }
            set
            {
                _visibleAll = value;
                RaisePropertyChanged(() => VisibleAll);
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
        #endregion

        #region [Commands]
        public ICommand RegisterCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoRegister();
                });
            }
        }
        #endregion

        #region [Methods]
        /// <summary>
        /// While no lookup has failed, Errors is cleared and the online lookup runs, and that
        /// lookup validates and publishes on its own. After a failure, only local validation runs,
        /// and the saved message is published when it passes.
        /// </summary>
        public async Task DoRegister()
        {
            if (_downloadError == 0)
            {
                Errors.Clear();
                await OnlineRegistration();
            }
            else
            {
                if (Validate())
                {
                    Messenger.Publish(new TransactionSavedMessage(this));
                }
            }
        }

        public bool Validate()
        {
            Errors.Clear();
            var bSave = false;
            // Name, address and branch are written to Setting as soon as each one is non-empty.
            // Setting is saved below if any of them was, before the remaining checks run.
            if (string.IsNullOrEmpty(RegName))
            {
                Errors.Add(new ValidationError("Empty Registration Name",
                    nameof(RegName)));
            }
            else
            {
                Setting.RegName = RegName;
                bSave = true;
            }

            if (string.IsNullOrEmpty(Address))
            {
                Errors.Add(new ValidationError("Empty Address",
                    nameof(Address)));
            }
            else
            {
                Setting.Address = Address;
                bSave = true;
            }
            
            // Mobile is checked here but written to Setting only in the final block.
            if (string.IsNullOrEmpty(Phone))
            {
                Errors.Add(new ValidationError("Empty Mobile",
                    nameof(Phone)));
            }

            if (string.IsNullOrEmpty(Branch))
            {
                Errors.Add(new ValidationError("Empty Branch Code",
                    nameof(Branch)));
            }
            else
            {
                Setting.Branch = Branch;
                bSave = true;
            }
            
            if(bSave)
                Setting.Save();

            // This error is keyed by the text "Registration Key" rather than by the property name.
            if (string.IsNullOrEmpty(RegistrationKey))
            {
                Errors.Add(new ValidationError("Empty Registration Key",
                    "Registration Key"));
            }
            
            // The due date must parse with Helper.DateParse and must not be earlier than
            // Constants.ExeDate.
            if (!Helper.DateParse(NextAmcDue, out DateTime date))
            {
                Errors.Add(new ValidationError("Invalid Next Amc Due Date. Valid Format is dd-mm-yyyy",
                    nameof(NextAmcDue)));
            }
            else if(Constants.ExeDate > date)
            {
                Errors.Add(new ValidationError("Expired Amc Due Date",
                    nameof(NextAmcDue)));
            }

            // Every field, including the parsed date, is written to Setting and saved again
            // whether or not errors were added above.
            Setting.RegName = RegName;
            Setting.Address = Address;
            Setting.Mobile = Phone;
            Setting.Branch = Branch;
            Setting.EmailId = EmailId;
            Setting.RegistrationKey = RegistrationKey;
            Setting.NextAmcDue = date;
            Setting.Save();

            // Returns true only when no check above added an error.
            return Errors.Count == 0;
        }

		/// <summary>
		/// Builds one labelled line per field, including PhoneModel and OsVersion as currently set,
		/// and passes the text to the share task.
		/// </summary>
		public void DoShare()
		{
            var sb = new StringBuilder();
            sb.AppendLine($"SystemId : {string.Format("{0}-{1}",ProductInit,SystemId)}");
            sb.AppendLine($"Reg.Name : {RegName}");
            sb.AppendLine($"Add. : {Address}");
            sb.AppendLine($"Branch : {Branch}");
            sb.AppendLine($"Phone : {Phone}");
            sb.AppendLine($"Email : {EmailId}");
            sb.AppendLine($"Next Amc : {NextAmcDue}");
            sb.AppendLine($"Reg.Key : {RegistrationKey}");
            sb.AppendLine($"Phone Model : {PhoneModel}");
            sb.AppendLine($"OS Version : {OsVersion}");

            var text = sb.ToString();
			if (!string.IsNullOrEmpty(text))
			{
				Mvx.Resolve<IMvxShareTask>().ShareShort(text);
			}
		}

        /// <summary>
        /// Empties the editable fields and hides the full form. SystemId and the values stored in
        /// Setting are not changed.
        /// </summary>
        public override void Refresh()
		{
            RegName = string.Empty;
            Address = string.Empty;
            Branch = string.Empty;
            Phone = string.Empty;
            NextAmcDue = string.Empty;
            RegistrationKey = string.Empty;
            EmailId = string.Empty;
            VisibleAll = false;
		}

        private async Task OnlineRegistration()
        {
            // Keeps a second register request from starting a lookup while one is already running.
            if (IsBusy)
            {
                return;
            }

            // The lookup is keyed by mobile number, so it is not sent without one. The error is
            // added to the list that DoRegister has just cleared.
            if (string.IsNullOrEmpty(Phone))
            {
                Errors.Add(new ValidationError("Empty Mobile",
                    nameof(Phone)));
                return;
            }

            IsBusy = true;
            try
            {
                var reginput = new RegistrationInputRecord
                {
                    SystemId = _systemId,
                    SoftwareId = TalsaRo.Core.Helpers.TalsaRoConst.SOFTWARE_ID,
                    MobileNo = _phone,
                    ItemId = TalsaRoConst.ITEM_ID
                };

                var result = await _registrationService.GetRegistrationAsyn(reginput);

                // The returned name always replaces the form value. Address, branch and email only
                // fill fields that are still empty, so values typed by the user are kept. The due
                // date and key are always taken from the reply.
                if (result.Result != null)
                {
                    RegName = result.Result.Name;

                    if (string.IsNullOrEmpty(_address) && !string.IsNullOrEmpty(result.Result.Address))
                    {
                        Address = result.Result.Address;
                    }

                    if (string.IsNullOrEmpty(_branch) && !string.IsNullOrEmpty(result.Result.Branch))
                    {
                        Branch = result.Result.Branch;
                    }

                    if (string.IsNullOrEmpty(_emailId) && !string.IsNullOrEmpty(result.Result.Email))
                    {
                        EmailId = result.Result.Email;
                    }

                    NextAmcDue = result.Result.AmcUpto.ToString(Constants.DATEFORMAT);
                    RegistrationKey = result.Result.RegistrationKey;

                    // If the returned data fail validation, the full form is shown for manual
                    // correction. Otherwise the saved message is published.
                    if (!Validate())
                    {
                        VisibleAll = true;
                    }
                    else
                    {
                        Messenger.Publish(new TransactionSavedMessage(this));
                    }
                }
                else
                {
                    // When the reply carries no record, its error message is shown against Phone.
                    // The failure counter rises, so the next DoRegister uses local validation.
                    VisibleAll = true;
                    Errors.Add(new ValidationError(result.Error.Message, nameof(Phone)));
                    _downloadError++;
                }
            }
            catch (Exception ex)
            {
                // A thrown exception is handled like a failed reply: the message is shown against
                // Phone, the full form is revealed and the counter rises.
                Errors.Add(new ValidationError(ex.Message, nameof(Phone)));
                VisibleAll = true;
                _downloadError++;
            }
            finally
            {
                // Always cleared, so a later register request can start a new lookup.
                IsBusy = false;
            }
        }

        #endregion
    }
}
