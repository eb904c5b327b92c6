/*
 * Drives an entry form that builds a combination of plans for one holder, validates the entered
 * values, computes the plans and saves the result. Prepare chooses insert or update from the key,
 * and a background task then loads a stored combination or starts a fresh one. Each edited field
 * runs UpdateValues, which marks the form for recalculation, clears the shown list and revalidates
 * that field into the inherited Errors collection. The shared _recalculate flag decides whether
 * the main action computes plans or saves them. Holder selection arrives through messenger
 * messages, gated by _ShowOnSaveOfProspectiveClient, and single policies are edited through an
 * embedded PolicyDetailViewModel.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.Enums;
using TalsaRo.Core.Infrastructure.Transactions;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Rules = TalsaRo.Core.Entities.Rules;

namespace TalsaRo.Core.ViewModels
{
    public abstract class CombinationViewModel : BaseEntryFormViewModel<CombinationViewModelParam>, ICombinationViewModel
    {
        private IIdGeneratorService _idGeneratorService;
        private IProspectiveClientService _prospectiveClientService;
        private MvxSubscriptionToken _mvxMessageTokenSelectedMessage;
        private MvxSubscriptionToken _mvxMessageProspectiveClientSavedMessage;
        private Combination _combination;
        /// <summary>
        /// Set by the create and search commands just before they navigate away. Both message
        /// handlers act only while it is true and reset it afterwards, so a selection or save made
        /// from a navigation this form did not start is ignored.
        /// </summary>
        private bool _ShowOnSaveOfProspectiveClient;
        private readonly ICombinationService _combinationService;
        private CombinationType _combinationType;
        /// <summary>
        /// True whenever entered values changed since the last compute. It starts true, so the
        /// first press of the main action always computes.
        /// </summary>
        private bool _recalculate = true;
        private ICombinationPlanFactory _combinationPlanFactory;
        private IMvxJsonConverter _jsonConverter;
        private readonly IPlanFactory _planFactory;
        private readonly IPolicyDetailFactory _policyDetailFactory;
        private readonly IRiderService _riderService;
        private readonly IMvxNavigationService _navigationService;
        private bool _loading = true;
        private string _buttonCaption = "Calculate";
        private TransactionType _transactionStatus;
        private string _focussedName;
        private string _no;
        private string _holderName;
        private string _holderDob;
        private string _holderAge;
        private string _calculationDate;
        private string _incomeTaxRate;
        /// <summary>
        /// Mirrors _combination.Plans for display, wrapping each plan with a Selected flag that
        /// DoDeletePolicy reads.
        /// </summary>
        private ObservableCollection<PolicyDetailSelectedRecord> _planDetails = new ObservableCollection<PolicyDetailSelectedRecord>();
        /// <summary>
        /// Created once in the constructor in Quotation mode; AddNewPolicy and item selection
        /// reload it rather than replacing it.
        /// </summary>
        private PolicyDetailViewModel _policyDetailViewModel;

        /// <summary>
        /// Called by DoShowPlanAsync before plans are computed; each subclass decides where focus
        /// goes.
        /// </summary>
        public abstract void ChangeFocusToDefault();

        public CombinationViewModel(IIdGeneratorService idGeneratorService, IProspectiveClientService prospectiveClientService, ICombinationService service, IGeneralSettingService generalSettingService)
        {
            _idGeneratorService = idGeneratorService;
            _prospectiveClientService = prospectiveClientService;
            _combinationService = service;
            // The returned tokens are kept in fields because an MvvmCross messenger subscription
            // ends once its token is disposed or collected.
            _mvxMessageTokenSelectedMessage = Messenger.Subscribe<SelectedMessage>((msg) => SelectedMessageReceived(msg));
            _mvxMessageProspectiveClientSavedMessage = Messenger.Subscribe<ProspectiveClientSavedMessage>((msg) => ProspectiveClientSavedMessageReceived(msg));
            _jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
            _planFactory = Mvx.IoCProvider.Resolve<IPlanFactory>();
            _policyDetailFactory = Mvx.IoCProvider.Resolve<IPolicyDetailFactory>();
            _riderService = Mvx.IoCProvider.Resolve<IRiderService>();
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            _combinationPlanFactory = Mvx.IoCProvider.Resolve<ICombinationPlanFactory>();
            _policyDetailViewModel = new PolicyDetailViewModel(_planFactory, DataEntryType.Quotation, _riderService, prospectiveClientService, _navigationService, generalSettingService);

        }

        /// <summary>
        /// An empty or whitespace key means a new combination (Insert); any other key is treated as
        /// the id of a stored one (Update), which sets the Add/Save caption.
        /// </summary>
        public override void Prepare(CombinationViewModelParam param)
        {
            base.Prepare();
            _combinationType = param.CombinationType;
            if (string.IsNullOrWhiteSpace(param.Key))
            {
                _transactionStatus = TransactionType.Insert;
            }
            else
            {
                _transactionStatus = TransactionType.Update;
            }
            // Prepare returns before loading finishes; Loading stays true until DoInit has run.
            InitAsync(param.Key);
        }

        private async Task InitAsync(string id)
        {
            Loading = true;
            await Task.Factory.StartNew(() => DoInit(id));
            Loading = false;
        }

        /// <summary>
        /// Runs on a thread-pool task. A non-empty id must be Guid text, otherwise new Guid throws
        /// FormatException; an empty id builds a new combination through Refresh.
        /// </summary>
        protected virtual void DoInit(string id)
        {
            if (!string.IsNullOrWhiteSpace(id))
            {
                _combination = _combinationService.FindById(new Guid(id));
                UpdateViewModel();
            }
            else
            {
                Refresh();
            }
        }

        /// <summary>
        /// Supplies the caption shown once plans are computed: "Add" for a new entry, "Save" for an
        /// existing one.
        /// </summary>
        public string TransactionStatus
        {
            get
            {
                switch (_transactionStatus)
                {
                    case TransactionType.Insert:
                        return "Add";
                    case TransactionType.Update:
                        return "Save";
                    default:
                        return "Unknown";
                }
            }
        }

        public string FocussedName
        {
            get
            {
                return _focussedName;
            }
            set
            {
                _focussedName = value;
                RaisePropertyChanged(() => FocussedName);
            }
        }

        public bool Loading
        {
            get
            {
                return _loading;
            }
            set
            {
                _loading = value;
                RaisePropertyChanged(() => Loading);
            }
        }

        public Combination Combination { get { return _combination; } }

        public string No
        {
            get
            {
                return _no;
            }
            set
            {
                // UpdateValues runs before the change notification, so the parse into
                // _combination.No and any error exist by the time the view re-reads the value.
                if (value != _no)
                {
                    _no = value;
                    UpdateValues(CombinationFields.No);
                    RaisePropertyChanged(() => No);
                }
            }
        }

        public string HolderName
        {
            get
            {
                return _holderName;
            }
            set
            {
                if (_holderName != value)
                {
                    _holderName = value;
                    UpdateValues(CombinationFields.HolderName);
                    RaisePropertyChanged(() => HolderName);
                }
            }
        }

        /// <summary>
        /// Display only: neither HolderDob nor HolderAge runs UpdateValues, because both are
        /// derived from the selected member.
        /// </summary>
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
                    RaisePropertyChanged(() => HolderAge);
                }
            }
        }

        public string CalculationDate
        {
            get
            {
                return _calculationDate;
            }
            set
            {
                if (_calculationDate != value)
                {
                    _calculationDate = value;
                    UpdateValues(CombinationFields.CalculationDate);
                    RaisePropertyChanged(() => CalculationDate);
                }
            }
        }

        public string IncomeTaxRate
        {
            get
            {
                return _incomeTaxRate;
            }
            set
            {
                if (_incomeTaxRate != value)
                {
                    _incomeTaxRate = value;
                    UpdateValues(CombinationFields.IncomeTaxRate);
                    RaisePropertyChanged(() => IncomeTaxRate);
                }
            }
        }

        public PolicyDetailViewModel PolicyDetailViewModel
        {
            get
            {
                return _policyDetailViewModel;
            }

            set
            {
                _policyDetailViewModel = value;
                RaisePropertyChanged(() => PolicyDetailViewModel);
            }
        }

        public bool Recalculate
        {
            get
            {
                return _recalculate;
            }
            set
            {
                // ButtonCaption depends on this flag, so it is notified here too.
                _recalculate = value;
                RaisePropertyChanged(() => Recalculate);
                RaisePropertyChanged(() => ButtonCaption);

            }
        }

        /// <summary>
        /// "Calculate" while a recompute is pending, else the Add/Save text. The setter ignores the
        /// value and only makes bindings re-read the getter.
        /// </summary>
        public string ButtonCaption
        {
            get
            {
                if (_recalculate)
                {
                    return "Calculate";
                }
                else
                {
                    return TransactionStatus;
                }
            }
            set
            {
                RaisePropertyChanged(() => ButtonCaption);
            }
        }

        public ObservableCollection<PolicyDetailSelectedRecord> PlanDetails
        {
            get
            {
                // Recreated lazily if it was set to null, so callers can always Clear or Add on
                // it.
                return _planDetails ?? (_planDetails = new ObservableCollection<PolicyDetailSelectedRecord>());
            }
            set
            {
                _planDetails = value;
                RaisePropertyChanged(() => PlanDetails);
            }
        }

        public ICommand CreateProsectiveClientCommand
        {
            get
            {
                // Each get returns a new command. The flag is set before navigating so the later
                // ProspectiveClientSavedMessage is accepted.
                return new MvxCommand(() =>
                {
                    _ShowOnSaveOfProspectiveClient = true;
                    _navigationService.Navigate<ProspectiveClientViewModel, string>(string.Empty);
                });
            }
        }

        public ICommand HolderNameSearchCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    _ShowOnSaveOfProspectiveClient = true;
                    DoHolderNameSearch();
                });
            }
        }

        private void DoHolderNameSearch()
        {
            _navigationService.Navigate<ProspectiveClientRegisterViewModel, RegisterMode>(RegisterMode.Search);
        }

        /// <summary>
        /// Accepts only selections sent by ProspectiveClientRegisterViewModel while the flag is
        /// set, looking the client up by the message's StringValue. An unknown id changes nothing,
        /// and the flag is cleared in every case, so each search command allows one selection.
        /// </summary>
        private void SelectedMessageReceived(SelectedMessage msg)
        {
            if ((msg.Sender is ProspectiveClientRegisterViewModel) && _ShowOnSaveOfProspectiveClient)
            {
                ProspectiveClient prospectiveClient = _prospectiveClientService.FindById(msg.StringValue);
                if (prospectiveClient != null)
                {
                    UpdateMember(prospectiveClient);
                    HolderName = prospectiveClient.Name;
                    HolderDob = prospectiveClient.Dob.ToString(Constants.DATEFORMAT);
                    // Age is computed against _combination.Doc, the calculation date, not against
                    // today.
                    HolderAge = Helper.Age(true, prospectiveClient.Dob, _combination.Doc).ToString();
                }
            }
            _ShowOnSaveOfProspectiveClient = false;
        }

        private void ProspectiveClientSavedMessageReceived(ProspectiveClientSavedMessage msg)
        {
            // A saved client is used only when the message also carries it; a null client leaves
            // the holder unchanged.
            if ((msg.Sender is ProspectiveClientViewModel) && _ShowOnSaveOfProspectiveClient && (msg.ProspectiveClient != null))
            {
                UpdateMember(msg.ProspectiveClient);
            }
            _ShowOnSaveOfProspectiveClient = false;
        }

        protected CombinationType CombinationType
        {
            get
            {
                return _combinationType;
            }
        }

        /// <summary>
        /// Any edit invalidates computed plans: the caption returns to Calculate and the shown list
        /// is emptied, though _combination.Plans itself is kept. Only this field's old errors are
        /// removed, so an error left on another field still makes this return false and is the one
        /// published. Example: No holds "12a", then HolderName is edited, and the No error is
        /// published again.
        /// </summary>
        protected virtual bool UpdateValues(CombinationFields field)
        {
            Recalculate = true;
            PlanDetails.Clear();
            RemoveErrors(field);
            ValidateEnteredValues(field);
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return false;
            }
            return Errors.Count == 0;
        }

        /// <summary>
        /// Routes a field to its parser. HolderName has no branch, so for it UpdateValues only
        /// clears errors. The result is always true; outcomes are reported through Errors.
        /// </summary>
        protected virtual bool ValidateEnteredValues(CombinationFields field)
        {
            if (field == CombinationFields.No)
            {
                ValidateEnteredNo();
            }
            else if (field == CombinationFields.CalculationDate)
            {
                ValidateEnteredCalculationDate();
            }
            else if (field == CombinationFields.IncomeTaxRate)
            {
                ValidateIncomeTaxRate();
            }
            return true;
        }

        /// <summary>
        /// Empty text keeps the previous Doc. Text that Helper.DateParse rejects adds an error
        /// keyed "CalculationDate" and also leaves Doc unchanged.
        /// </summary>
        private bool ValidateEnteredCalculationDate()
        {
            if (!string.IsNullOrEmpty(_calculationDate))
            {
                DateTime doc;
                if (!Helper.DateParse(_calculationDate, out doc))
                {
                    Errors.Add(new Rules.ValidationError("Invalid Calculation On", CombinationFields.CalculationDate.ToString()));
                    return false;
                }
                _combination.Doc = doc;
            }
            return true;
        }

        /// <summary>
        /// Example: "42" sets _combination.No to 42; "12a" fails Int32.TryParse and adds an error
        /// keyed "No". Empty text keeps the old number.
        /// </summary>
        private bool ValidateEnteredNo()
        {
            if (!string.IsNullOrEmpty(_no))
            {
                Int32 no;
                if (!Int32.TryParse(_no, out no))
                {
                    Errors.Add(new Rules.ValidationError("Enter Valid numbers only", CombinationFields.No.ToString()));
                    return false;
                }
                _combination.No = no;
            }
            return true;
        }

        /// <summary>
        /// Decimal.TryParse uses the current culture. Before a holder exists the parsed value is
        /// not stored anywhere; UpdateMember re-parses _incomeTaxRate when a holder is later
        /// chosen.
        /// </summary>
        private bool ValidateIncomeTaxRate()
        {
            if (!string.IsNullOrWhiteSpace(_incomeTaxRate))
            {
                decimal value = 0;
                if (!Decimal.TryParse(_incomeTaxRate, out value))
                {
                    Errors.Add(new Rules.ValidationError("Enter correct income Tax Rate", CombinationFields.IncomeTaxRate.ToString()));
                    return false;
                }
                if (_combination.Holder != null)
                {
                    _combination.Holder.IncomeTaxRate = value;
                }
            }
            return true;
        }

        /// <summary>
        /// Errors are matched by Property against the enum name. The loop runs backwards so
        /// RemoveAt does not shift entries that are still to be checked.
        /// </summary>
        protected virtual void RemoveErrors(CombinationFields field)
        {
            if (CombinationFields.All == field)
            {
                Errors.Clear();
            }
            else
            {
                string key = field.ToString();
                for (int i = Errors.Count - 1; i >= 0; i--)
                {
                    if (Errors[i].Property == key)
                    {
                        Errors.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive. Example: with MinEntryAge 18 and MaxEntryAge 60, age 60
        /// passes and 61 adds an error keyed to HolderName.
        /// </summary>
        public void ValidateMember()
        {
            RemoveErrors(CombinationFields.HolderName);
            if ((_combination.Age < _combination.CombinationPlan.MinEntryAge) || (_combination.Age > _combination.CombinationPlan.MaxEntryAge))
            {
                Errors.Add(new Rules.ValidationError($"Invalid Entry Age. Age must be between {_combination.CombinationPlan.MinEntryAge}-{_combination.CombinationPlan.MaxEntryAge}", CombinationFields.HolderName.ToString()));
            }
        }

        /// <summary>
        /// _combination and its plan must exist before No is assigned, because the No setter's
        /// validation writes into _combination.No. The number shown is a temporary one from the id
        /// generator for the COMBINATION book.
        /// </summary>
        public override void Refresh()
        {
            Errors.Clear();
            _combination = new Combination();
            _combination.CombinationPlan = _combinationPlanFactory.CreateInstance(_combinationType);
            No = _idGeneratorService.NextTempNo(BookType.COMBINATION).ToString();
            HolderName = string.Empty;
            _combination.Doc = DateTime.Today;
            _calculationDate = DateTime.Today.ToString(Constants.DATEFORMAT);
            CalculationDate = DateTime.Today.ToString(Constants.DATEFORMAT);
            _ShowOnSaveOfProspectiveClient = false;
        }

        /// <summary>
        /// The tax rate comes from the current text; empty or unparsable text gives 0, because
        /// TryParse sets its out value to 0 on failure. Each call replaces the whole holder entry.
        /// </summary>
        protected virtual void UpdateMember(Member member)
        {
            decimal incomeTaxRate = 0;
            Decimal.TryParse(_incomeTaxRate, out incomeTaxRate);
            _combination.Holder = new CombinationMember() { Member = member, MemberType = MemberType.Holder, IncomeTaxRate = incomeTaxRate };
            HolderName = member.Name;
            HolderDob = member.Dob.ToString(Constants.DATEFORMAT);
            HolderAge = Helper.Age(true, member.Dob, _combination.Doc).ToString();
        }

        public ICommand ShowPlanCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoShowPlanAsync();
                });
            }
        }

        /// <summary>
        /// The finally block resets Loading even if validation or the plan computation throws.
        /// </summary>
        private async Task DoShowPlanAsync()
        {
            Loading = true;

            try
            {
                ChangeFocusToDefault();
                await Task.Factory.StartNew(() => DoShowPlan());
            }
            finally
            {
                Loading = false;
            }
        }

        /// <summary>
        /// Does nothing unless a recompute is pending. If validation fails, the flag stays true and
        /// nothing is computed. On success, the plan's Compute replaces _combination.Plans, the
        /// list is rebuilt unselected, and a ChangePageMessage carrying 1 is published.
        /// </summary>
        protected virtual void DoShowPlan()
        {
            if (_recalculate)
            {
                Validate();
                if (Errors.Count == 0)
                {
                    _combination.Plans = _combination.CombinationPlan.Compute(_combination);
                    PlanDetails = new ObservableCollection<PolicyDetailSelectedRecord>();
                    foreach (PolicyDetail policyDetail in _combination.Plans)
                    {
                        PlanDetails.Add(new PolicyDetailSelectedRecord() { PolicyDetail = policyDetail, Selected = false });
                    }
                    // The flag is cleared through the field, so Recalculate raises no change here;
                    // ButtonCaption below notifies the caption instead.
                    _recalculate = false;
                    ButtonCaption = TransactionStatus;
                    Messenger.Publish(new ChangePageMessage(this, 1));
                }
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoSave();
                });
            }
        }

        /// <summary>
        /// The main action has two steps: while recalculation is pending it only computes plans,
        /// and a later press saves. Saving needs at least one plan. On success it publishes the
        /// saved combination, closes this view and opens the report for the combination's Id. Any
        /// exception from those steps becomes an error keyed to No.
        /// </summary>
        private void DoSave()
        {
            if (_recalculate)
            {
                DoShowPlanAsync();
            }
            else
            {
                if (_combination.Plans.Count > 0)
                {
                    try
                    {
                        _combinationService.Save(_combination);
                        Messenger.Publish(new TransactionSavedMessage(this, _combination));
                        _navigationService.Close(this);
                        _navigationService.Navigate<CombinationReportViewModel, string>(_combination.Id.ToString());

                    }
                    catch (Exception ex)
                    {
                        Errors.Add(new Rules.ValidationError("Error While Saving. " + ex.Message, CombinationFields.No.ToString()));
                    }
                }
                else
                {
                    Errors.Add(new Rules.ValidationError("Plan Details Missing.", CombinationFields.No.ToString()));
                }
            }
        }

        /// <summary>
        /// All errors are cleared first, so the result reflects only the combination's own
        /// validator.
        /// </summary>
        public void Validate()
        {
            RemoveErrors(CombinationFields.All);
            var result = _combination.Validator.Validate(_combination);
            foreach (var error in result.Errors)
            {
                Errors.Add(error);
            }
        }

        /// <summary>
        /// Writes the backing fields directly so the setters' UpdateValues does not run, which
        /// would otherwise flag a recompute and clear the list; notifications are then raised by
        /// hand. Name and date of birth come from PolicyMember, the tax rate from Holder. A loaded
        /// combination ends with no recompute pending, so it can be saved at once.
        /// </summary>
        public virtual void UpdateViewModel()
        {
            // The plan object is rebuilt from the current combination type, just as Refresh does
            // for a new entry.
            _combination.CombinationPlan = _combinationPlanFactory.CreateInstance(_combinationType);
            _no = _combination.No.ToString();
            _calculationDate = _combination.Doc.ToString(Constants.DATEFORMAT);
            _holderName = _combination.PolicyMember.Name;
            _holderDob = _combination.PolicyMember.Dob.ToString(Constants.DATEFORMAT);
            _holderAge = Helper.Age(true, _combination.PolicyMember.Dob, _combination.Doc).ToString();
            _incomeTaxRate = _combination.Holder.IncomeTaxRate.ToString();
            RaisePropertyChanged(() => No);
            RaisePropertyChanged(() => CalculationDate);
            RaisePropertyChanged(() => HolderName);
            RaisePropertyChanged(() => HolderDob);
            RaisePropertyChanged(() => HolderAge);
            RaisePropertyChanged(() => IncomeTaxRate);
            UpdateList();
            _recalculate = false;
            ButtonCaption = TransactionStatus;
        }

        public ICommand AddNewPolicyCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoAddNewPolicy();
                });
            }
        }

        public ICommand DoItemSelectCommand
        {
            get
            {
                return new MvxCommand<PolicyDetailSelectedRecord>((policyDetailSelectedRecord) =>
                {
                    ShowPolicyDetail(policyDetailSelectedRecord);
                });
            }
        }

        public ICommand DeletePolicyCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoDeletePolicy();
                });
            }
        }

        /// <summary>
        /// Requires Combination.Holder to be set, which ValidateForNewPolicyDetail checks;
        /// otherwise reading Holder.Member throws. The new policy record is dated today and lists
        /// the holder under a fresh key.
        /// </summary>
        private void DoAddNewPolicy()
        {
            PolicyDetailRecord policyDetailDto = new PolicyDetailRecord();
            policyDetailDto.Doc = DateTime.Today;
            policyDetailDto.Members.Add(new PolicyMemberRecord() { Id = BaseEntity.NewKey(), Member = Combination.Holder.Member.CopyForNavigation(), MemberType = MemberType.Holder });
            PolicyDetailViewModel.Refresh();
            PolicyDetailViewModel.TransferFromDto(policyDetailDto);

        }

        /// <summary>
        /// The edited policy is copied out of the embedded view model and its premium recomputed.
        /// The first plan that Equals the copy is replaced, otherwise the copy is appended, so
        /// re-adding an edited policy does not duplicate it.
        /// </summary>
        public void AddToList()
        {
            PolicyDetail policyDetail = PolicyDetailViewModel.PolicyDetail.Copy(false);
            policyDetail.Premium = policyDetail.Plan.Premium(policyDetail, policyDetail.Doc, 0);
            bool replaced = false;
            for (int i = 0; i < Combination.Plans.Count; i++)
            {
                if (Combination.Plans[i].Equals(policyDetail))
                {
                    Combination.Plans[i] = policyDetail;
                    replaced = true;
                    break;
                }
            }
            if (!replaced)
            {
                Combination.Plans.Add(policyDetail);
            }
            UpdateList();
            // UpdateList changes the collection in place, so the property itself is also notified
            // for bindings that watch only the reference.
            RaisePropertyChanged(() => PlanDetails);
        }

        /// <summary>
        /// DateTime.MinValue means no calculation date was ever set. Focus moves to the Property of
        /// the first error, which is the CombinationFields name.
        /// </summary>
        public void ValidateForNewPolicyDetail()
        {
            RemoveErrors(CombinationFields.All);
            if (_combination.Doc == DateTime.MinValue)
            {
                Errors.Add(new Rules.ValidationError("Date should not be empty", CombinationFields.CalculationDate.ToString()));
            }
            if (_combination.Holder == null)
            {
                Errors.Add(new Rules.ValidationError("Holder should not be empty", CombinationFields.HolderName.ToString()));
            }
            if (Errors.Count > 0)
            {
                FocussedName = Errors[0].Property;
            }
        }
        /// <summary>
        /// Runs backwards so removing a row does not shift rows still to be visited. The break is
        /// needed because removing from _combination.Plans inside its foreach would invalidate the
        /// enumerator; only the first equal plan is removed.
        /// </summary>
        private void DoDeletePolicy()
        {
            for (int i = _planDetails.Count - 1; i >= 0; i--)
            {
                if (_planDetails[i].Selected)
                {
                    foreach (var plan in _combination.Plans)
                    {
                        if (plan.Equals(_planDetails[i].PolicyDetail))
                        {
                            _combination.Plans.Remove(plan);
                            break;
                        }
                    }
                    _planDetails.Remove(_planDetails[i]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from _combination.Plans, so every selection is reset to false.
        /// </summary>
        private void UpdateList()
        {
            PlanDetails.Clear();
            foreach (PolicyDetail policyDetail in _combination.Plans)
            {
                PlanDetails.Add(new PolicyDetailSelectedRecord() { PolicyDetail = policyDetail, Selected = false });
            }
        }

        /// <summary>
        /// Loads the chosen plan's navigation record into the embedded view model and publishes it
        /// for display; AddToList later writes the edited result back over the equal plan.
        /// </summary>
        private void ShowPolicyDetail(PolicyDetailSelectedRecord policyDetailSelectedRecord)
        {
            PolicyDetailRecord policyDetailDto = policyDetailSelectedRecord.PolicyDetail.CopyForNavigation();
            PolicyDetailViewModel.Refresh();
            PolicyDetailViewModel.TransferFromDto(policyDetailDto);
            Messenger.Publish(new ShowPolicyDetailMessage(this, policyDetailDto));
        }
    }
}
