/*
 * Drives a form for adding, editing and deleting the insured members of a health plan policy, each
 * with a term and a DAB rider, before the updated policy is handed back. Prepare parses the entry
 * type, and Initialize builds the working PolicyDetail from the navigation record through the
 * factory, then fills the relationship choices and the member grid from it. Property setters go
 * through UpdateValues, which validates the text, keeps Dob and Age in step and keeps Idb and Msb
 * in step, rebuilds the pending Member in UpdateHolder and re-evaluates the riders in EnableRider.
 * AddMemberCommand checks the pending member and its riders against the plan's IHealth rules and
 * writes it into the policy. SaveCommand validates the whole policy, publishes a copy and closes
 * the screen. Prospective client picks and saves arrive as messenger messages and fill the form
 * the same way a grid selection does.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.NavigationEntities;
using System.Linq.Expressions;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.ViewModels
{
	/// <summary>
	/// Holds the form state as separate bindable properties, while _policyDetail holds the policy
	/// being edited. The pending _member reaches the policy only when AddMemberCommand succeeds.
	/// </summary>
	public class HealthPlanMemberViewModel : BaseEntryFormViewModel<HealthPlanMemberViewModelParam>
	{
		#region PrivateMembers
		//Behaviour
		private PolicyDetail _policyDetail;
		/// <summary>
		/// Pending member built by UpdateHolder from Name, Dob, GenderValue and MemberId. It stays
		/// null until a gender is set and a date is applied, and Refresh resets it to null. Both
		/// the rider checks and adding a member need it.
		/// </summary>
		private Member _member;
		private readonly IPolicyDetailFactory _policyDetailFactory;
        /// <summary>
        /// Set by the search and create commands, so that only a selection started from this screen
        /// is accepted. Every SelectedMessage resets it.
        /// </summary>
        bool _ShowOnSaveOfProspectiveClient = false;
        /// <summary>
        /// The tokens are kept in fields because an MvvmCross messenger subscription lasts only
        /// while its token is referenced.
        /// </summary>
        MvxSubscriptionToken _mvxMessageTokenProspectiveClientSelectedMessage;
        MvxSubscriptionToken _mvxMessageProspectiveClientSavedMessage;
        /// <summary>
        /// Parsed from the navigation parameter in Prepare. Quotation makes the holder optional in
        /// Initialize.
        /// </summary>
        private DataEntryType _dataEntryType;
        private readonly IProspectiveClientService _prospectiveClientService;
        private readonly IMvxNavigationService _navigationService;
        #endregion
        public HealthPlanMemberViewModel(IPolicyDetailFactory policyDetailFactory, IProspectiveClientService prospectiveClientService, IMvxNavigationService navigationService) 
			: base()
		{
			_policyDetailFactory = policyDetailFactory;
            _prospectiveClientService = prospectiveClientService;
            _navigationService = navigationService;
            _mvxMessageTokenProspectiveClientSelectedMessage = Messenger.Subscribe<SelectedMessage>(msg => SelectedMessageReceived(msg));
            _mvxMessageProspectiveClientSavedMessage = Messenger.Subscribe<ProspectiveClientSavedMessage>(msg => ProspectiveClientSavedMessageReceived(msg));
            // Keeps the rider section hidden until EnableRider finds an available rider.
            RidersRequired = false;
		}

        /// <summary>
        /// The working PolicyDetail is a blank placeholder until Initialize replaces it from
        /// the factory. Any exception here, including an unknown DataEntryType
        /// name, is swallowed, and the screen stays on the blank detail.
        /// </summary>
        public override void Prepare(HealthPlanMemberViewModelParam parameter)
        {
            try
            {
                var policyDetailRecord = parameter.PolicyDetailRecord;

                _policyDetail = new TalsaRo.Core.Entities.PolicyDetail();
                // Parsing ignores case, so "quotation" and "Quotation" give the same value.
                _dataEntryType = (DataEntryType)Enum.Parse(typeof(DataEntryType), parameter.DataEntryType, true);

                // The plan, relationships and member list are loaded on the calling thread.
                Initialize(policyDetailRecord);
            }
            catch
            {
            }
        }

        #region Properties     
        /// <summary>
        /// Identity of the member being edited, taken from a selected row or a prospective client.
        /// When it is set, UpdateHolder builds the Member with this id; otherwise it builds a new
        /// Member without one.
        /// </summary>
        public object MemberId { get; set; }
        private string _name = string.Empty;
		public string Name
		{
			get { return _name; }
			set { 
				if (_name != value)
				{
					_name = value;
                    // UpdateValues runs before the change notification, so derived values such as
                    // Age or Msb are already recomputed when the binding reads them.
                    UpdateValues(Fields.Name);
      				base.RaisePropertyChanged(() => Name);
				}
			}
		}

        private string _dob;
		public string Dob
		{
			get { return _dob; }
			set
			{
				if (_dob != value)
				{
					_dob = value;
					// A changed date rebuilds the pending member and recomputes Age through
					// DobChange.
					UpdateValues(Fields.Dob);

					base.RaisePropertyChanged(() => Dob);
				}
			}
		}

        private string _age;
        public string Age
		{
			get { return _age; }
			set
			{
				if (value != _age)
				{
					_age = value;
                    // AgeChange may replace the date with one derived from this age.
                    UpdateValues(Fields.Age);
					base.RaisePropertyChanged(() => Age);
				}
			}
		}

        private ObservableCollection<GenderRecord> _genderItems;

        public ObservableCollection<GenderRecord> GenderItems
        {
            get
            {
                // Built lazily with the two Gender values the first time it is read. Assigning the
                // property replaces the whole collection.
                return _genderItems ?? (_genderItems = new ObservableCollection<GenderRecord>() { new GenderRecord() { Id = Gender.Male, Name = Gender.Male.ToString() }, new GenderRecord() { Id = Gender.Female, Name = Gender.Female.ToString() } });
            }

            set
            {
                _genderItems = value;
                base.RaisePropertyChanged(() => GenderItems);
            }
        }

        private GenderRecord _genderValue;
        public GenderRecord GenderValue
        {
            get { return _genderValue; }
            // This setter has no equality check, so assigning even the same record rebuilds the
            // member through UpdateValues, which handles Gender like a date change.
            set { _genderValue = value;
                UpdateValues(Fields.Gender);
                base.RaisePropertyChanged(() => GenderValue); }
        }

        private RelationshipRecord _relationship;
        public RelationshipRecord Relationship
        {
            get { return _relationship; }
            // A new relationship re-evaluates which riders apply to the pending member.
            set { if (_relationship != value) {
                    _relationship = value;
                    UpdateValues(Fields.Relationship);
                    base.RaisePropertyChanged(() => Relationship); } 
            }
        }

        private ObservableCollection<RelationshipRecord> _relationships = new ObservableCollection<RelationshipRecord>();
        public ObservableCollection<RelationshipRecord> Relationships
        {
            get { return _relationships ?? (new ObservableCollection<RelationshipRecord>()); }
            set
            {
                _relationships = value;
                base.RaisePropertyChanged(() => Relationships);
            }
        }

        private string _idb = string.Empty;
		public string Idb
		{
			get { return _idb; }
			set {
				if (_idb != value)
				{
					_idb = value;
                    // A numeric Idb fills Msb through IdbChange.
                    UpdateValues(Fields.Idb);
      				base.RaisePropertyChanged(() => Idb);
				}
			}
		}

        private string _msb = string.Empty;
		public string Msb
		{
			get { return _msb; }
			set {
				if (_msb != value)
				{
					_msb = value;
                    // A numeric Msb fills Idb through MsbChange.
                    UpdateValues(Fields.Msb);
      				base.RaisePropertyChanged(() => Msb);
				}
			}
		}

        /// <summary>
        /// Whether the term rider is available for the pending member, as decided by EnableRider.
        /// Refresh clears it.
        /// </summary>
        private bool _termRiderRequired;
        public bool TermRiderRequired
        {
            get { return _termRiderRequired; }
            set
            {
                if (_termRiderRequired != value)
                {
                    _termRiderRequired = value;
                    base.RaisePropertyChanged(() => TermRiderRequired);
                }
            }
        }

        private bool _tr;

        /// <summary>
        /// Toggling Tr sets TrAmount through UpdateRider, but only when Msb holds a number: ticking
        /// it puts in the parsed Msb and clearing it puts in zero.
        /// </summary>
        public bool Tr
        {
            get { return _tr; }
            set
            {
                if (_tr != value)
                {
                    _tr = value;
                    UpdateRider(Constants.TermRiderNewId, _tr, 0);
                    base.RaisePropertyChanged(() => Tr);
                }
            }
        }

        private long _trAmount;
        public long TrAmount
        {
            get { return _trAmount; }
            set
            {
                if (_trAmount != value)
                {
                    _trAmount = value;
                    base.RaisePropertyChanged(() => TrAmount);
                }
            }
        }

        private bool _dabRiderRequired;
        public bool DabRiderRequired
        {
            get { return _dabRiderRequired; }
            set
            {
                if (value != _dabRiderRequired)
                {
                    _dabRiderRequired = value;
                    base.RaisePropertyChanged(() => DabRiderRequired);
                }
            }
        }

        private bool _dab;

        /// <summary>
        /// This setter has no equality check, so an EnableRider pass that assigns the same value
        /// still reruns UpdateRider and refreshes DabAmount from the current Msb text.
        /// </summary>
        public bool Dab
        {
            get { return _dab; }
            set
            {
                _dab = value;
                UpdateRider(Constants.DabRiderId, _dab, 0);
                base.RaisePropertyChanged(() => Dab);
            }
        }

        private long _dabAmount;

        public long DabAmount { get { return _dabAmount; }
            set {
                if (_dabAmount!=value)
                {
                    _dabAmount = value;
                    base.RaisePropertyChanged(() => DabAmount);
                }
            }
        }

        private bool _ridersRequired;
        public bool RidersRequired
        {
            get { return _ridersRequired; }
            // Assigned without a change check, so every assignment raises the notification.
            set { _ridersRequired = value;
                base.RaisePropertyChanged(() => RidersRequired); }
        }

        private ObservableCollection<HealthPlanMemberRecord> _policyMembers = new ObservableCollection<HealthPlanMemberRecord>();
        /// <summary>
        /// Grid rows, one per policy member, rebuilt by UpdateHealthPlanMembersList. Deleting
        /// removes rows directly instead.
        /// </summary>
        public ObservableCollection<HealthPlanMemberRecord> PolicyMembers
        {
            get { return _policyMembers ?? (new ObservableCollection<HealthPlanMemberRecord>()); }
            set
            {
                _policyMembers = value;
                base.RaisePropertyChanged(() => PolicyMembers);
            }
        }

        private bool _holderRequired;
        /// <summary>
        /// False only when the entry type is Quotation, as set in Initialize.
        /// </summary>
        public bool HolderRequired
        {
            get { return _holderRequired; }
            set
            {
                if (_holderRequired != value)
                {
                    _holderRequired = value;
                    base.RaisePropertyChanged(() => HolderRequired);
                }
            }
        }

        /// <summary>
        /// Each read of this property creates a new MvxCommand. The flag marks that a search
        /// started here, so the SelectedMessage that comes back from the register screen is
        /// accepted.
        /// </summary>
        public ICommand NameSearchCommand => new MvxCommand(() =>
        {
            _ShowOnSaveOfProspectiveClient = true;
            DoNameSearch();
        });

        private void DoNameSearch()
        {            
            // The chosen client comes back as a SelectedMessage, not as a navigation return value.
            _navigationService.Navigate<ProspectiveClientRegisterViewModel, RegisterMode>(RegisterMode.Search);
        }

        public ICommand CreateProsectiveClientCommand => new MvxCommand(() =>
        {
            _ShowOnSaveOfProspectiveClient = true;
            // The new client is reported through ProspectiveClientSavedMessage and handled in
            // ProspectiveClientSavedMessageReceived.
            _navigationService.Navigate<ProspectiveClientViewModel, string>(string.Empty);
        });

        public ICommand SaveCommand => new MvxCommand(() => DoSave());
        private void DoSave()
        {
            // Clears every error, including those left from field entry, so only the plan
            // validator's result is shown.
            RemoveErrors(Fields.All);

            // Validates the whole PolicyDetail with the plan's own validator, not the form fields.
            // Members count only after AddMemberCommand has written them into the policy.
            ValidationResult result = _policyDetail.Plan.Validator.Validate(_policyDetail);

            if (result.IsValid)
            {
                // A navigation copy of the policy is published for the screen that shows policy
                // details, and then this screen closes. If validation fails, the screen stays open
                // with the errors listed.
                PolicyDetailRecord policyDetailRecord = _policyDetail.CopyForNavigation();
                Messenger.Publish(new ShowPolicyDetailMessage(this, policyDetailRecord));
                _navigationService.Close(this);
            }
            else
            {
                foreach (var error in result.Errors)
                {
                    Errors.Add(error);
                }
            }
        }

        private void SelectedMessageReceived(SelectedMessage msg)
        {
            // Acts only on a selection sent by the register screen, tagged with its type name,
            // after this screen started a search or create. Any other SelectedMessage is ignored
            // but still clears the flag.
            if (msg.Sender is ProspectiveClientRegisterViewModel && msg.Tag == nameof(ProspectiveClientRegisterViewModel) && _ShowOnSaveOfProspectiveClient)
            {
                // When the service finds no client for the id, the form is left unchanged.
                ProspectiveClient prospectiveClient = _prospectiveClientService.FindById(msg.StringValue);
                if (prospectiveClient != null)
                {
                    // MemberId is set first so that every UpdateHolder call triggered by the
                    // setters below builds the Member with this id. Age is computed with the
                    // near-birthday flag true, which DobMatchesAge accepts, so AgeChange keeps the
                    // client's own date. The final UpdateHolder rebuilds the member once Name, Dob
                    // and gender are all in place.
                    MemberId =  prospectiveClient.Id;
                    Name = prospectiveClient.Name;
                    Dob = prospectiveClient.Dob.ToString(Constants.DATEFORMAT);
                    GenderValue = new GenderRecord() { Id = prospectiveClient.Gender, Name = prospectiveClient.Gender.ToString() };
                    Age = Helper.Age(true, prospectiveClient.Dob, _policyDetail.Doc).ToString();
                    UpdateHolder(prospectiveClient.Dob);
                }
            }
            _ShowOnSaveOfProspectiveClient = false;
        }

        private void ProspectiveClientSavedMessageReceived(ProspectiveClientSavedMessage msg)
        {
            // This handler checks neither the flag nor the sender, so any saved prospective client
            // fills the form.
            if (msg.ProspectiveClient != null)
            {
                MemberId = msg.ProspectiveClient.Id;
                Name = msg.ProspectiveClient.Name;
                Dob = msg.ProspectiveClient.Dob.ToString(Constants.DATEFORMAT);
                Age = Helper.Age(true, msg.ProspectiveClient.Dob, _policyDetail.Doc).ToString();
                GenderValue = new GenderRecord() { Id = msg.ProspectiveClient.Gender, Name = msg.ProspectiveClient.Gender.ToString() };
                UpdateHolder(msg.ProspectiveClient.Dob);
            }
            _ShowOnSaveOfProspectiveClient = false;
        }
        #endregion


        private void Initialize(PolicyDetailRecord policyDetailRecord)
        {
            // Everything below reads from this policy, so it must be created before the grid and
            // the relationship list are built.
            _policyDetail = _policyDetailFactory.CreateInstance(policyDetailRecord);

            UpdateHealthPlanMembersList();
            // The plan is used as IHealth here and throughout. Its MemberTypes decide the
            // relationship choices, kept in the plan's order, each with the label from
            // GetRelationship.
            IList<MemberType> memberTypes = (_policyDetail.Plan as IHealth).MemberTypes();
            _relationships.Clear();
            foreach (MemberType memberType in memberTypes)
            {
                _relationships.Add(new RelationshipRecord() { Id = memberType, RelationshipString = GetRelationship(memberType) });
            }

            if (_dataEntryType == DataEntryType.Quotation)
            {
                HolderRequired = false;
            }
            else
            {
                HolderRequired = true;
            }

            // Loads the first policy member whose Sa is zero into the form. If every member has a
            // non-zero Sa, the form starts empty.
            foreach (PolicyMember policyMember in _policyDetail.Members)
            {
                if (policyMember.Sa == 0)
                {
                    DoItemSelect(policyMember);
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the entry fields after a member is added. _member is set to null before Name is
        /// reset, so the Name branch of UpdateValues has nothing to update, and the empty Dob, Age,
        /// Idb and Msb make their change handlers do nothing. Relationship, GenderValue, Tr, Dab
        /// and the rider amounts keep their values.
        /// </summary>
        public override void Refresh()
        {
            Errors.Clear();
            MemberId = null;
            _member = null;
            RidersRequired = false;
            this.RaisePropertyChanged(() => RidersRequired);
            Name = String.Empty;
            Dob = String.Empty;
            Age = String.Empty;
            Idb = String.Empty;
            Msb = String.Empty;
            DabRiderRequired = false;
            TermRiderRequired = false;
        }

        /// <summary>
        /// Central handler for field edits. It first drops the field's old errors and checks the
        /// text, then runs the field's change step whether or not the check passed. Gender shares
        /// DobChange because the Member must be rebuilt with the new gender. Name edits go straight
        /// onto the pending Member without rebuilding it.
        /// </summary>
        private void UpdateValues(Fields valueChanged)
        {
            ValidateEnteredValues(valueChanged);

            if (Fields.Dob == valueChanged)
            {
                DobChange();
            }
            else if (Fields.Age == valueChanged)
            {
                AgeChange();
            }
            else if (Fields.Relationship == valueChanged)
            {
                RelationshipChange();
            }
            else if (Fields.Idb == valueChanged)
            {
                IdbChange();
            }
            else if (Fields.Msb == valueChanged)
            {
                MsbChange();
            }
            else if (Fields.Gender == valueChanged)
            {
                DobChange();
            }
            else if (Fields.Name == valueChanged)
            {
                if (_member != null)
                {
                    _member.Name = _name;
                }
            }
        }

        /// <summary>
        /// An empty date does nothing. A date that Helper.DateParse accepts rebuilds the member and
        /// recomputes _age. Age is announced even when parsing fails, so the view re-reads the
        /// unchanged value.
        /// </summary>
        private void DobChange()
        {
            if (!string.IsNullOrEmpty(_dob))
            {
                DateTime dob;
                if (Helper.DateParse(_dob, out dob))
                {
                    UpdateHolder(dob);
                }

                base.RaisePropertyChanged(() => Age);
            }
        }

        /// <summary>
        /// Example: Age "40" with an empty or unparsable Dob gives a date of today minus 40 years.
        /// That date is written to _dob directly, so the Dob setter and DobChange do not run again.
        /// UpdateHolder then replaces _age with the plan's count from that date.
        /// </summary>
        private void AgeChange()
        {
            if (!string.IsNullOrEmpty(_age))
            {
                int age;
                if (int.TryParse(_age, out age))
                {
                    //We are only considering birth year from the age being entered.
                    //We cannot consider a specific monthdate. Since we are passing it to
                    //UpdateHolder, take only birth year for age. 
                    if (!DobMatchesAge(age))
                    {
                        DateTime dob = Helper.AddYears(DateTime.Today, -age);
                        UpdateHolder(dob);
                        _dob = dob.ToString(Constants.DATEFORMAT);
                    }
                }

                base.RaisePropertyChanged(() => Dob);
            }
        }

        /// <summary>
        /// True only when a parsable Dob already gives this age, counted either with the plan's
        /// NearBirthday setting or with the flag set to true, both measured at the policy's Doc. An
        /// empty or unparsable Dob returns false.
        /// </summary>
        private bool DobMatchesAge(int age)
        {
            DateTime dob;
            return !string.IsNullOrEmpty(_dob) && Helper.DateParse(_dob, out dob)
                && (Helper.Age(_policyDetail.Plan.NearBirthday, dob, _policyDetail.Doc) == age
                    || Helper.Age(true, dob, _policyDetail.Doc) == age);
        }

        /// <summary>
        /// A numeric Idb is converted through the plan's Msb function and written to _msb directly,
        /// so MsbChange does not run back. Rider amounts are then re-evaluated against the new Msb.
        /// Non-numeric text leaves Msb as it was.
        /// </summary>
        private void IdbChange()
        {
            int idb = 0;
            if (int.TryParse(_idb, out idb))
            {
                _msb = (_policyDetail.Plan as IHealth).Msb(idb).ToString();
                base.RaisePropertyChanged(() => Msb);
                EnableRider();
            }
        }

        /// <summary>
        /// Mirrors IdbChange: the plan's InitialDailyBenefit turns the Msb number into Idb, which
        /// is written to _idb directly so IdbChange does not fire.
        /// </summary>
        private void MsbChange()
        {
            int msb = 0;
            if (int.TryParse(_msb, out msb))
            {
                _idb = (_policyDetail.Plan as IHealth).InitialDailyBenefit(msb).ToString();
                base.RaisePropertyChanged(() => Idb);
                EnableRider();
            }
        }

        /// <summary>
        /// Only Dob and Age get format checks; other fields are just cleared of old errors. Errors
        /// is shared by all fields, so the message published is the first entry in the list, which
        /// can come from an earlier field.
        /// </summary>
        private bool ValidateEnteredValues(Fields field)
        {
            RemoveErrors(field);
            
            if (field == Fields.Dob)
            {
                ValidateEnteredDob();
            }
            if (field == Fields.Age)
            {
                ValidateEnteredAge();
            }

            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(
                                   this, Errors[0].Property,
                                   Errors[0].Message));
                return false;
            }
            //return true if there are no errors
            return Errors.Count == 0;
        }

        /// <summary>
        /// Dob, Age and Name errors are all filed under "Holder", so clearing one of them clears
        /// the other two as well. Fields.All empties the whole list.
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
                return;
            }
            string fldStr = field.ToString();
            if (field == Fields.Dob || field == Fields.Age || field == Fields.Name)
            {
                fldStr = "Holder";
            }
            // Walks backwards so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = (Errors.Count - 1); i >= 0; i--)
            {
                if (Errors[i].Property == fldStr)
                    Errors.RemoveAt(i);
            }
        }

        /// <summary>
        /// Empty text counts as valid. Only text that Helper.DateParse rejects adds an error.
        /// </summary>
        private bool ValidateEnteredDob()
        {
            bool bSucceeded = true;
            if (!string.IsNullOrEmpty(_dob))
            {
                DateTime dt;
                if (!Helper.DateParse(_dob, out dt))
                {
                    Errors.Add(new ValidationError("Invalid Holder Birth Date", "Holder"));
                    bSucceeded = false;
                }
            }
            return bSucceeded;
        }

        /// <summary>
        /// Empty text passes, and so does text that parses as an int. For example, "4o" adds the
        /// Holder error.
        /// </summary>
        private bool ValidateEnteredAge()
        {
            if (!string.IsNullOrEmpty(_age))
            {
                int n;
                if (!int.TryParse(_age, out n))
                {
                    Errors.Add(new ValidationError("Enter Holder Age in numbers only", "Holder"));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Without a gender, no member is built and _age is left as it was, but the riders are
        /// still re-evaluated. With a gender, each call replaces the previous Member with a new
        /// one, and _age is written directly using the plan's NearBirthday rule, bypassing the Age
        /// setter so AgeChange does not run.
        /// </summary>
        private void UpdateHolder(DateTime dob)
        {
            if (GenderValue != null)
            {
                if (MemberId == null)
                {
                    _member = new Member() { Name = Name, Dob = dob, Gender = GenderValue.Id };
                }
                else
                {
                    _member = new Member(MemberId) { Name = Name, Dob = dob, Gender = GenderValue.Id };
                }
                _age = Helper.Age(_policyDetail.Plan.NearBirthday, _member.Dob, _policyDetail.Doc).ToString();
            }

            EnableRider();
        }
        /// <summary>
        /// Nothing changes when the plan has no riders or no member is pending. For each rider, a
        /// temporary PolicyMember is checked with IsRiderAvailable, and an available rider is
        /// ticked only if it is also AutoAdd. Setting Dab or Tr here runs UpdateRider, so the
        /// amounts follow.
        /// </summary>
        private void EnableRider()
        {
            if (_policyDetail.Plan != null)
            {

                if (_policyDetail.Plan.Riders.Count > 0 && _member != null)
                {
                    // Counts the riders found available. RidersRequired is reassigned after each
                    // rider, so after the last one it reflects whether any rider was available.
                    int j = 0;
                    // Riders are only evaluated once MSB has text and a Relationship is chosen.
                    foreach (RiderApplicable riderApplicable in _policyDetail.Plan.Riders)
                    {
                        if (!string.IsNullOrEmpty(_msb) && this.Relationship != null)
                        {
                            PolicyMember policyMember = new PolicyMember()
                            {
                                Member = _member,
                                MemberType = this.Relationship.Id
                            };

                            bool bRiderAvailable = (_policyDetail.Plan as IHealth).IsRiderAvailable(_policyDetail, policyMember, riderApplicable.Rider);
                            bool bRiderAdd = bRiderAvailable && riderApplicable.AutoAdd;

                            // Only the DAB and term rider ids drive form fields. Other riders only
                            // count toward RidersRequired.
                            if (riderApplicable.Rider.Id == Constants.DabRiderId)
                            {
                                Dab = bRiderAdd;
                                DabRiderRequired = bRiderAvailable;
                            }
                            else if (riderApplicable.Rider.Id == Constants.TermRiderNewId)
                            {
                                Tr = bRiderAdd;
                                TermRiderRequired = bRiderAvailable;
                            }

                            if (bRiderAvailable)
                            {
                                j++;
                            }
                        }
                        this.RidersRequired = j > 0;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when Msb parses as a long; otherwise the amount stays as it was, even when the
        /// rider is cleared. With Msb "500" and add true, idb is 500, the ternary picks it over
        /// MaxAmount, and the rider's amount becomes 500. An exception from MaxAmount leaves the
        /// amount unchanged. Clearing the rider sets its amount to zero.
        /// </summary>
        private void UpdateRider(int riderId, bool add, long sa)
        {
            RiderApplicable riderApplicable = _policyDetail.Plan.Riders.Where(x => x.Rider.Id == riderId).FirstOrDefault();
            long idb = 0;
            if (long.TryParse(_msb, out idb))
            {
                if (add)
                {
                    if (idb > 0)
                    {
                        try
                        {
                            long amount = 0;
                            if (riderApplicable != null)
                            {
                                amount = riderApplicable.Rider.MaxAmount(_policyDetail, null);
                                amount = idb > 0 ? idb : amount;
                                UpdateRiderAmount(riderId, amount);
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                else
                {
                    UpdateRiderAmount(riderId, 0);
                }
            }
        }

        /// <summary>
        /// Maps a rider id to its amount property. Any other id is ignored.
        /// </summary>
        private void UpdateRiderAmount(int riderId, long sa)
        {
            if (riderId == Constants.DabRiderId)
            {
                DabAmount = sa;
            }

            if (riderId == Constants.TermRiderNewId)
            {
                TrAmount = sa;
            }
        }

        private void RelationshipChange()
        {
            //Relationship Changes Value of Member Being added to the List.
            //We need to search for MaxAmount Possuible Based on MSB and applicability of Particual Rider
            //In case of FTR, not all MemberTypes for which FTR is used are present in the Relationship Combo.
            EnableRider();
        }
        public ICommand AddMemberCommand => new MvxCommand(() => DoAddMemberDetail());

        /// <summary>
        /// Stops at the first failed check with a single error: no pending member, no relationship,
        /// or Msb not a whole number. The new member's Sa is the parsed Msb.
        /// </summary>
        private void DoAddMemberDetail()
        {
            IHealth planRules = _policyDetail.Plan as IHealth;
            RemoveErrors(Fields.Name);
            if (_member == null)
            {
                Errors.Add(new ValidationError("Member Not Defined", "Holder"));
                return;
            }
            if (this.Relationship == null)
            {
                Errors.Add(new ValidationError("Relationship Not Defined", Fields.Relationship.ToString()));
                return;
            }

            long amount = 0;
            if(!long.TryParse(_msb, out amount))
            {
                Errors.Add(new ValidationError("Invalid IDB/MSB", Fields.Idb.ToString()));
                return;
            }


            PolicyMember policyMember = new PolicyMember()
            {
                Member = _member,
                MemberType = this.Relationship.Id,
                Sa = amount
            };

            // Each ticked rider that the plan defines becomes a RiderDetail. Its Term and Ppt are
            // computed by the rider for this member at the policy's Doc, and its Sa is the amount
            // shown in the form.
            List<RiderDetail> riderDetails = new List<RiderDetail>();
            if (Tr)
            {
                RiderApplicable riderApplicable = _policyDetail.Plan.Riders.Where(x => x.Rider.Id == Constants.TermRiderNewId).FirstOrDefault();
                if (riderApplicable != null)
                {
                    RiderDetail riderDetail = new RiderDetail()
                    {
                        Member = _member,
                        Rider = riderApplicable.Rider,
                        Term = riderApplicable.Rider.Term(_policyDetail, _member, _policyDetail.Doc),
                        Ppt = riderApplicable.Rider.Ppt(_policyDetail, _member, _policyDetail.Doc),
                        Sa = _trAmount
                    };
                    riderDetails.Add(riderDetail);
                }

            }
            if (Dab)
            {
                RiderApplicable riderApplicable = _policyDetail.Plan.Riders.Where(x => x.Rider.Id == Constants.DabRiderId).FirstOrDefault();

                if (riderApplicable != null)
                {
                    RiderDetail riderDetail = new RiderDetail()
                    {
                        Member = _member,
                        Rider = riderApplicable.Rider,
                        Term = riderApplicable.Rider.Term(_policyDetail, _member, _policyDetail.Doc),
                        Ppt = riderApplicable.Rider.Ppt(_policyDetail, _member, _policyDetail.Doc),
                        Sa = _dabAmount
                    };
                    riderDetails.Add(riderDetail);
                }
            }

            try
            {
                // The plan judges the member and its riders together, and the policy changes only
                // when they pass. Refresh then clears the form, and its Errors, whether or not
                // they passed. An exception skips Refresh and reports its message under Name.
                if (planRules.IsMemberWithRiderValid(_policyDetail, policyMember, riderDetails))
                {
                    // A Holder becomes the policy holder, and its Sa becomes the policy Sa. When
                    // the plan offers exactly one Term or one Ppt for the policy, that value is
                    // chosen automatically; for example, a term list of just [10] sets Term to 10.
                    if (policyMember.MemberType == MemberType.Holder)
                    {
                        _policyDetail.Holder = policyMember.Member;
                        IList<int> lstTerms = _policyDetail.Plan.Term(_policyDetail);
                        if (lstTerms.Count == 1)
                        {
                            _policyDetail.Term = lstTerms[0];
                        }
                        IList<int> lstPpt = _policyDetail.Plan.Ppt(_policyDetail);
                        if (lstPpt.Count == 1)
                        {
                            _policyDetail.Ppt = lstPpt[0];
                        }
                        _policyDetail.Sa = policyMember.Sa;
                    }
                    else if (policyMember.MemberType == MemberType.JointHolder)
                    {
                        _policyDetail.JointHolder = policyMember.Member;
                    }
                    else
                    {
                        _policyDetail.AddOtherHolder(policyMember.Member, policyMember.MemberType);
                    }
                    // Every existing policy member whose Member equals the new one gets the new
                    // Sa.
                    foreach (PolicyMember existingPolicyMember in _policyDetail.Members)
                    {
                        if (existingPolicyMember.Member == policyMember.Member)
                        {
                            existingPolicyMember.Sa = policyMember.Sa;
                        }
                    }
                    foreach (RiderDetail riderDetail in riderDetails)
                    {
                        _policyDetail.AddRiderDetail(riderDetail);
                    }
                    UpdateHealthPlanMembersList();//Required to update HealthPlanMember List once Policy Updated
                }
                this.Refresh();
            }
            catch (Exception ex)
            {
                Errors.Add(new ValidationError(ex.Message, Fields.Name.ToString()));
            }
        }

        /// <summary>
        /// Display labels for the relationship choices. Any member type not listed shows as
        /// "Others".
        /// </summary>
        private string GetRelationship(MemberType memberType)
        {
            switch (memberType)
            {
                case MemberType.Holder:
                    return "Principal Insured";
                case MemberType.JointHolder:
                    return "Spouse";
                case MemberType.Child:
                    return "Child";
                case MemberType.Parent:
                    return "Parenet/Parent-In-Law";
                default:
                    return "Others";
            }
        }

        /// <summary>
        /// Rebuilds the grid from scratch: one row per policy member, with Idb derived from its Sa
        /// by the plan, plus the amounts of its term and DAB rider details if it has any.
        /// </summary>
        private void UpdateHealthPlanMembersList()
        {
            _policyMembers.Clear();
            IHealth planRules = _policyDetail.Plan as IHealth;
            foreach (PolicyMember policyMember in _policyDetail.Members)
            {
                HealthPlanMemberRecord hmr = new HealthPlanMemberRecord()
                {
                    PolicyMember = policyMember,
                    Idb = planRules.InitialDailyBenefit(policyMember.Sa)
                };

                foreach (RiderDetail riderDetail in _policyDetail.Riders)
                {
                    if (riderDetail.Member == policyMember.Member)
                    {
                        if (riderDetail.Rider.Id == Constants.TermRiderNewId)
                        {
                            hmr.TrAmount = (int)riderDetail.Sa;
                        }

                        if (riderDetail.Rider.Id == Constants.DabRiderId)
                        {
                            hmr.DabAmount = (int)riderDetail.Sa;
                        }
                    }
                }
                this._policyMembers.Add(hmr);
            }
        }

        /// <summary>
        /// Loads the tapped row's PolicyMember into the form for editing.
        /// </summary>
        public ICommand ItemSelectCommand => new MvxCommand<HealthPlanMemberRecord>((HealthPlanMemberRecord policyMemberRecord)
            => DoItemSelect(policyMemberRecord.PolicyMember));

        /// <summary>
        /// MemberId is set first so the Member rebuilt by the setters keeps its id. Setting Idb
        /// derives Msb and reruns EnableRider, which may set Tr and Dab from availability; the loop
        /// afterwards ticks the riders the member already has. Each flag is set before its amount,
        /// because ticking runs UpdateRider, which would otherwise overwrite the stored amount with
        /// the Msb value. A null member is ignored.
        /// </summary>
        private void DoItemSelect(PolicyMember policyMember)
        {
            if (policyMember != null)
            {
                MemberId = policyMember.Member.Id;
                Name = policyMember.Member.Name;
                Dob = policyMember.Member.Dob.ToString(Constants.DATEFORMAT);
                Age = TalsaRo.Core.Helpers.Helper.Age(true, policyMember.Member.Dob, _policyDetail.Doc).ToString();
                GenderValue = new GenderRecord()
                { Id = policyMember.Member.Gender, Name = policyMember.Member.Gender.ToString() };
                UpdateHolder(policyMember.Member.Dob);

                Idb = (_policyDetail.Plan as IHealth).InitialDailyBenefit(policyMember.Sa).ToString();

                foreach (var riderdetail in _policyDetail.Riders)
                {
                    if (riderdetail.Member == policyMember.Member)
                    {
                        if (riderdetail.Rider.Id == Constants.TermRiderNewId)
                        {
                            this.Tr = true;
                            this.TrAmount = riderdetail.Sa;
                        }
                        if (riderdetail.Rider.Id == Constants.DabRiderId)
                        {
                            this.Dab = true;
                            this.DabAmount = riderdetail.Sa;
                        }
                    }
                }
            }
        }

        public ICommand DeleteMemberCommand => new MvxCommand(() => DoDeleteMember());

        /// <summary>
        /// Removes every ticked row, walking backwards so removals do not skip rows. The holder and
        /// joint holder are cleared on the policy, and any other member is removed through
        /// RemoveOtherHolder. Grid rows are removed directly rather than rebuilt.
        /// </summary>
        private void DoDeleteMember()
        {
            for (int i = (PolicyMembers.Count - 1); i >= 0; i--)
            {
                if (PolicyMembers[i].Selected)
                {
                    if (PolicyMembers[i].PolicyMember.MemberType == MemberType.Holder)
                    {
                        _policyDetail.Holder = null;
                    }
                    else if (PolicyMembers[i].PolicyMember.MemberType == MemberType.JointHolder)
                    {
                        _policyDetail.JointHolder = null;
                    }
                    else
                    {
                        _policyDetail.RemoveOtherHolder(PolicyMembers[i].PolicyMember.Member);
                    }
                    PolicyMembers.Remove(PolicyMembers[i]);
                }
            }
        }
        /// <summary>
        /// Keys passed to UpdateValues and RemoveErrors. Their names also serve as error property
        /// names, except that Dob, Age and Name map to "Holder" and All clears every error.
        /// </summary>
        private enum Fields
        {
            Name,
            Dob,
            Age,
            Gender,
            Relationship,
            Idb,
            Msb,
            TrAmount,
            DabAmount,
            All
        }

    }
}
