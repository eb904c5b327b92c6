/*
 * Drives the medical calculator entry form, where the holder's name, birth date, age and
 * calculation date are typed as strings. Each change is validated for that field alone and then
 * applied to a working PolicyDetail. Birth date and age are kept in step: each one rewrites the
 * other's backing field directly, so the two setters do not call each other. Policies are edited
 * in a child PolicyDetailViewModel, copied into PolicyDetailRecords by AddToList, and removed by
 * selection. The summary command validates the whole form, then serializes the records to JSON and
 * navigates to CalculatorResultViewModel with them, the result type and the calculation date.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.NavigationEntities;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.ViewModels
{   
    public class MedicalCalculatorViewModel : BaseEntryFormViewModel
    {
        private IMvxJsonConverter _jsonConverter;
        private PolicyDetail _policyDetail;
        private DateTime _calculationOn;
        private IMvxNavigationService _navigationService;
        /// <summary>
        /// The ToString text of each value is the Property key stored on a ValidationError, and it
        /// is copied into FocussedName when an error is found. All is used only to clear every
        /// error at once.
        /// </summary>
        public enum Fields
        {
            HolderName=0,
            HolderDob,
            HolderAge,
            CalculationDate,
            PolicyDetailList,
            All
        }
        private bool _isBusy=false;

        private string _focussedName;
        private string _holderDob;
        private string _holderAge;
        private string _holderName;
        private string _calculationDate;
        private PolicyDetailViewModel _policyDetailViewModel;
        private ObservableCollection<PolicyDetailRecord> _policyDetailRecords;
        public MedicalCalculatorViewModel(IPlanFactory planFactory, IMvxJsonConverter jsonConverter, IRiderService riderService, IProspectiveClientService prospectiveClientService, IMvxNavigationService navigationService, IGeneralSettingService generalSettingService)
        {
            _jsonConverter = jsonConverter;
            _navigationService = navigationService;
            _policyDetailViewModel = new PolicyDetailViewModel(planFactory, DataEntryType.MedicalCalculator,  riderService, prospectiveClientService, navigationService,generalSettingService);
            // Reading PolicyDetailRecords here creates the backing collection, which Initialize
            // then clears through the field, so this line must come before Initialize. The handler
            // is attached to this instance only; a collection assigned later through the setter is
            // not watched.
            PolicyDetailRecords.CollectionChanged += OnCollectionChanged;
            Initialize();
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; RaisePropertyChanged(() => IsBusy); }
        }

        public string FocussedName
        {
            get { return _focussedName; }
            set { _focussedName = value; RaisePropertyChanged(() => FocussedName); }
        }

        /// <summary>
        /// The change check stops identical values from re-running validation. UpdateValues runs
        /// before the change notice, so by the time HolderDob is announced the holder and the age
        /// text are already updated.
        /// </summary>
        public string HolderDob
        {
            get { return _holderDob; }
            set
            {
                if (_holderDob != value)
                {
                    _holderDob = value;
                    UpdateValues(Fields.HolderDob);
                    RaisePropertyChanged(() => HolderDob);
                }
            }
        }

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
                    UpdateValues(Fields.HolderAge);
                    RaisePropertyChanged(() => HolderAge);
                }
            }
        }

        public string HolderName
        {
            get { return _holderName; }
            set
            {
                if (_holderName != value)
                {
                    _holderName = value;
                    UpdateValues(Fields.HolderName);
                    RaisePropertyChanged(() => HolderName);
                }
            }
        }

        public string CalculationDate
        {
            get { return _calculationDate; }
            set
            {
                if (_calculationDate != value)
                {
                    _calculationDate = value;
                    UpdateValues(Fields.CalculationDate);
                    RaisePropertyChanged(() => CalculationDate);
                }
            }
        }

        public bool DeleteRequired
        {
            get { return PolicyDetailRecords.Count > 0; }
        }

        public PolicyDetailViewModel PolicyDetailViewModel
        {
            get { return _policyDetailViewModel; }
            set { _policyDetailViewModel = value; RaisePropertyChanged(() => PolicyDetailViewModel); }
        }

		public ObservableCollection<PolicyDetailRecord> PolicyDetailRecords
        {
            get { return _policyDetailRecords ?? (_policyDetailRecords = new ObservableCollection<PolicyDetailRecord>()); }
            set { _policyDetailRecords = value; RaisePropertyChanged(() => PolicyDetailRecords); }
        }

        /// <summary>
        /// Each read of a command property builds a new MvxCommand.
        /// </summary>
        public ICommand AddNewPolicyCommand
        {
            get { return new MvxCommand(() => DoAddNewPolicy()); }
        }

        public ICommand DoItemSelectCommand
        {
            get { return new MvxCommand<PolicyDetailRecord>(policyDetailRecord => ShowPolicyDetail(policyDetailRecord)); }
        }

        public ICommand DeletePolicyCommand
        {
            get { return new MvxCommand(() => DoDeletePolicy()); }
        }

        /// <summary>
        /// The lambda does not await DoSummaryAsync, so the command returns as soon as that method
        /// reaches its await, while serialization and navigation are still running.
        /// </summary>
        public ICommand SummaryCommand
        {
            get { return new MvxCommand(() => DoSummaryAsync()); }
        }

        /// <summary>
        /// Validation runs on the calling thread. IsBusy is raised around the background work only
        /// when no error is found; otherwise the first error is published and Validate has already
        /// moved focus to it.
        /// </summary>
        public async Task DoSummaryAsync()
        {
            UpdatePolicyDetail();
            // Validet to check errors
            Validate();
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return;
            }
            IsBusy = true;
            await Task.Factory.StartNew(() => DoSummary());
            IsBusy = false;
        }
        /// <summary>
        /// The records are serialized from the field. The date is passed as the string the user
        /// typed, not as a DateTime.
        /// </summary>
        private void DoSummary()
        {
            var policyJson = _jsonConverter.SerializeObject(_policyDetailRecords);
            var param = new
                Dictionary<string, string>() { { "summary", policyJson},{"type",CalculatorResultType.MedicalCalculator.ToString()},{"date",CalculationDate.ToString() }   };
            _navigationService.Navigate<CalculatorResultViewModel, Dictionary<string, string>>(param);
        }
        /// <summary>
        /// Validation always runs first, then at most one change handler. HolderName has no format
        /// check, so for that field only its old errors are cleared.
        /// </summary>
        private void UpdateValues(Fields valueChanged)
        {
            // Validate entered data as it happen
            ValidateEnteredValues(valueChanged);

            if (Fields.HolderName == valueChanged)
            {
                HolderNameChange();
                return;
            }

            if (Fields.HolderDob == valueChanged)
            {
                HolderDobChange();
                return;
            }

            if (Fields.HolderAge == valueChanged)
            {
                HolderAgeChange();
                return;
            }

            if (Fields.CalculationDate == valueChanged)
            {
                CalculationDateChange();
                return;
            }
        }

        /// <summary>
        /// A name typed before any valid birth date is not lost, because UpdateHolder reads
        /// HolderName when it later creates the holder.
        /// </summary>
        private void HolderNameChange()
        {
            if ((!string.IsNullOrEmpty(_holderName)) && (_policyDetail.Holder != null))
            {
                _policyDetail.Holder.Name = _holderName;
            }
        }

        /// <summary>
        /// An empty birth date changes nothing. A parseable one builds a new holder and sets
        /// _holderAge through UpdateHolder, and an unparseable one removes the holder. In both
        /// cases focus is set to "Term" and the age is re-announced.
        /// </summary>
        private void HolderDobChange()
        {
            if (!string.IsNullOrEmpty(_holderDob))
            {
                var dob = new DateTime();
                if (Helper.DateParse(_holderDob,out dob))
                {
                    UpdateHolder(dob);
                }
                else
                {
                    _policyDetail.Holder = null;
                }
                FocussedName = "Term";
                RaisePropertyChanged(() => HolderAge);
                return;
            }
        }
        /// <summary>
        /// _holderDob is written through the field rather than the setter, so HolderDobChange is
        /// not triggered to rebuild the holder a second time.
        /// </summary>
        private void HolderAgeChange()
        {
            if (!string.IsNullOrEmpty(_holderAge))
            {
                int age = 0;
                if (int.TryParse(_holderAge, out age))
                {
                    
                    // An unchanged age keeps the existing birth date. Otherwise, entering 40 sets
                    // the birth date to today minus 40 years via Helper.AddYears, so its day and
                    // month become today's.
                    if (_policyDetail.HolderAge != age)
                    {
                        var dob = Helper.AddYears(DateTime.Today, -age);
                        UpdateHolder(dob);
                        _holderDob = dob.ToString(Constants.DATEFORMAT);
                    }
                }
                else
                {
                    _policyDetail.Holder = null;
                }
                RaisePropertyChanged(() => HolderDob);
            }
        }

        /// <summary>
        /// Each call replaces the holder with a new Member whose gender is always Male. The age
        /// text is then taken from the policy's own HolderAge so the two agree.
        /// </summary>
        private void UpdateHolder(DateTime dob)
        {
            _policyDetail.Holder = new Member() {  Name = HolderName, Dob = dob, Gender = Gender.Male};
            _holderAge = _policyDetail.HolderAge.ToString();
		}

        /// <summary>
        /// An empty or unparseable date leaves the previous CalculationOn in place; the error for
        /// it comes from ValidateEnteredCalculationDate instead.
        /// </summary>
        private void CalculationDateChange()
        {
            var calculationDate = new DateTime();
            if ((!string.IsNullOrEmpty(_calculationDate)) && (Helper.DateParse(_calculationDate, out calculationDate)))
            {
                _policyDetail.CalculationOn = calculationDate;
                return;
            }
        }

        /// <summary>
        /// Old errors for this field are removed first, so a corrected value clears its message.
        /// The message published is the first error in the whole list, which may belong to another
        /// field that is still in error.
        /// </summary>
        private bool ValidateEnteredValues(Fields field)
        {
            RemoveErrors(field);
            if (field == Fields.HolderDob)
            {
                ValidateEnteredHolderDob();
            }
            if (field == Fields.HolderAge)
            {
                ValidateEnteredHolderAge();
            }
            if (field == Fields.CalculationDate)
            {
                ValidateEnteredCalculationDate();
            }
            
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return false;
            }
            return Errors.Count == 0;
        }
        private bool ValidateEnteredCalculationDate()
        {
            var calculationDate=new DateTime() ;
            if (!string.IsNullOrEmpty(_calculationDate)
                && (!Helper.DateParse(_calculationDate, out calculationDate)))
            {
                Errors.Add(new ValidationError("Invalid Calculation On", Fields.CalculationDate.ToString()));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empty input passes here. Emptiness is reported separately by ValidateForNewPolicyDetail,
        /// so one bad field yields one error, not two.
        /// </summary>
        private bool ValidateEnteredHolderDob()
        {
            var result = true;
            var dob = new DateTime();
            if ((!string.IsNullOrEmpty(_holderDob)) && (!Helper.DateParse(_holderDob, out dob)))
            {
                Errors.Add(new ValidationError("Invalid Holder Birth Date",Fields.HolderDob.ToString()));
                result = false;
            }
            return result;
        }

        private bool ValidateEnteredHolderAge()
        {
            var holderAge = 0;
            if ((!string.IsNullOrEmpty(_holderAge)) && (!int.TryParse(HolderAge, out holderAge)))
            {
                Errors.Add(new ValidationError($"Enter Holder Age in numbers only" ,Fields.HolderAge.ToString()));
                return false;
            }
            return true;
        }

 
        /// <summary>
        /// Replaces the working PolicyDetail with a fresh one dated today and empties the policy
        /// list. Holder fields are not reset here; Refresh empties them before calling this.
        /// </summary>
        public  void Initialize()
        {
            _policyDetail = new PolicyDetail();
            _policyDetail.Doc = DateTime.Today;
            // The backing field is cleared first, so the setter's change check passes and
            // UpdateValues runs for today's date and the screen is notified.
            _calculationDate=null;
            CalculationDate = DateTime.Today.ToString(Constants.DATEFORMAT); ;
            _policyDetailRecords.Clear();
		}

        /// <summary>
        /// The loop walks backwards so that RemoveAt does not shift entries that have not been
        /// checked yet.
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
                return;
            }
            var fieldName = field.ToString();
            for (var i = Errors.Count - 1; i >= 0; i--)
            {
                if (Errors[i].Property == fieldName)
                {
                    Errors.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The holder setters run against the old PolicyDetail before Initialize replaces it. Empty
        /// values only clear their own errors and skip the change handlers.
        /// </summary>
        public override void Refresh()
        {
            Errors.Clear();
            HolderName = string.Empty;
            HolderDob = string.Empty;
            HolderAge = string.Empty;
            FocussedName = "HolderName";
            Initialize();
		}

        /// <summary>
        /// Only moves focus back to the holder name. DoSummaryAsync calls this before validating,
        /// and Validate overwrites the focus if it finds an error.
        /// </summary>
        public void UpdatePolicyDetail()
        {
            FocussedName = "HolderName";
        }

        /// <summary>
        /// Checks only that the calculation date and birth date are filled in; their format is
        /// checked by the ValidateEntered methods.
        /// </summary>
        public void ValidateForNewPolicyDetail()
        {
            RemoveErrors(Fields.All);
                       
            if (string.IsNullOrEmpty(CalculationDate))
            {
                Errors.Add(new ValidationError("Doc should not be empty", Fields.CalculationDate.ToString()));
            }
            if (string.IsNullOrEmpty(HolderDob))
            {
                Errors.Add(new ValidationError("Holder Birthdate should not be empty", Fields.HolderDob.ToString()));

            }
            if (Errors.Count > 0)
            {
                FocussedName = Errors[0].Property;
            }
        }

        /// <summary>
        /// The full check used before the summary. It clears every error, adds empty-field, format
        /// and empty-list errors in that order, and focuses the first one. Holder age itself is not
        /// checked here, only the birth date derived from it.
        /// </summary>
        public void Validate()
        {
            RemoveErrors(Fields.All);
            ValidateForNewPolicyDetail();          
            ValidateEnteredHolderDob();
            ValidateEnteredCalculationDate();
            
            if (_policyDetailRecords.Count == 0)
            {
                Errors.Add(new ValidationError("Policy Details not entered", Fields.PolicyDetailList.ToString()));
            }
            
            if (Errors.Count >0)
            {
                FocussedName = Errors[0].Property;
            }
        }

        /// <summary>
        /// Starts a new policy entry dated today that carries copies of the working PolicyDetail's
        /// members. The child is refreshed first, and this record is loaded into it after, as
        /// ShowPolicyDetail also does.
        /// </summary>
        private void DoAddNewPolicy()
        {
            var policyDetail = new PolicyDetailRecord();
            policyDetail.Doc = DateTime.Today;
            foreach (var member in _policyDetail.Members)
            {
                policyDetail.Members.Add(new PolicyMemberRecord() { Id = member.Id, Member = member.Member.CopyForNavigation(), MemberType = member.MemberType, Sa = member.Sa });
            }
            PolicyDetailViewModel.Refresh();
            PolicyDetailViewModel.TransferFromDto(policyDetail);
        }

        
        /// <summary>
        /// Stores a copy of the child's policy. It replaces the first entry that
        /// PolicyDetailRecord.Equals matches and appends otherwise, so this method never lists two
        /// Equal entries.
        /// </summary>
        public void AddToList()
        {
            var policyDetailRecord = PolicyDetailViewModel.PolicyDetail.CopyForNavigation();
            var found = false;
            for (var i = 0; i < _policyDetailRecords.Count; i++)
            {
                if (policyDetailRecord.Equals(_policyDetailRecords[i]))
                {
                    _policyDetailRecords[i] = policyDetailRecord;
                    found = true;
                    break;
                }
                
            }
            if (!found)
            {
                _policyDetailRecords.Add(policyDetailRecord);
            }
            RaisePropertyChanged(() => PolicyDetailRecords);
            FocussedName = "MedicalCalculatorList";
            
            return;
            
        }

        /// <summary>
        /// The child view model is loaded before ShowPolicyDetailMessage is published, so it
        /// already holds the record when the message goes out.
        /// </summary>
        private void ShowPolicyDetail(PolicyDetailRecord policyDetailRecord)
        {
            PolicyDetailViewModel.Refresh();
            PolicyDetailViewModel.TransferFromDto(policyDetailRecord);
            Messenger.Publish(new ShowPolicyDetailMessage(this, policyDetailRecord));
        }

        /// <summary>
        /// DeleteRequired is computed from the count, so every add, replace or removal re-announces
        /// it.
        /// </summary>
        void OnCollectionChanged(object sender, EventArgs args)
        {
            RaisePropertyChanged(() => DeleteRequired);
        }

        /// <summary>
        /// Walks backwards so removing an entry does not skip the next one. Remove matches by
        /// Equals, which removes entry i itself as long as no earlier entry is Equal to it.
        /// </summary>
        private void DoDeletePolicy()
        {
            for (int i = _policyDetailRecords.Count - 1; i >= 0; i--)
            {
                if (_policyDetailRecords[i].Selected)
                {
                    _policyDetailRecords.Remove(_policyDetailRecords[i]);
                }
            }
        }
    }
}
