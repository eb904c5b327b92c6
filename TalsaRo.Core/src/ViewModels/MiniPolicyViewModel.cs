/*
 * Backs an editing form for one policy record, where each bound property holds the user's text and
 * a private working MiniPolicy (_miniPolicy) holds the typed values. A property setter stores its
 * text and calls UpdateValues, which picks a per-field handler that parses the text into
 * _miniPolicy. Some handlers derive other fields: a Doc date recomputes age and Fup, an age
 * back-fills the date of birth, a Term may fill in Ppt, and a Ppt of 1 forces Single mode.
 * UpdateViewModel and Refresh load or reset the form by assigning these same properties, so the
 * handlers also run during loading. Save runs the entity's validator into Errors and persists only
 * when that leaves no errors, and a messenger subscription brings back a family name picked on
 * another screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.ViewModels
{
    public class MiniPolicyViewModel : BaseViewModel
    {
        readonly IMiniPolicyService _miniPolicyService;
        /// <summary>
        /// The working copy that every handler writes into; setters that write through to it need
        /// Refresh or UpdateViewModel to have created it first.
        /// </summary>
        MiniPolicy _miniPolicy;
        IAgencyService _agencyService;
        readonly PortalUserPasswordViewModel _portalUserPasswordViewModel;

        /// <summary>
        /// _newRecord stays true until an existing record is loaded, and UpdateFup only computes a
        /// Fup while it is true, so loaded records keep their stored date. _familySearchMode limits
        /// SelectedMessageReceived to replies that follow FamilySearchCommand.
        /// </summary>
        bool _newRecord = true, _familySearchMode;
        /// <summary>
        /// MvvmCross's messenger keeps subscriptions through weak references by default, so this
        /// token must stay referenced for SelectedMessageReceived to keep being called.
        /// </summary>
        MvxSubscriptionToken _mvxMessageTokenSelected;
        readonly IMvxNavigationService _navigationService;

        public MiniPolicyViewModel(IMiniPolicyService service, IAgencyService agencyService, IMvxNavigationService navigationService)
        {
            _miniPolicyService = service;
            _agencyService = agencyService;
            _navigationService = navigationService;
            // The password view model's UserName becomes the default Agency in Refresh.
            _portalUserPasswordViewModel = new PortalUserPasswordViewModel(_agencyService);

            _errors = new ObservableCollection<ValidationError>();
            // The handler is attached before any error is added, so ErrorVisible, ErrorCount and
            // ErrorMessage track the collection from the start.
            _errors.CollectionChanged += ErrorCollectionChanged;

            _mvxMessageTokenSelected = Messenger.Subscribe<SelectedMessage>(SelectedMessageReceived);
        }

        /// <summary>
        /// Exposes the live working object, not a copy, so changes made through it are what Save
        /// persists.
        /// </summary>
        public MiniPolicy MiniPolicy => this._miniPolicy;

        string _focussedName;

        /// <summary>
        /// Holds a field name as text, either a Fields member name, a literal such as "Doc" or
        /// "Term", or a validation error's Property; setting it runs no handler.
        /// </summary>
        public string FocussedName
        {
            get { return _focussedName; }
            set
            {
                _focussedName = value;
                RaisePropertyChanged(() => FocussedName);
            }
        }

        string _policyNo = string.Empty;

        public string PolicyNo
        {
            get
            {
                return _policyNo;
            }

            set
            {
                // This is the pattern most text setters follow. The field is stored first, because
                // the handler reads the field and not value, then UpdateValues runs, then the
                // change is notified. Assigning the same text again skips both steps.
                if (_policyNo != value)
                {
                    _policyNo = value;
                    // The PolicyNo handler can look up an existing record and load it through
                    // UpdateViewModel, which reassigns this property while it is still being set.
                    UpdateValues(Fields.PolicyNo);
                    RaisePropertyChanged(() => PolicyNo);
                }
            }
        }

        bool _inUse = true;

        public bool InUse
        {
            get
            {
                return _inUse;
            }

            set
            {
                // Writes straight to the working object with no handler and no equality check, so
                // the change is notified even when the value is unchanged.
                _inUse = value;
                _miniPolicy.InUse = value;
                RaisePropertyChanged(() => InUse);
            }
        }

        string _holderName;

        public string HolderName
        {
            get
            {
                return _holderName;
            }

            set
            {
                if (value != _holderName)
                {
                    _holderName = value;
                    UpdateValues(Fields.Name);
                    RaisePropertyChanged(() => HolderName);
                }
            }
        }

        string _holderDob = string.Empty;

        public string HolderDob
        {
            get
            {
                return _holderDob;
            }

            set
            {
                if (_holderDob != value)
                {
                    _holderDob = value;
                    UpdateValues(Fields.Dob);
                    RaisePropertyChanged(() => HolderDob);
                }
            }
        }

        string _holderAge = string.Empty;

        public string HolderAge
        {
            get
            {
                return _holderAge;
            }

            set
            {
                if (value != _holderAge)
                {
                    _holderAge = value;
                    UpdateValues(Fields.Age);
                    RaisePropertyChanged(() => HolderAge);
                }
            }
        }

        string _familyName;

        public string FamilyName
        {
            get
            {
                return _familyName;
            }

            set
            {
                if (value != _familyName)
                {
                    _familyName = value;
                    UpdateValues(Fields.FamilyName);
                    RaisePropertyChanged(() => FamilyName);
                }
            }
        }

        string _doc = string.Empty;

        public string Doc
        {
            get
            {
                return _doc;
            }

            set
            {
                if (_doc != value)
                {
                    _doc = value;
                    UpdateValues(Fields.Doc);
                    RaisePropertyChanged(() => Doc);
                }
            }
        }

        public string _planNo;

        public string PlanNo
        {
            get
            {
                return _planNo;
            }

            set
            {
                if (_planNo != value)
                {
                    _planNo = value;
                    UpdateValues(Fields.PlanNo);
                    RaisePropertyChanged(() => PlanNo);
                }
            }
        }

        string _planName = string.Empty;

        public string PlanName
        {
            get
            {
                // Normalises a null plan name to an empty string for binding.
                if (string.IsNullOrEmpty(_planName))
                {
                    return string.Empty;
                }
                else
                {
                    return _planName;
                }
            }

            set
            {
                _planName = value;
                RaisePropertyChanged(() => PlanName);
            }
        }

        string _term = string.Empty;

        public string Term
        {
            get
            {
                return _term;
            }

            set
            {
                if (_term != value)
                {
                    _term = value;
                    UpdateValues(Fields.Term);
                }

                // Unlike the other text setters, Term notifies on every assignment, including when
                // the value is unchanged.
                RaisePropertyChanged(() => Term);
            }
        }

        string _ppt = string.Empty;

        public string Ppt
        {
            get
            {
                return _ppt;
            }

            set
            {
                if (_ppt != value)
                {
                    _ppt = value;
                    UpdateValues(Fields.Ppt);
                    RaisePropertyChanged(() => Ppt);
                }
            }
        }

        ModeRecord _mode;

        public ModeRecord PlanMode
        {
            get
            {
                return _mode;
            }

            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    UpdateValues(Fields.PlanMode);
                    RaisePropertyChanged(() => PlanMode);
                }
            }
        }

        /// <summary>
        /// Choices for the mode picker. PlanMode is always assigned a newly built ModeRecord rather
        /// than an item from this list.
        /// </summary>
        ObservableCollection<ModeRecord> _modes = new ObservableCollection<ModeRecord>()
        {
            new ModeRecord(){Id = Mode.Yly, ModeString = Mode.Yly.ToString()},
            new ModeRecord(){Id = Mode.Hly, ModeString = Mode.Hly.ToString()},
            new ModeRecord(){Id = Mode.Qly, ModeString = Mode.Qly.ToString()},
            new ModeRecord(){Id = Mode.MlyECS, ModeString = Mode.MlyECS.ToString()},
            new ModeRecord(){Id = Mode.SSS, ModeString = Mode.SSS.ToString()},
            new ModeRecord(){Id = Mode.Mly, ModeString = Mode.Mly.ToString()},
            new ModeRecord(){Id = Mode.Single, ModeString = Mode.Single.ToString()}
        };

        /// <summary>
        /// Available Mode.
        /// </summary>
        public ObservableCollection<ModeRecord> Modes
        {
            get
            {
                // The getter never returns null. When the field is null, a new empty collection is
                // returned on each call and is not stored.
                return _modes ?? (new ObservableCollection<ModeRecord>());
            }

            set
            {
                _modes = value;
                RaisePropertyChanged(() => Modes);
            }
        }

        string _sa = string.Empty;

        public string Sa
        {
            get
            {
                return _sa;
            }

            set
            {
                if (_sa != value)
                {
                    _sa = value;
                    UpdateValues(Fields.Sa);
                    RaisePropertyChanged(() => Sa);
                }
            }
        }

        string _premium = string.Empty;

        public string Premium
        {
            get
            {
                return _premium;
            }

            set
            {
                if (_premium != value)
                {
                    _premium = value;
                    UpdateValues(Fields.Premium);
                    RaisePropertyChanged(() => Premium);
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
                if (_fup != value)
                {
                    _fup = value;
                    UpdateValues(Fields.Fup);
                    RaisePropertyChanged(() => Fup);
                }
            }
        }

        private string _agency = string.Empty;

        public string Agency
        {
            get
            {
                return _agency;
            }

            set
            {
                // Agency and Branch have no equality check, so their handlers run and notify on
                // every assignment.
                _agency = value;
                UpdateValues(Fields.Agency);
                RaisePropertyChanged(() => Agency);
            }
        }

        private string _branch = string.Empty;

        public string Branch
        {
            get
            {
                return _branch;
            }

            set
            {
                _branch = value;
                UpdateValues(Fields.Branch);
                RaisePropertyChanged(() => Branch);
            }
        }

        private bool _isService;

        public bool IsService
        {
            get
            {
                return _isService;
            }

            set
            {
                _isService = value;
                _miniPolicy.IsService = value;
                RaisePropertyChanged(() => IsService);
            }
        }

        private ObservableCollection<PolicyNewStatusRecord> _policyStatus = new ObservableCollection<PolicyNewStatusRecord>
            {
                new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.Inforce, Caption = TalsaRo.Core.PolicyStatus.Inforce.ToString() },
                new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.ExtendedClaimConcession, Caption = TalsaRo.Core.PolicyStatus.ExtendedClaimConcession.ToString() },
                new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.Lapsed, Caption = TalsaRo.Core.PolicyStatus.Lapsed.ToString() },
                new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.Paidup, Caption = TalsaRo.Core.PolicyStatus.Paidup.ToString() },
                new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.FullyPaidup, Caption = TalsaRo.Core.PolicyStatus.FullyPaidup.ToString() },
                new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.Matured, Caption = TalsaRo.Core.PolicyStatus.Matured.ToString() },
                new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.MaturedPaidup, Caption = TalsaRo.Core.PolicyStatus.MaturedPaidup.ToString() },
                new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.Surrendered, Caption = TalsaRo.Core.PolicyStatus.Surrendered.ToString() },
                new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.Claimed, Caption = TalsaRo.Core.PolicyStatus.Claimed.ToString() }
            };

        public ObservableCollection<PolicyNewStatusRecord> PolicyStatus
        {
            get { return _policyStatus; }
            set
            {
                _policyStatus = value;
                RaisePropertyChanged(() => this.PolicyStatus);
            }
        }

        /// <summary>
        /// Starts at Inforce, the same status Refresh restores.
        /// </summary>
        private PolicyNewStatusRecord _selectedPolicyStatus = new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.Inforce, Caption = TalsaRo.Core.PolicyStatus.Inforce.ToString() };
        public PolicyNewStatusRecord SelectedPolicyStatus
        {
            get
            {
                return _selectedPolicyStatus;
            }

            set
            {
                _selectedPolicyStatus = value;
                UpdateValues(Fields.PolicyStatus);
                RaisePropertyChanged(() => SelectedPolicyStatus);
            }
        }

        public ICommand FamilySearchCommand
        {
            get
            {
                // A new command is built on every get. The flag is raised before navigating so the
                // reply from the family register is accepted.
                return new MvxCommand(() =>
                {
                    _familySearchMode = true;
                    _navigationService.Navigate<FamilyRegisterViewModel>();
                });
            }
        }

        private ObservableCollection<ValidationError> _errors;

        public ObservableCollection<ValidationError> Errors
        {
            get
            {
                return _errors;
            }
        }

        private void ErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // This runs on every Add, RemoveAt and Clear. For example, after a validator adds
            // three errors one at a time, ErrorCount ends at 3 and ErrorMessage holds the first
            // error's message.
            ErrorVisible = Errors.Count > 0;
            ErrorCount = Errors.Count;
            ErrorMessage = Errors.Count > 0 ? Errors[0].Message : string.Empty;
        }

        private bool _errorVisible;

        public bool ErrorVisible
        {
            get
            {
                return _errorVisible;
            }

            set
            {
                _errorVisible = Errors.Count > 0;
                RaisePropertyChanged(() => ErrorVisible);
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        private int _errorCount;

        public int ErrorCount
        {
            get
            {
                return _errorCount;
            }

            set
            {
                _errorCount = value;
                RaisePropertyChanged(() => ErrorCount);
            }
        }

        /// <summary>
        /// Maps a changed field to its handler. Fields values with no branch here, such as All or
        /// PrintName, do nothing.
        /// </summary>
        private void UpdateValues(Fields valueChanged)
        {
            if (Fields.PolicyNo == valueChanged)
            {
                this.PolicyNoChange();
            }
            else if (Fields.Doc == valueChanged)
            {
                this.DocChange();
            }
            else if (Fields.PlanNo == valueChanged)
            {
                this.PlanNoChange();
            }
            else if (Fields.FamilyName == valueChanged)
            {
                this.FamilyNameChange();
            }
            else if (Fields.Name == valueChanged)
            {
                this.HolderNameChange();
            }
            else if (Fields.Dob == valueChanged)
            {
                this.HolderDobChange();
            }
            else if (Fields.Age == valueChanged)
            {
                this.HolderAgeChange();
            }
            else if (Fields.Term == valueChanged)
            {
                this.TermChange();
            }
            else if (Fields.Ppt == valueChanged)
            {
                this.PptChange();
            }
            else if (Fields.PlanMode == valueChanged)
            {
                this.ModeChange();
            }
            else if (Fields.Sa == valueChanged)
            {
                this.SaChange();
            }
            else if (Fields.Premium == valueChanged)
            {
                this.PremiumChange();
            }
            else if (Fields.Fup == valueChanged)
            {
                this.FupChange();
            }
            else if (Fields.Agency == valueChanged)
            {
                this.AgencyChange();
            }
            else if (Fields.Branch == valueChanged)
            {
                this.BranchChange();
            }
            else if (Fields.PolicyStatus == valueChanged)
            {
                this.PolicyStatusChange();
            }
        }

        public void UpdateViewModel(MiniPolicy miniPolicy)
        {
            // Resetting first clears the old text and errors, so nothing from the previous record
            // survives. Refresh's own assignments run their handlers against a blank object.
            Refresh();
            if (miniPolicy != null)
            {
                // Copies the record field by field into a new object with the same Id, so edits go
                // to this copy rather than the caller's instance.
                _miniPolicy = new MiniPolicy(miniPolicy.Id);
                _miniPolicy.PolicyNo = miniPolicy.PolicyNo;
                _miniPolicy.PlanNo = miniPolicy.PlanNo;
                _miniPolicy.Doc = miniPolicy.Doc;
                _miniPolicy.Name = miniPolicy.Name;
                _miniPolicy.Dob = miniPolicy.Dob;
                _miniPolicy.Age = miniPolicy.Age;
                _miniPolicy.FamilyName = miniPolicy.FamilyName;
                _miniPolicy.Term = miniPolicy.Term;
                _miniPolicy.Ppt = miniPolicy.Ppt;
                _miniPolicy.Mode = miniPolicy.Mode;
                _miniPolicy.Sa = miniPolicy.Sa;
                _miniPolicy.Premium = miniPolicy.Premium;
                _miniPolicy.Fup = miniPolicy.Fup;
                _miniPolicy.PolicyStatus = miniPolicy.PolicyStatus;
                _miniPolicy.Agency = miniPolicy.Agency;
                _miniPolicy.Branch = miniPolicy.Branch;
                _miniPolicy.InUse = miniPolicy.InUse;
                _miniPolicy.IsService = miniPolicy.IsService;
                // Cleared before the property assignments below, so UpdateFup, which they trigger,
                // leaves the stored Fup alone.
                _newRecord = false;
            }
            else
            {
                _miniPolicy = new MiniPolicy();
                _miniPolicy.InUse = true;
                _newRecord = true;
            }

            // Each assignment below runs its handler against the already filled working object.
            // With PlanNo, Dob and Doc all present, for example, the HolderDob assignment makes
            // UpdateHolder recalculate Age and set HolderAge, and the later HolderAge line then
            // shows that recalculated value.
            PolicyNo = _miniPolicy.PolicyNo;
            HolderName = _miniPolicy.Name;
            FamilyName = _miniPolicy.FamilyName;
            // A date still at DateTime.MinValue counts as unset, so its text keeps the empty value
            // Refresh gave it.
            if (_miniPolicy.Dob > DateTime.MinValue)
            {
                HolderDob = _miniPolicy.Dob.ToString(Constants.DATEFORMAT);
            }

            // Age is shown even when it is 0, whereas Term, Ppt and Sa show empty text for zero.
            HolderAge = _miniPolicy.Age.ToString();
            if (_miniPolicy.Doc > DateTime.MinValue)
            {
                Doc = _miniPolicy.Doc.ToString(Constants.DATEFORMAT);
            }

            PlanNo = _miniPolicy.PlanNo;
            // Assigning Term runs TermChange, which may fill Ppt from the plan before the stored
            // Ppt is assigned below.
            if (_miniPolicy.Term > 0)
            {
                Term = _miniPolicy.Term.ToString();
            }
            else
            {
                Term = string.Empty;
            }

            PlanMode = new ModeRecord { Id = _miniPolicy.Mode, ModeString = _miniPolicy.Mode.ToString() };
            if (_miniPolicy.Ppt > 0)
            {
                Ppt = _miniPolicy.Ppt.ToString();
            }
            else
            {
                Ppt = string.Empty;
            }

            if (_miniPolicy.Sa > 0)
            {
                Sa = _miniPolicy.Sa.ToString();
            }
            else
            {
                Sa = string.Empty;
            }

            if (_miniPolicy.Premium > 0)
            {
                Premium = _miniPolicy.Premium.ToString();
            }
            else
            {
                Premium = _miniPolicy.Premium.ToString();
            }

            if (_miniPolicy.Fup > DateTime.MinValue)
            {
                Fup = _miniPolicy.Fup.ToString(Constants.DATEFORMAT);
            }

            IsService = _miniPolicy.IsService;
            Branch = _miniPolicy.Branch;
            Agency = _miniPolicy.Agency;
            InUse = _miniPolicy.InUse;

            // The status shown comes from a MiniPolicyRecord wrapped around the argument (null for
            // a new record), and it replaces the status copied above.
            var miniRecord = new MiniPolicyRecord { MiniPolicy = miniPolicy };
            _miniPolicy.PolicyStatus = miniRecord.PolicyStatus;
            SelectedPolicyStatus = new PolicyNewStatusRecord { Id = _miniPolicy.PolicyStatus, Caption = _miniPolicy.PolicyStatus.ToString() };
        }

        /// <summary>
        /// Resets the form to a blank new record. _miniPolicy is replaced first so that the
        /// write-through setters below have a target.
        /// </summary>
        public void Refresh()
        {
            _miniPolicy = new MiniPolicy();
            PolicyNo = string.Empty;
            HolderName = string.Empty;
            HolderDob = string.Empty;
            HolderAge = string.Empty;
            FamilyName = string.Empty;
            Doc = string.Empty;
            PlanNo = string.Empty;
            Term = string.Empty;
            Ppt = string.Empty;
            Sa = string.Empty;
            Premium = string.Empty;
            Fup = string.Empty;
            IsService = false;
            Agency = _portalUserPasswordViewModel.UserName;
            Branch = string.Empty;
            PlanName = string.Empty;
            PlanMode = new ModeRecord { Id = Mode.Yly, ModeString = Mode.Yly.ToString() };
            InUse = true;
            SelectedPolicyStatus = new PolicyNewStatusRecord { Id = TalsaRo.Core.PolicyStatus.Inforce, Caption = TalsaRo.Core.PolicyStatus.Inforce.ToString() };
            // Errors are cleared after the assignments, so anything a handler adds while resetting
            // is discarded as well.
            RemoveErrors(Fields.All);
            FocussedName = Fields.PolicyNo.ToString();
            _newRecord = true;
        }

        /// <summary>
        /// Validation checks the working object, not the text, so text that failed to parse is
        /// judged by whatever value its handler stored (often 0). The form is reset only after a
        /// successful save.
        /// </summary>
        public void Save()
        {
            Validate();
            if (ErrorCount > 0)
            {
                return;
            }

            _miniPolicyService.Save(_miniPolicy);
            Refresh();
        }

        /// <summary>
        /// Rebuilds the working object from all the text fields at once. Trim needs _holderName and
        /// _familyName to be non-null, which Refresh ensures by setting them to empty strings.
        /// </summary>
        private void UpdatePolicyDetail()
        {
            FocussedName = Fields.PolicyNo.ToString();
            MiniPolicy.PolicyNo = _policyNo;
            MiniPolicy.Name = _holderName.Trim();
            MiniPolicy.FamilyName = _familyName.Trim();
            MiniPolicy.InUse = _inUse;
            if (!string.IsNullOrEmpty(_doc))
            {
                DateTime dD = DateTime.MinValue;
                if (Helper.DateParse(_doc, out dD))
                {
                    MiniPolicy.Doc = dD;
                }
            }

            if (!string.IsNullOrEmpty(_holderDob))
            {
                DateTime dD = DateTime.MinValue;
                if (Helper.DateParse(_holderDob, out dD))
                {
                    MiniPolicy.Dob = dD;
                    if (_miniPolicy.Doc > DateTime.MinValue)
                    {
                        // Here age is computed with a false flag, whereas UpdateHolder takes the
                        // flag from the plan's NearBirthday setting.
                        MiniPolicy.Age = Helper.Age(false, dD, _miniPolicy.Doc);
                    }
                }
            }

            // An age typed in the text overrides the age derived above and resets Dob to Doc minus
            // that many years. For example, age 30 gives a Dob exactly 30 years before Doc.
            if (!string.IsNullOrEmpty(_holderAge))
            {
                int age = 0;
                if (int.TryParse(_holderAge, out age))
                {
                    MiniPolicy.Age = age;
                    if (MiniPolicy.Doc > DateTime.MinValue)
                    {
                        MiniPolicy.Dob = _miniPolicy.Doc.AddYears(-age);
                    }
                }
            }

            if (!string.IsNullOrEmpty(_planNo))
            {
                MiniPolicy.PlanNo = _planNo;
            }

            if (!string.IsNullOrEmpty(_term))
            {
                int iVal = 0;
                if (int.TryParse(_term, out iVal))
                {
                    MiniPolicy.Term = iVal;
                }
            }

            if (!string.IsNullOrEmpty(_ppt))
            {
                int iVal = 0;
                if (int.TryParse(_ppt, out iVal))
                {
                    MiniPolicy.Ppt = iVal;
                }
            }

            // Sa is parsed as int here, whereas SaChange uses long. Text beyond the Int32 range
            // therefore leaves the stored Sa as it was.
            if (!string.IsNullOrEmpty(_sa))
            {
                int iVal = 0;
                if (int.TryParse(_sa, out iVal))
                {
                    MiniPolicy.Sa = iVal;
                }
            }

            if (!string.IsNullOrEmpty(_premium))
            {
                decimal dVal = 0;
                if (decimal.TryParse(_premium, out dVal))
                {
                    MiniPolicy.Premium = dVal;
                }
            }

            if (!string.IsNullOrEmpty(_fup))
            {
                DateTime dVal = DateTime.MinValue;
                if (Helper.DateParse(_fup, out dVal))
                {
                    MiniPolicy.Fup = dVal;
                }
            }
        }

        public void Validate()
        {
            RemoveErrors(Fields.All);
            // Each Add fires ErrorCollectionChanged, so the count and first message are up to date
            // when the loop ends.
            foreach (var v in MiniPolicy.Validator.Validate(MiniPolicy).Errors)
            {
                Errors.Add(v);
            }

            if (Errors.Count() > 0)
            {
                // Moves focus to the first failing property so the user can correct it.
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

            // The loop walks backwards so that RemoveAt does not shift entries not yet checked.
            // Both names are upper-cased, so an error whose Property is "planno" still matches
            // PlanNo.
            for (int i = Errors.Count() - 1; i >= 0; i--)
            {
                if (Errors[i].Property.ToUpper() == field.ToString().ToUpper())
                {
                    Errors.RemoveAt(i);
                }
            }
        }

        private void PolicyNoChange()
        {
            // The guard compares against the working object's number. UpdateViewModel copies
            // PolicyNo into its new object before assigning this property, so the reassignment
            // during a load finds them equal and does not search again.
            if (_miniPolicy.PolicyNo != _policyNo)
            {
                _miniPolicy.PolicyNo = _policyNo;
                MiniPolicy miniPolicy = _miniPolicyService.FindByPolicyNo(this.PolicyNo);
                if (miniPolicy != null)
                {
                    this.UpdateViewModel(miniPolicy);
                }
            }
        }

        /// <summary>
        /// A parsed Doc drives both the age and the Fup recalculation. Unparseable text leaves the
        /// stored date unchanged, and empty text only moves focus to Doc.
        /// </summary>
        private void DocChange()
        {
            if (!string.IsNullOrEmpty(_doc))
            {
                DateTime dVal = DateTime.MinValue;
                if (Helper.DateParse(_doc, out dVal))
                {
                    _miniPolicy.Doc = dVal;
                    this.UpdateHolder();
                    this.UpdateFup();
                }
            }
            else
            {
                // Need a Doc.
                FocussedName = "Doc";
            }
        }

        /// <summary>
        /// The number is stored before the lookup, so it is kept even when the lookup throws. Any
        /// exception becomes a single "Invalid Plan No" error, with earlier PlanNo errors removed
        /// first so they do not pile up. A later successful lookup does not remove that error;
        /// Validate or Refresh clears it.
        /// </summary>
        private void PlanNoChange()
        {
            if (!string.IsNullOrEmpty(_planNo))
            {
                try
                {
                    _miniPolicy.PlanNo = _planNo;
                    PlanName = OldPlan.PlanName(_planNo);
                }
                catch (Exception)
                {
                    RemoveErrors(Fields.PlanNo);
                    Errors.Add(new ValidationError("Invalid Plan No", Fields.PlanNo.ToString()));
                    PlanName = "";
                }
            }
        }

        private void FamilyNameChange()
        {
            _miniPolicy.FamilyName = _familyName;
        }

        private void HolderNameChange()
        {
            _miniPolicy.Name = _holderName;
        }

        /// <summary>
        /// Unparseable text resets Dob to DateTime.MinValue, unlike DocChange, which keeps the old
        /// date. Age is then recomputed only if PlanNo and Doc are also set, and focus moves on to
        /// Term. Empty text does nothing.
        /// </summary>
        private void HolderDobChange()
        {
            if (!string.IsNullOrEmpty(_holderDob))
            {
                DateTime dVal = DateTime.MinValue;
                if (Helper.DateParse(_holderDob, out dVal))
                {
                    _miniPolicy.Dob = dVal;
                }
                else
                {
                    _miniPolicy.Dob = DateTime.MinValue;
                }

                this.UpdateHolder();
                FocussedName = "Term";
            }
        }

        /// <summary>
        /// Derives Dob from Doc minus the age and writes the _holderDob field directly, which keeps
        /// HolderDobChange from running and recomputing age from the plan. The notification is then
        /// raised by hand. Unparseable text sets Age to 0 and leaves Dob alone.
        /// </summary>
        private void HolderAgeChange()
        {
            if (!string.IsNullOrEmpty(_holderAge))
            {
                int iVal = 0;
                if (int.TryParse(_holderAge, out iVal))
                {
                    // When UpdateHolder sets HolderAge, it has already stored the same age, so
                    // this check is false and the real date of birth is not replaced by one
                    // derived from the age.
                    if (_miniPolicy.Age != iVal)
                    {
                        _miniPolicy.Age = iVal;
                        var dob = Helper.AddYears(_miniPolicy.Doc, -iVal);
                        _miniPolicy.Dob = dob;
                        _holderDob = dob.ToString(Constants.DATEFORMAT);
                    }
                }
                else
                {
                    _miniPolicy.Age = 0;
                }

                RaisePropertyChanged(() => HolderDob);
            }
        }

        /// <summary>
        /// A parsed term may fill in Ppt through UpdatePpt, and unparseable text stores 0. Blank or
        /// whitespace text leaves the stored term unchanged.
        /// </summary>
        private void TermChange()
        {
            if (!string.IsNullOrWhiteSpace(_term))
            {
                int iVal = 0;
                if (int.TryParse(_term, out iVal))
                {
                    _miniPolicy.Term = iVal;
                    this.UpdatePpt();
                }
                else
                {
                    _miniPolicy.Term = 0;
                }
            }
        }

        private void PptChange()
        {
            if (!string.IsNullOrWhiteSpace(_ppt))
            {
                int iVal = 0;
                if (int.TryParse(_ppt, out iVal))
                {
                    _miniPolicy.Ppt = iVal;
                    // A Ppt of 1 forces Single mode. Assigning PlanMode runs ModeChange, which
                    // calls UpdateFup, and the call below then runs UpdateFup again.
                    if (_miniPolicy.Ppt == 1 && _miniPolicy.Mode != Mode.Single)
                    {
                        PlanMode = new ModeRecord { Id = Mode.Single, ModeString = Mode.Single.ToString() };
                    }

                    this.UpdateFup();
                }
                else
                {
                    _miniPolicy.Ppt = 0;
                }
            }
        }

        private void ModeChange()
        {
            // A null selection leaves the stored mode unchanged.
            if (_mode != null)
            {
                _miniPolicy.Mode = _mode.Id;
                this.UpdateFup();
            }
        }

        private void SaChange()
        {
            long lVal = 0;
            // Empty or non-numeric text stores 0.
            if (long.TryParse(_sa, out lVal))
            {
                _miniPolicy.Sa = lVal;
            }
            else
            {
                _miniPolicy.Sa = 0;
            }
        }

        private void PremiumChange()
        {
            decimal dVal = 0;
            // decimal.TryParse uses the current culture's separators. Text that fails to parse
            // stores 0.
            if (decimal.TryParse(_premium, out dVal))
            {
                _miniPolicy.Premium = dVal;
            }
            else
            {
                _miniPolicy.Premium = 0;
            }
        }

        private void FupChange()
        {
            // Empty or unparseable text leaves the stored Fup unchanged.
            if (!string.IsNullOrEmpty(_fup))
            {
                DateTime dVal = DateTime.MinValue;
                if (Helper.DateParse(_fup, out dVal))
                {
                    _miniPolicy.Fup = dVal;
                }
            }
        }

        private void AgencyChange()
        {
            _miniPolicy.Agency = _agency;
        }

        private void BranchChange()
        {
            _miniPolicy.Branch = _branch;
        }

        private void IsServiceChange()
        {
            _miniPolicy.IsService = _isService;
        }

        private void PolicyStatusChange()
        {
            // A null selection leaves the stored status unchanged.
            if (_selectedPolicyStatus != null)
            {
                _miniPolicy.PolicyStatus = _selectedPolicyStatus.Id;
            }
        }

        private void UpdateHolder()
        {
            // Needs a non-null PlanNo (an empty string passes) plus a set Dob and Doc. The plan's
            // NearBirthday setting chooses how Helper.Age counts. Assigning HolderAge then runs
            // HolderAgeChange, which finds the age already stored and leaves Dob alone.
            if (_miniPolicy.PlanNo != null && _miniPolicy.Dob > DateTime.MinValue && _miniPolicy.Doc > DateTime.MinValue)
            {
                _miniPolicy.Age = Helper.Age(OldPlan.NearBirthday(_miniPolicy.PlanNo), _miniPolicy.Dob, _miniPolicy.Doc);
                HolderAge = _miniPolicy.Age.ToString();
            }
        }

        private void UpdateFup()
        {
            // Runs only for new records that have a Doc and a positive Ppt. Assigning Fup runs
            // FupChange, which parses the formatted text back into the working object.
            if (_miniPolicy.Doc > DateTime.MinValue && _miniPolicy.Ppt > 0 && _newRecord)
            {
                _miniPolicy.Fup = Helper.NextFup(_miniPolicy.Doc, DateTime.Today, _miniPolicy.Mode);
                Fup = _miniPolicy.Fup.ToString(Constants.DATEFORMAT);
            }
        }

        private void UpdatePpt()
        {
            // Uses whatever Age is currently stored. Ppt is filled in only when the plan offers
            // exactly one option; no options or several leave it for the user.
            if (!string.IsNullOrEmpty(_miniPolicy.PlanNo) && _miniPolicy.Dob > DateTime.MinValue && _miniPolicy.Term > 0)
            {
                IList<int> ppt = OldPlan.Ppt(_miniPolicy.PlanNo, _miniPolicy.Age, _miniPolicy.Term, 0);
                if (ppt.Count == 1)
                {
                    // Comparing with the current text skips the assignment when nothing would
                    // change. When it is assigned, PptChange runs and may switch the mode to
                    // Single and recompute Fup.
                    if (Ppt != ppt[0].ToString())
                    {
                        Ppt = ppt[0].ToString();
                    }
                }
            }
        }

        private void SelectedMessageReceived(SelectedMessage msg)
        {
            // Accepts only a non-empty value sent by the family register while a search started
            // here is pending. Clearing the flag makes later broadcasts be ignored.
            if ((msg.Sender is FamilyRegisterViewModel) && _familySearchMode && !string.IsNullOrEmpty(msg.StringValue))
            {
                FamilyName = msg.StringValue;
                _familySearchMode = false;
            }
        }

        /// <summary>
        /// Member names double as strings. They are compared case-insensitively with
        /// ValidationError.Property in RemoveErrors and assigned to FocussedName, so renaming a
        /// member changes those matches.
        /// </summary>
        private enum Fields
        {
            PolicyNo,
            Name,
            FamilyName,
            PrintName,
            Dob,
            Age,
            Doc,
            PlanNo,
            Term,
            Ppt,
            PlanMode,
            Sa,
            Premium,
            Fup,
            PolicyStatus,
            LoanAmount,
            PaidupAmount,
            VestedBonus,
            SurrenderAmount,
            Agency,
            Branch,
            IsService,
            All
        };
    }
}
