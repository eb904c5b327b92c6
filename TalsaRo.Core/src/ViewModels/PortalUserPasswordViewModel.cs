/*
 * Edits portal login settings for an agency in one of two layouts, chosen by ShowViewType. The
 * old-portal form holds user name, passwords and email; the new-portal form holds user id,
 * password and birth date. Prepare copies an existing Agency into the bindable properties.
 * SaveCommand runs Validate, which fills the inherited Errors list, and only when that list is
 * empty does SaveSetting publish a TransactionSavedMessage. Refresh blanks most of the form
 * fields.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using System;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class PortalUserPasswordViewModel : BaseEntryFormViewModel<Agency>
    {
        /// <summary>
        /// RemoveErrors uses these names as error property keys. All clears every error instead.
        /// </summary>
        private enum Fields { UserName, Password, MerchantUserName, MerchantPassword, AlternatePassword, Email, NewPortalUserName, NewPortalPassword, All }
        /// <summary>
        /// The numeric value picks which of the two form layouts is shown.
        /// </summary>
        public enum ViewType { OldPortal = 1, NewPortal = 2 }
        private IAgencyService _agencyService;
        private string _userName;
        private string _newPortalUserName;
        private string _newPortalPassword;
        private string _password;
        private string _email = string.Empty;
        private string _alternatePassword = string.Empty;
        private bool _showPassword;
        private bool _clia;
        private string _dob;
        private bool _useMerchantIdForPolicyDownload;
        /// <summary>
        /// Starts on, so a blank form requires Password 2 until LoadAgency derives this flag from a
        /// stored value.
        /// </summary>
        private bool _autoPasswordManagement = true;

        public PortalUserPasswordViewModel(IAgencyService agencyService)
        {
            _agencyService = agencyService;
        }



        public override void Prepare(Agency agency)
        {
            base.Prepare();
            if (agency != null)
            {
                LoadAgency(agency);
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }
        public string AlternatePassword
        {
            get => _alternatePassword;
            set
            {
                _alternatePassword = value;
                RaisePropertyChanged(() => AlternatePassword);
            }
        }

        public bool AutoPasswordManagement
        {
            get => _autoPasswordManagement;
            set
            {
                _autoPasswordManagement = value;

                RaisePropertyChanged(() => AutoPasswordManagement);
            }
        }

        public bool ShowPassword
        {
            get => _showPassword;
            set
            {
                _showPassword = value;
                RaisePropertyChanged(() => ShowPassword);
            }
        }

        public bool Clia
        {
            get => _clia;
            set
            {
                _clia = value;
                RaisePropertyChanged(() => Clia);
            }
        }

        public string Dob
        {
            get => _dob;
            set
            {
                // Unlike the other setters, this one raises a notification only when the value
                // actually changes.
                if (value != _dob)
                {
                    _dob = value;
                    RaisePropertyChanged(() => Dob);
                }
            }
        }

        public bool UseMerchantIdForPolicyDownload
        {
            get => _useMerchantIdForPolicyDownload;
            set
            {
                _useMerchantIdForPolicyDownload = value;
                RaisePropertyChanged(() => UseMerchantIdForPolicyDownload);
            }
        }

        public string NewPortalUserName
        {
            get => _newPortalUserName;
            set
            {
                _newPortalUserName = value;
                RaisePropertyChanged(() => NewPortalUserName);
            }
        }
        public string NewPortalPassword
        {
            get => _newPortalPassword;
            set
            {
                _newPortalPassword = value;
                RaisePropertyChanged(() => NewPortalPassword);
            }
        }
        /// <summary>
        /// Plain auto-property that raises no change notification. ShowOldPortal and ShowNewPortal
        /// are computed from it on each read.
        /// </summary>
        public ViewType ShowViewType { get; set; }

        public bool ShowOldPortal => ShowViewType == ViewType.OldPortal;

        public bool ShowNewPortal => ShowViewType == ViewType.NewPortal;

        public ICommand SaveCommand => new MvxCommand(() =>
        {
            DoSave();
        });

        private void DoSave()
        {
            Validate();
            // Validate refills Errors, so an empty list means every check passed.
            if (Errors.Count == 0)
            {
                SaveSetting();
            }
        }

        public void Validate()
        {
            // Clears errors from any earlier attempt so only the current ones remain.
            RemoveErrors(Fields.All);
            if (ShowViewType == ViewType.NewPortal)
            {
                // New-portal checks stop at the first missing field. An empty user id reports only
                // that error, even if the password and birth date are also blank.
                if (string.IsNullOrEmpty(_newPortalUserName))
                {
                    Errors.Add(new Entities.Rules.ValidationError("New Portal User Id must be entered", "NewPortalUserName"));
                    return;
                }
                if (string.IsNullOrEmpty(_newPortalPassword))
                {
                    Errors.Add(new Entities.Rules.ValidationError("New Portal Password must be entered", "NewPortalPassword"));
                    return;
                }
                // A non-empty Dob that fails to parse produces two entries: ValidateDob adds one,
                // then this branch adds its own.
                if (string.IsNullOrEmpty(_dob) || !ValidateDob())
                {
                    Errors.Add(new Entities.Rules.ValidationError("Valid Birth Date must be entered", "Dob"));
                    return;
                }
            }
            else
            {
                // Password 2 is required only while AutoPasswordManagement is on.
                if (_autoPasswordManagement && string.IsNullOrEmpty(_alternatePassword))
                {
                    Errors.Add(new Entities.Rules.ValidationError("Password 2 must be entered", "AlternatePassword"));
                    return;
                }
            }

            // The parse result is ignored here. Only the new-portal path checked Dob above.
            Helper.DateParse(_dob, out DateTime dob);
            
            // A temporary Agency is built from the form so the entity's own Validator can apply
            // its rules. UserName fills both AgencyCode and Name.
            var agency = new Agency
            {
                AgencyCode = UserName,
                Name = UserName,
                Password = Password,
                Email = Email,
                AlternatePassword = AlternatePassword,
                NewPortalUserName = NewPortalUserName,
                Dob = dob,
                NewPortalPassword = NewPortalPassword
            };

            // Any rule failures are appended after whatever the checks above already added.
            var isValid = agency.Validator.Validate(agency);

            if (!isValid.IsValid)
            {
                foreach (var item in isValid.Errors)
                {
                    Errors.Add(item);
                }
            }
        }

        private void RemoveErrors(Fields field)
        {
            if (field == Fields.All)
            {
                Errors.Clear();
            }
            else
            {
                // Walks backwards so RemoveAt does not shift entries that have not been visited
                // yet. Matching compares the enum name with each error's Property string.
                for (var index = Errors.Count - 1; index >= 0; index--)
                {
                    if (Errors[index].Property == field.ToString())
                    {
                        Errors.RemoveAt(index);
                    }
                }
            }
        }

        public void SaveSetting()
        {
            // Publishes with a null payload. Nothing is stored by this method itself.
            Messenger.Publish(new TransactionSavedMessage(this, null));
        }

        private void LoadAgency(Agency agency)
        {
            UserName = agency.UserName;
            Password = agency.Password;
            NewPortalUserName = agency.NewPortalUserName;
            NewPortalPassword = agency.NewPortalPassword;
            // A missing birth date becomes an empty string; a present one is formatted with
            // Constants.DATEFORMAT.
            Dob = agency.Dob?.ToString(Constants.DATEFORMAT) ?? string.Empty;
            AlternatePassword = agency.AlternatePassword;
            Email = agency.Email;
            // Must come after the AlternatePassword assignment because it reads the field just
            // set. A stored Password 2 turns auto management on, and an empty one turns it off.
            AutoPasswordManagement = !string.IsNullOrEmpty(_alternatePassword);
        }

        public override void Refresh()
        {
            // NewPortalUserName, AutoPasswordManagement and ShowPassword keep their current
            // values.
            Errors.Clear();
            UserName = string.Empty;
            Password = string.Empty;
            AlternatePassword = string.Empty;
            Email = string.Empty;
            NewPortalPassword = string.Empty;
            Dob = string.Empty;
        }

        private bool ValidateDob()
        {
            // An empty Dob passes this check, because Validate rejects it separately. The error
            // added here is keyed to "Doc".
            if (!string.IsNullOrEmpty(_dob) && !Helper.DateParse(_dob, out DateTime dob))
            {
                Errors.Add(new Entities.Rules.ValidationError("Invalid Dob", "Doc"));
                return false;
            }
            return true;
        }
    }
}
