/*
 * Edits one agency record. Prepare either loads the record by its Guid key or starts a blank one,
 * prefilled with the stored mobile number. Each property setter clears that field's errors,
 * validates the value and copies it into _agency. SaveCommand validates the whole entity, saves
 * it, publishes a TransactionSavedMessage and closes the view. SetMPinCommand reuses a fresh
 * portal token when one is stored; otherwise it asks for a portal login through the messenger.
 * SetupMPinAsync obtains an MPIN key from the portal, stores it on the entity and saves it. The
 * Errors collection is shared by every validation step, and the view reads FocussedName to know
 * which field to focus.
 */
using System;
using System.Windows.Input;

using Acr.UserDialogs;

using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using TalsaRo.Core.Helpers.PortalDownload;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.ViewModels
{
    public class AgencyViewModel : BasePersistableDataEntryViewModel
    {

        IAgencyService _agencyService;
        private readonly IMvxNavigationService _navigationService;
        private readonly ILogin _loginService;
        public AgencyViewModel(IAgencyService agencyService,
            IMvxNavigationService navigationService)
        {
            _agencyService = agencyService;
            _navigationService = navigationService;
            _loginService = new LoginV3();
        }


        /// <summary>
        /// The entity being edited. Setters write into it, and entering the name of an existing
        /// agency replaces it with the stored record.
        /// </summary>
        Agency _agency = new Agency();
        public override void Prepare(string parameter)
        {
            base.Prepare(parameter);
            // A blank key starts a new agency. Otherwise the key must parse as a Guid, or new Guid
            // throws a FormatException.
            if (string.IsNullOrWhiteSpace(parameter))
            {
                _agency = new Agency();
                if (!string.IsNullOrEmpty(Entities.Setting.Mobile))
                {
                    // Goes through the property so that the number is also copied into _agency.
                    MobileNo = Entities.Setting.Mobile;
                }

            }
            else
            {
                _agency = _agencyService.FindById(new Guid(parameter));
                // Fills the backing fields directly, so no validation runs and no change
                // notifications are raised for the loaded values.
                UpdateViewModel();
            }
        }

        bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        string _focussedName;
        public string FocussedName
        {
            get { return _focussedName; }
            set
            {
                _focussedName = value;
                RaisePropertyChanged(() => FocussedName);
            }
        }

        string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // Name, AgencyCode, InUse, Dob and UseMPin validate only on a real change.
                // NewPortalUserId, NewPortalPassword, MobileNo and MPin validate on every
                // assignment.
                if (value != _name)
                {
                    _name = value;
                    UpdateValues(Fields.Name);
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        string _agencyCode;
        public string AgencyCode
        {
            get { return _agencyCode; }
            set
            {
                if (value != _agencyCode)
                {
                    _agencyCode = value;
                    UpdateValues(Fields.AgencyCode);
                    RaisePropertyChanged(() => AgencyCode);
                }
            }
        }

        bool _inUse = true;
        public bool InUse
        {
            get { return _inUse; }
            set
            {
                if (value != _inUse)
                {
                    _inUse = value;
                    UpdateValues(Fields.InUse);
                    RaisePropertyChanged(() => InUse);
                }
            }
        }

        bool _showPassword;
        public bool ShowPassword
        {
            get { return _showPassword; }
            set
            {
                _showPassword = value;
                RaisePropertyChanged(() => ShowPassword);
            }
        }

        string _dob;
        public string Dob
        {
            get { return _dob; }
            set
            {
                if (value != _dob)
                {
                    _dob = value;
                    UpdateValues(Fields.Dob);
                    RaisePropertyChanged(() => Dob);
                }
            }
        }

        string _newPortalUserId;
        public string NewPortalUserId
        {
            get { return _newPortalUserId; }
            set
            {
                _newPortalUserId = value;
                UpdateValues(Fields.NewPortalUserId);
                RaisePropertyChanged(() => NewPortalUserId);
            }
        }

        string _newPortalPassword;
        public string NewPortalPassword
        {
            get { return _newPortalPassword; }
            set
            {
                _newPortalPassword = value;
                UpdateValues(Fields.NewPortalPassword);
                RaisePropertyChanged(() => NewPortalPassword);
            }
        }



        bool _useMPin;
        public bool UseMPin
        {
            get { return _useMPin; }
            set
            {
                if (value != _useMPin)
                {
                    _useMPin = value;
                    UpdateValues(Fields.UseMPin);
                    RaisePropertyChanged(() => UseMPin);
                }
            }
        }

        string _mobileNo;
        public string MobileNo
        {
            get { return _mobileNo; }
            set
            {
                _mobileNo = value;
                UpdateValues(Fields.MobileNo);
                RaisePropertyChanged(() => MobileNo);
            }
        }

        string _mPin;
        public string MPin
        {
            get { return _mPin; }
            set
            { _mPin = value; UpdateValues(Fields.Mpin); RaisePropertyChanged(() => MPin); }
        }

        /// <summary>
        /// Replaced and disposed by each SetupMPinAsync call. Its token is passed to the portal
        /// request.
        /// </summary>
        CancellationTokenSource _cts = new CancellationTokenSource();

        int _percentageCompleted = 0;
        public int PercentageCompleted
        {
            get { return _percentageCompleted; }
            set
            {
                _percentageCompleted = value;
                RaisePropertyChanged(() => PercentageCompleted);
            }
        }
        string _progressStatus = string.Empty;
        public string ProgressStatus
        {
            get { return _progressStatus; }
            set
            {
                _progressStatus = value;
                RaisePropertyChanged(() => ProgressStatus);
            }
        }


        private void UpdateValues(Fields valueChanged)
        {
            ValidateEnteredValues(valueChanged);
        }

        /// <summary>
        /// Old errors for the field are removed first, so a corrected value clears its message. The
        /// per-field results are discarded, and this method returns true whatever happens.
        /// </summary>
        private bool ValidateEnteredValues(Fields field)
        {
            RemoveErrors(field);

            switch (field)
            {
                case Fields.Name:
                    ValidateEnteredName();
                    break;
                case Fields.AgencyCode:
                    ValidateEnteredAgencyCode();
                    break;
                case Fields.Dob:
                    ValidateEnteredDob();
                    break;
                case Fields.NewPortalUserId:
                    ValidateEnteredNewPortalUserId();
                    break;
                case Fields.NewPortalPassword:
                    ValidateEnteredNewPortalPassword();
                    break;
                case Fields.InUse:
                    ValidateEnteredInUse();
                    break;
                case Fields.MobileNo:
                    ValidateEnteredMobileNo();
                    break;
                case Fields.UseMPin:
                    ValidateEnteredUseMPin();
                    break;
                case Fields.Mpin:
                    ValidateEnteredMpin();
                    break;
                default:
                    break;
            }
            return true;
        }


        private bool ValidateEnteredDob()
        {
            bool result = true;

            // An empty Dob leaves _agency.Dob unchanged. An unparsable Dob stores
            // DateTime.MinValue, which UpdateViewModel later shows as an empty string.
            if (!string.IsNullOrEmpty(_dob))
            {
                DateTime resultDate;
                if (!Helper.DateParse(_dob, out resultDate))
                {
                    _agency.Dob = DateTime.MinValue;
                    Errors.Add(new ValidationError("Invalid Birth Date", Fields.Dob.ToString()));
                    result = false;
                }
                else
                {
                    _agency.Dob = resultDate;
                }
            }

            return result;
        }


        private bool ValidateEnteredNewPortalPassword()
        {
            _agency.NewPortalPassword = _newPortalPassword;
            return true;
        }

        private bool ValidateEnteredNewPortalUserId()
        {
            _agency.NewPortalUserName = _newPortalUserId;
            return true;
        }


        private bool ValidateEnteredInUse()
        {
            _agency.InUse = _inUse;
            return true;
        }

        private bool ValidateEnteredUseMPin()
        {
            _agency.UseMPin = _useMPin;
            return true;
        }

        private bool ValidateEnteredMpin()
        {
            _agency.MPin = _mPin;
            return true;
        }

        private bool ValidateEnteredMobileNo()
        {
            _agency.MobileNo = _mobileNo;
            return true;
        }



        private bool ValidateEnteredName()
        {
            // Typing the name of a stored agency switches the editor to that record. base.Prepare
            // is given its Id, _agency is replaced, and values already typed are overwritten by
            // the stored ones. Name itself isn't raised here, because the setter raises it right
            // after this returns.
            Agency existingAgency = _agencyService.FindByName(_name);
            //Agency validation existing in the agency service
            if (existingAgency != null)
            {
                base.Prepare(existingAgency.Id.ToString());
                _agency = existingAgency;
                UpdateViewModel();
                // Update all the other elements with agency data based on agency id that already exists
                RaisePropertyChanged(() => TransactionStatus);
                RaisePropertyChanged(() => AgencyCode);
                RaisePropertyChanged(() => InUse);
                RaisePropertyChanged(() => NewPortalUserId);
                RaisePropertyChanged(() => NewPortalPassword);
                RaisePropertyChanged(() => Dob);
                RaisePropertyChanged(() => UseMPin);
                RaisePropertyChanged(() => MPin);
                RaisePropertyChanged(() => MobileNo);
            }
            else
            {
                // With no match, the name is simply copied onto the current entity, new or loaded.
                _agency.Name = _name;
            }
            return true;
        }

        private bool ValidateEnteredAgencyCode()
        {
            // For example, if code A1 belongs to another agency, the edit is rejected with an
            // error naming that agency. If A1 belongs to the agency being edited, it is accepted.
            Agency existingAgency = _agencyService.FindByAgencyCode(_agencyCode);
            //Agency validation existing in the agency service
            if (existingAgency != null)
            {
                // A code held by another agency is rejected, and _agency keeps its previous code.
                // A code already held by this same agency is taken back.
                if (!_agency.Id.Equals(existingAgency.Id))
                {

                    Errors.Add(new ValidationError("Agency Code alread assigned to " + existingAgency.Name, Fields.AgencyCode.ToString()));
                    return false;
                }
                _agency.AgencyCode = _agencyCode;
            }
            else
            {
                _agency.AgencyCode = _agencyCode;
                return true;
            }
            return true;
        }

        public override void Refresh()
        {
        }

        private void RemoveErrors(Fields field)
        {
            // Fields.All clears everything. Otherwise errors are matched by their Property string
            // against the enum name.
            if (Fields.All == field)
            {
                Errors.Clear();
                return;
            }
            // The loop runs backwards so that RemoveAt doesn't shift entries not yet checked.
            for (int i = Errors.Count - 1; i >= 0; i--)
            {
                if (Errors[i].Property == field.ToString())
                {
                    Errors.RemoveAt(i);
                }
            }
        }

        public ICommand SetMPinCommand
        {
            get
            {
                return new MvxCommand(() => LoginAsync());
            }
        }
        /// <summary>
        /// A mobile number and an MPIN are required, on top of the general validation. Each missing
        /// one adds its own error and stops the command.
        /// </summary>
        private async void LoginAsync()
        {
            Validate();
            if (Errors.Count == 0)
            {

                if (String.IsNullOrEmpty(_agency.MobileNo))
                {
                    Errors.Add(new ValidationError("Mobile No not entered", Fields.MobileNo.ToString()));
                    return;
                }
                if (String.IsNullOrEmpty(_agency.MPin))
                {
                    Errors.Add(new ValidationError("MPin not entered", Fields.Mpin.ToString()));
                    return;
                }

                // The account is looked up by the entered agency code, not by the entity being
                // edited.
                var acccount = _agencyService.FindByAgencyCode(_agencyCode);
                string token = "";
                if (acccount != null)
                {
                    // A stored token is reused only while PortalTokenDate plus
                    // PORTAL_TOKEN_VALIDITY minutes hasn't passed. A null date makes the lifted
                    // comparison false, so a login is requested instead.
                    if (acccount.PortalToken != null && acccount.PortalTokenDate?.AddMinutes(Constants.PORTAL_TOKEN_VALIDITY) >= DateTime.Now)
                    {
                        token = acccount.PortalToken;
                    }
                }
                if (String.IsNullOrEmpty(token))
                {
                    await UserDialogs.Instance.AlertAsync("MPIN Registration requires you to enter OTP twice. Once for Login & second time for registering MPIN.\nPlease enter OTP carefully", "MPIN Setup", "OK");
                    // Without a usable token, this method only requests a login, passing the
                    // entered portal credentials. The MPIN is not set up here.
                    Messenger.Publish(new PerformLoginMessage(this, _newPortalUserId, _newPortalPassword));

                }
                else
                {
                    await SetupMPinAsync(token);
                }
            }
        }

        public async Task SetupMPinAsync(string portalToken)
        {
            // The same checks are repeated because this public method can be called directly with
            // a token.
            Validate();
            if (Errors.Count == 0)
            {

                if (String.IsNullOrEmpty(_agency.MobileNo))
                {
                    Errors.Add(new ValidationError("Mobile No not entered", Fields.MobileNo.ToString()));
                    return;
                }
                if (String.IsNullOrEmpty(_agency.MPin))
                {
                    Errors.Add(new ValidationError("MPin not entered", Fields.Mpin.ToString()));
                    return;
                }
                using (_cts = new CancellationTokenSource())
                {
                    IsBusy = true;
                    // Progress<T> posts ReportProgress to the synchronization context captured
                    // here, so PercentageCompleted and ProgressStatus update on that context.
                    var progress = new Progress<ProgressRecord>(ReportProgress);
                    MPinNewPortal loginService = new MPinNewPortal();

                    try
                    {
                        string mPinKey = await loginService.SetMPinAsync(Entities.Setting.SystemId, _agency.MobileNo,
                            _agency.MPin, portalToken, _cts.Token, progress);
                        // The returned key marks the MPIN as set up. DoSave checks for it before
                        // allowing a save.
                        _agency.MPinKey = mPinKey;
                        _agency.UseMPin = true;

                        _agencyService.Save(_agency);
                        Messenger.Publish(new TextMessage(this, "MPIN Generated & Agency Saved Successfully"));
                    }
                    catch (Exception ex)
                    {
                        // Any portal or save failure is shown against the MPIN field. IsBusy is
                        // cleared in every case.
                        Errors.Add(new ValidationError(ex.Message, Fields.Mpin.ToString()));
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
        }



        public ICommand SaveCommand
        {
            get
            {
                return new MvxCommand(() => DoSave());
            }
        }

        private void DoSave()
        {
            Validate();
            if (Errors.Count == 0)
            {
                try
                {
                    // When both an MPIN and a mobile number are entered but no MPinKey exists yet,
                    // the save is blocked until Set MPIN succeeds.
                    if (!String.IsNullOrEmpty(_agency.MPin) && !String.IsNullOrEmpty(_agency.MobileNo) &&
                        String.IsNullOrEmpty(_agency.MPinKey))
                    {
                        Errors.Add(new ValidationError("You have not Set MPIN. Please Press Set MPIN Button.", Fields.Mpin.ToString()));
                        return;
                    }
                    _agencyService.Save(_agency);
                    // AgencyRegisterViewModel subscribes to this message and reloads its list when
                    // it arrives.
                    Messenger.Publish(new TransactionSavedMessage(this, _agency));
                    _navigationService.Close(this);
                }
                catch (Exception ex)
                {
                    // Save failures are attached to the Name field, so focus and display land
                    // there.
                    Errors.Add(new ValidationError($"Error While Saving. {ex.Message}", Fields.Name.ToString()));
                }
            }
        }

        private void Validate()
        {
            // Focus defaults to Name and moves to the first error's field when there are errors.
            FocussedName = nameof(Name);
            // Errors left by earlier setters, such as an invalid Dob, are dropped here. Only the
            // agency code check and the entity validator's errors remain.
            RemoveErrors(Fields.All);
            if (!string.IsNullOrEmpty(_agencyCode))
            {
                ValidateEnteredAgencyCode();
            }
            foreach (var error in _agency.Validator.Validate(_agency).Errors)
            {
                Errors.Add(error);
            }
            if (Errors.Count > 0)
            {
                FocussedName = Errors[0].Property;
            }
        }

        /// <summary>
        /// Writes backing fields only, bypassing validation and notifications. A null or MinValue
        /// Dob becomes an empty string. Any other date is formatted with DATEFORMAT.
        /// </summary>
        private void UpdateViewModel()
        {

            _name = _agency.Name;
            _agencyCode = _agency.AgencyCode;
            _inUse = _agency.InUse;
            _newPortalUserId = _agency.NewPortalUserName;
            _newPortalPassword = _agency.NewPortalPassword;
            _useMPin = _agency.UseMPin;
            _mPin = _agency.MPin; _mobileNo = _agency.MobileNo;
            _dob = (_agency.Dob ?? DateTime.MinValue) > DateTime.MinValue ? _agency.Dob?.ToString(Constants.DATEFORMAT) : String.Empty;
        }

        void ReportProgress(ProgressRecord pr)
        {
            this.PercentageCompleted = pr.Percentage;
            this.ProgressStatus = pr.DisplayText;
        }

        /// <summary>
        /// The member names double as the Property strings on ValidationError, which RemoveErrors
        /// and FocussedName rely on. All is used only to clear every error.
        /// </summary>
        enum Fields
        {
            Name, AgencyCode, InUse, NewPortalUserId, NewPortalPassword,
            Dob, UseMPin, MobileNo, Mpin, All
        }
    }
}
