using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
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
    /// <summary>
    /// Editor for one policy (plan, DOC, holders, term, PPT, mode, SA, the plan's options, premium,
    /// child age, riders) used inside the quotation, combination and calculator screens. Each field
    /// is kept as entered text and written into PolicyDetail as soon as it parses; Validate then
    /// runs the plan's own validator.
    /// </summary>
    public class PolicyDetailViewModel : BaseEntryFormViewModel
    {
        /// <summary>
        /// Field names double as error properties, so FocussedName can point at the control.
        /// </summary>
        public enum Fields { PlanNo, Doc, HolderName, HolderDob, HolderAge, JointHolderName, JointHolderDob, JointHolderAge, Term, Ppt, Sa, Fup, CalculationOn, BonusRate, BonusStepRate, BonusRateAfterPpt, LoyaltyRate, Premium, ChildAge }

        readonly IPlanFactory _planFactory;
        readonly DataEntryType _dataEntryType;
        readonly IRiderService _riderService;
        readonly IProspectiveClientService _prospectiveClientService;
        readonly IMvxNavigationService _navigationService;
        readonly IGeneralSettingService _generalSettingService;
        readonly MvxSubscriptionToken[] _tokens;
        readonly Dictionary<Fields, string> _text = new Dictionary<Fields, string>();
        readonly HashSet<int> _riderIds = new HashSet<int>();
        PolicyDetail _policyDetail;
        ModeRecord _planMode;
        GenderRecord _holderGender, _jointHolderGender;
        ObservableCollection<ModeRecord> _modes = new ObservableCollection<ModeRecord>();
        string _focussedName;
        bool _fupRequired;
        // What a search screen opened from here is answering: Plan, Term, Ppt, Holder, JointHolder or Health.
        string _waitingFor;

        public PolicyDetailViewModel(IPlanFactory planFactory, DataEntryType dataEntryType, IRiderService riderService,
            IProspectiveClientService prospectiveClientService, IMvxNavigationService navigationService, IGeneralSettingService generalSettingService)
        {
            _planFactory = planFactory;
            _dataEntryType = dataEntryType;
            _riderService = riderService;
            _prospectiveClientService = prospectiveClientService;
            _navigationService = navigationService;
            _generalSettingService = generalSettingService;
            _tokens = new[]
            {
                Messenger.Subscribe<PlanSelectedMessage>(PlanSelectedMessageReceived),
                Messenger.Subscribe<TermPptMessage>(TermPptMessageReceived),
                Messenger.Subscribe<SelectedMessage>(SelectedMessageReceived),
                Messenger.Subscribe<ShowPolicyDetailMessage>(ShowPolicyDetailMessageReceived)
            };
            Refresh();
        }

        #region Properties
        public PolicyDetail PolicyDetail => _policyDetail;

        /// <summary>
        /// The other policies of the same quotation; riders whose limit spans policies look at them.
        /// </summary>
        public IList<PolicyDetail> PolicyDetails { get; set; }

        public string FocussedName
        {
            get { return _focussedName; }
            set { _focussedName = value; RaisePropertyChanged(() => FocussedName); }
        }

        /// <summary>
        /// When false the FUP is not entered and is kept at the end of the paying term.
        /// </summary>
        public bool FupRequired
        {
            get { return _fupRequired; }
            set { _fupRequired = value; RaisePropertyChanged(() => FupRequired); }
        }

        public string PlanNo { get { return Get(Fields.PlanNo); } set { Set(Fields.PlanNo, value); } }
        public string Doc { get { return Get(Fields.Doc); } set { Set(Fields.Doc, value); } }
        public string HolderName { get { return Get(Fields.HolderName); } set { Set(Fields.HolderName, value); } }
        public string HolderDob { get { return Get(Fields.HolderDob); } set { Set(Fields.HolderDob, value); } }
        public string HolderAge { get { return Get(Fields.HolderAge); } set { Set(Fields.HolderAge, value); } }
        public string JointHolderName { get { return Get(Fields.JointHolderName); } set { Set(Fields.JointHolderName, value); } }
        public string JointHolderDob { get { return Get(Fields.JointHolderDob); } set { Set(Fields.JointHolderDob, value); } }
        public string JointHolderAge { get { return Get(Fields.JointHolderAge); } set { Set(Fields.JointHolderAge, value); } }
        public string Term { get { return Get(Fields.Term); } set { Set(Fields.Term, value); } }
        public string Ppt { get { return Get(Fields.Ppt); } set { Set(Fields.Ppt, value); } }
        public string Sa { get { return Get(Fields.Sa); } set { Set(Fields.Sa, value); } }
        public string Fup { get { return Get(Fields.Fup); } set { Set(Fields.Fup, value); } }
        public string CalculationDate { get { return Get(Fields.CalculationOn); } set { Set(Fields.CalculationOn, value); } }
        public string BonusRate { get { return Get(Fields.BonusRate); } set { Set(Fields.BonusRate, value); } }
        public string BonusStepRate { get { return Get(Fields.BonusStepRate); } set { Set(Fields.BonusStepRate, value); } }
        public string BonusRateAfterPpt { get { return Get(Fields.BonusRateAfterPpt); } set { Set(Fields.BonusRateAfterPpt, value); } }
        public string LoyaltyRate { get { return Get(Fields.LoyaltyRate); } set { Set(Fields.LoyaltyRate, value); } }
        public string Premium { get { return Get(Fields.Premium); } set { Set(Fields.Premium, value); } }
        public string ChildAge { get { return Get(Fields.ChildAge); } set { Set(Fields.ChildAge, value); } }

        public string PlanName => _policyDetail.Plan?.Name ?? string.Empty;
        public bool IsHealthPlan => _policyDetail.Plan is IHealth;
        public bool JointHolderRequired => _policyDetail.Plan is IJointLife;
        public bool BonusApplicable => _policyDetail.Plan != null && _policyDetail.Plan.IsBonusApplicable;

        public ObservableCollection<ModeRecord> Modes
        {
            get { return _modes; }
            set { _modes = value; RaisePropertyChanged(() => Modes); }
        }

        public ModeRecord PlanMode
        {
            get { return _planMode; }
            set
            {
                if (value != null && !value.Equals(_planMode))
                {
                    _planMode = value;
                    _policyDetail.Mode = value.Id;
                    RaisePropertyChanged(() => PlanMode);
                }
            }
        }

        /// <summary>
        /// The plan's own choices (none where the plan has none); a choice is written into
        /// PolicyDetail as soon as it is made.
        /// </summary>
        public IList<SurvivalBenefitOptionRecord> Options
            => (_policyDetail.Plan as ISurvivalBenefitOption)?.SurvivalBenefitOptions(_policyDetail) ?? new List<SurvivalBenefitOptionRecord>();

        public SurvivalBenefitOptionRecord Option
        {
            get { return Options.FirstOrDefault(o => o.Id == _policyDetail.SurvivalBenefitOption); }
            set { if (value != null) { _policyDetail.SurvivalBenefitOption = value.Id; RaisePropertyChanged(() => Option); } }
        }

        public IList<AnnuityOptionRecord> AnnuityOptions => (_policyDetail.Plan?.AnnuityOptions ?? new List<AnnuityOption>())
            .Select(a => new AnnuityOptionRecord { Id = a, Name = Helper.AnnuityOptionDescripton(a) }).ToList();

        public AnnuityOptionRecord AnnuityOption
        {
            get { return AnnuityOptions.FirstOrDefault(a => a.Id == _policyDetail.AnnuityOption); }
            set { if (value != null) { _policyDetail.AnnuityOption = value.Id; RaisePropertyChanged(() => AnnuityOption); RaisePropertyChanged(() => Annuity); } }
        }

        public IList<ModeRecord> AnnuityModes => ((_policyDetail.Plan as IDhanSanchay)?.PayoutModes(_policyDetail) ?? _policyDetail.Plan?.AnnuityModes ?? new List<Mode>())
            .Select(m => new ModeRecord { Id = m, ModeString = m.ToString() }).ToList();

        public ModeRecord AnnuityMode
        {
            get { return AnnuityModes.FirstOrDefault(m => m.Id == _policyDetail.AnnuityMode); }
            set { if (value != null) { _policyDetail.AnnuityMode = value.Id; RaisePropertyChanged(() => AnnuityMode); RaisePropertyChanged(() => Annuity); } }
        }

        /// <summary>
        /// The annuity the entered purchase price buys (annuity plans only).
        /// </summary>
        public decimal Annuity => _policyDetail.Plan is IAnnuity ? Try(() => _policyDetail.Annuity) : 0;

        public IList<GenderRecord> Genders { get; } = new List<GenderRecord>
        {
            new GenderRecord { Id = Gender.Male, Name = Gender.Male.ToString() },
            new GenderRecord { Id = Gender.Female, Name = Gender.Female.ToString() }
        };

        public GenderRecord HolderGender
        {
            get { return _holderGender; }
            set { _holderGender = value; UpdateMember(MemberType.Holder, null); Changed(Fields.HolderDob); RaisePropertyChanged(() => HolderGender); }
        }

        public GenderRecord JointHolderGender
        {
            get { return _jointHolderGender; }
            set { _jointHolderGender = value; UpdateMember(MemberType.JointHolder, null); Changed(Fields.JointHolderDob); RaisePropertyChanged(() => JointHolderGender); }
        }

        /// <summary>
        /// Riders of the plan open to the holder that can be added by hand; inbuilt ones are always on.
        /// </summary>
        public IList<RiderApplicable> AvailableRiders
        {
            get
            {
                var pd = _policyDetail;
                if (pd.Plan == null || pd.Holder == null) return new List<RiderApplicable>();
                return pd.Plan.Riders.Where(r => !r.Inbuilt && r.Rider != null && Try(() => r.Rider.IsAvailable(pd, pd.Holder, pd.Doc))).ToList();
            }
        }

        public IList<RiderDetail> Riders => _policyDetail.Riders.ToList();
        #endregion

        #region Commands
        public ICommand PlanSearchCommand => new MvxCommand(() => Search<PlanSearchViewModel, PlanSearchViewModelParam>("Plan",
            new PlanSearchViewModelParam { Date = _policyDetail.Doc }));

        public ICommand TermSearchCommand => new MvxCommand(() => SearchTerm("Term"));

        public ICommand PptSearchCommand => new MvxCommand(() => SearchTerm("Ppt"));

        public ICommand HolderNameSearchCommand => new MvxCommand(() => Search<ProspectiveClientRegisterViewModel, RegisterMode>("Holder", RegisterMode.Search));

        public ICommand JointHolderNameSearchCommand => new MvxCommand(() => Search<ProspectiveClientRegisterViewModel, RegisterMode>("JointHolder", RegisterMode.Search));

        /// <summary>
        /// Health plans take their members (and their riders) on the health plan member screen.
        /// </summary>
        public ICommand HealthPlanMemberCommand => new MvxCommand(() =>
        {
            if (IsHealthPlan)
                Search<HealthPlanMemberViewModel, HealthPlanMemberViewModelParam>("Health", new HealthPlanMemberViewModelParam
                {
                    PolicyDetailRecord = _policyDetail.CopyForNavigation(),
                    DataEntryType = _dataEntryType.ToString()
                });
        });

        public ICommand AddRiderCommand => new MvxCommand<RiderApplicable>(r =>
        {
            _riderIds.Add(r.Rider.Id);
            ApplyRiders();
        });

        public ICommand DeleteRiderCommand => new MvxCommand<RiderDetail>(r =>
        {
            _riderIds.Remove(r.Rider.Id);
            _policyDetail.RemoveRiderDetail(r);
            ApplyRiders();
        });

        void Search<TViewModel, TParam>(string waitingFor, TParam param) where TViewModel : MvvmCross.ViewModels.IMvxViewModel<TParam>
        {
            _waitingFor = waitingFor;
            _navigationService.Navigate<TViewModel, TParam>(param);
        }

        void SearchTerm(string tag)
        {
            var pd = _policyDetail;
            if (pd.Plan == null)
            {
                AddError("Select Plan", Fields.PlanNo);
                return;
            }
            Search<TermSearchViewModel, TermSearchViewModelParam>(tag, new TermSearchViewModelParam
            {
                Tag = tag,
                PlanNo = pd.Plan.No,
                Age = Try(() => pd.Age),
                Term = pd.Term,
                AccumulationTerm = pd.AccumulationTerm,
                Doc = pd.Doc,
                SurvivalBenefitOption = pd.SurvivalBenefitOption
            });
        }
        #endregion

        #region Public methods
        public override void Refresh()
        {
            Errors.Clear();
            _text.Clear();
            _riderIds.Clear();
            _waitingFor = null;
            _policyDetail = new PolicyDetail { KeralaCess = _generalSettingService.FindById()?.UseKeralaCess ?? false };
            _planMode = null;
            _modes = new ObservableCollection<ModeRecord>();
            _holderGender = Genders[0];
            _jointHolderGender = Genders[1];
            SetText(Fields.Doc, DateTime.Today.ToString(Constants.DATEFORMAT));
            SetText(Fields.CalculationOn, DateTime.Today.ToString(Constants.DATEFORMAT));
            RaiseAll();
            FocussedName = "Doc";
        }

        /// <summary>
        /// Loads a policy record (new or from a list) into the editor; plan and riders are looked up
        /// again from their numbers.
        /// </summary>
        public void TransferFromDto(PolicyDetailRecord r)
        {
            _riderIds.Clear();
            // A policy already in PolicyDetails is edited itself, so the caller can find it again by
            // reference when the edit is stored.
            var listed = r.Id == null ? null : PolicyDetails?.FirstOrDefault(x => x.Id.ToString() == r.Id.ToString());
            if (listed != null)
            {
                _policyDetail = listed;
                foreach (var rd in listed.Riders) _riderIds.Add(rd.Rider.Id);
                UpdateViewModel();
                return;
            }
            var pd = r.Id == null ? new PolicyDetail() : new PolicyDetail(r.Id);
            pd.Plan = string.IsNullOrWhiteSpace(r.PlanNo) ? null : _planFactory.CreateInstance(r.PlanNo);
            pd.Doc = r.Doc;
            pd.Term = r.Term;
            pd.Ppt = r.Ppt;
            pd.PayPremiumForYears = r.PayPremiumForYears;
            // The record carries the derived accumulation term; only a value of its own is kept.
            pd.AccumulationTerm = r.AccumulationTerm == (r.Ppt > 1 ? r.Ppt : r.Term) ? 0 : r.AccumulationTerm;
            pd.Mode = r.Mode;
            pd.Sa = r.Sa;
            pd.Premium = r.Premium;
            pd.Fup = r.Fup;
            pd.LoyaltyBasedOn = r.LoyaltyBasedOn;
            pd.LaRate = r.LaRate;
            pd.AnnuityOption = r.AnnuityOption;
            pd.AnnuityMode = r.AnnuityMode;
            pd.BonusRate = r.BonusRate;
            pd.BonusStepRate = r.BonusStepRate;
            pd.BonusRateAfterPpt = r.BonusRateAfterPpt;
            pd.ChildAge = r.ChildAge;
            pd.CalculationOn = r.CalculationOn;
            pd.Installment = r.Installment;
            pd.InstallmentMode = r.InstallmentMode;
            pd.SurvivalBenefitOption = r.SurvivalBenefitOption;
            pd.CancerCoverOption = r.CancerCoverOption;
            pd.FundType = r.FundType;
            pd.Nav = r.Nav;
            pd.AnnualReturn = r.AnnualReturn;
            pd.KeralaCess = r.Id == null ? _policyDetail.KeralaCess : r.KeralaCess;
            foreach (var pm in r.Members)
            {
                var m = pm.Member;
                pd.Members.Add(new PolicyMember(pm.Id)
                {
                    Member = new Member(m.Id) { Name = m.Name, Title = m.Title, PrintName = m.PrintName, Gender = m.Gender, Dob = m.Dob },
                    MemberType = pm.MemberType,
                    Sa = pm.Sa
                });
            }
            foreach (var rd in r.Riders)
            {
                var rider = _riderService.FindRiderById(rd.RiderId);
                var member = pd.Members.Select(x => x.Member).FirstOrDefault(x => rd.Member != null && x.Id?.ToString() == rd.Member.Id?.ToString()) ?? pd.Holder;
                if (rider == null || member == null) continue;
                pd.Riders.Add(new RiderDetail(rd.Id) { Rider = rider, Member = member, Term = rd.Term, Ppt = rd.Ppt, Sa = rd.Sa, Premium = rd.Premium });
                _riderIds.Add(rd.RiderId);
            }
            foreach (var t in r.TopupWithdrawals)
                pd.TopupWithdrawals.Add(new TopupWithdrawal(t.Id) { Date = t.Date, CashIn = t.CashIn, CashOut = t.CashOut });
            _policyDetail = pd;
            UpdateViewModel();
        }

        /// <summary>
        /// Writes every entered field into PolicyDetail again (and re-adds the chosen riders).
        /// </summary>
        public void UpdatePolicyDetail()
        {
            foreach (Fields f in Enum.GetValues(typeof(Fields)))
            {
                RemoveErrors(f);
                Check(f, true);
            }
            if (_planMode != null) _policyDetail.Mode = _planMode.Id;
            ApplyRiders();
            if (!FupRequired) _policyDetail.Fup = _policyDetail.MaxFupPossible;
        }

        /// <summary>
        /// Checks the entered text, then the required fields, then the plan's and riders' rules. The
        /// first error takes the focus.
        /// </summary>
        public void Validate()
        {
            Errors.Clear();
            foreach (Fields f in Enum.GetValues(typeof(Fields)))
                Check(f, false);
            var pd = _policyDetail;
            if (pd.Plan == null)
                AddError("Select Plan", Fields.PlanNo);
            else if (pd.Holder == null && !IsHealthPlan)
                AddError("Enter Holder Birth Date or Age", Fields.HolderDob);
            else if (JointHolderRequired && pd.JointHolder == null && Try(() => pd.Plan.IsJointHolderRequired(pd)))
                AddError("Enter Joint Holder Birth Date or Age", Fields.JointHolderDob);
            if (FupRequired && pd.Fup == DateTime.MinValue)
                AddError("Enter FUP", Fields.Fup);
            if (Errors.Count == 0)
            {
                try
                {
                    foreach (var error in pd.Plan.Validator.Validate(pd).Errors)
                        Errors.Add(error);
                    foreach (var rd in pd.Riders.ToList())
                        if (rd.Rider.Validator != null)
                            foreach (var error in rd.Rider.Validator.Validate(pd).Errors)
                                Errors.Add(error);
                }
                catch (Exception ex)
                {
                    AddError(ex.Message, Fields.PlanNo);
                }
            }
            if (Errors.Count > 0)
                FocussedName = Errors[0].Property;
        }
        #endregion

        #region Field handling
        static string PropertyName(Fields f) => f == Fields.CalculationOn ? nameof(CalculationDate) : f.ToString();

        string Get(Fields f) => _text.TryGetValue(f, out var value) ? value : string.Empty;

        void Set(Fields f, string value)
        {
            if (Get(f) == (value ?? string.Empty)) return;
            _text[f] = value ?? string.Empty;
            RemoveErrors(f);
            if (Check(f, true)) Changed(f);
            RaisePropertyChanged(PropertyName(f));
            if (Errors.Count > 0)
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
        }

        /// <summary>
        /// Sets a field from code (a default or a search result) without the follow-up of Changed.
        /// </summary>
        void SetText(Fields f, string value)
        {
            _text[f] = value;
            RemoveErrors(f);
            Check(f, true);
            RaisePropertyChanged(PropertyName(f));
        }

        void RemoveErrors(Fields f)
        {
            for (int i = Errors.Count - 1; i >= 0; i--)
                if (Errors[i].Property == f.ToString())
                    Errors.RemoveAt(i);
        }

        void AddError(string message, Fields f) => Errors.Add(new ValidationError(message, f.ToString()));

        /// <summary>
        /// Parses the text of a field; when apply is set a valid value is written into PolicyDetail.
        /// Empty text stands for no value.
        /// </summary>
        bool Check(Fields f, bool apply)
        {
            var text = Get(f).Trim();
            var pd = _policyDetail;
            string error = null;
            switch (f)
            {
                case Fields.PlanNo:
                    if (text.Length == 0) break;
                    IPlan plan = null;
                    try { plan = _planFactory.CreateInstance(text); } catch { }
                    if (plan == null) error = "Invalid Plan No";
                    else if (apply && pd.Plan?.No != plan.No) PlanChanged(plan);
                    break;
                case Fields.HolderName:
                case Fields.JointHolderName:
                    if (apply) UpdateMember(f == Fields.HolderName ? MemberType.Holder : MemberType.JointHolder, null);
                    break;
                case Fields.Doc:
                case Fields.HolderDob:
                case Fields.JointHolderDob:
                case Fields.Fup:
                case Fields.CalculationOn:
                    DateTime date = DateTime.MinValue;
                    if (text.Length > 0 && !Helper.DateParse(text, out date)) error = "Invalid " + f;
                    else if (apply) ApplyDate(f, date);
                    break;
                case Fields.HolderAge:
                case Fields.JointHolderAge:
                case Fields.Term:
                case Fields.Ppt:
                case Fields.ChildAge:
                    int number = 0;
                    if (text.Length > 0 && !int.TryParse(text, out number)) error = $"Enter {f} in numbers only";
                    else if (apply) ApplyNumber(f, number);
                    break;
                case Fields.Sa:
                    long sa = 0;
                    if (text.Length > 0 && !long.TryParse(text, out sa)) error = "Enter Sa in numbers only";
                    else if (apply) pd.Sa = sa;
                    break;
                default:
                    decimal rate = 0;
                    if (text.Length > 0 && !decimal.TryParse(text, out rate)) error = $"Enter {f} in numbers only";
                    else if (apply)
                    {
                        if (f == Fields.BonusRate) pd.BonusRate = rate;
                        else if (f == Fields.BonusStepRate) pd.BonusStepRate = rate;
                        else if (f == Fields.BonusRateAfterPpt) pd.BonusRateAfterPpt = rate;
                        else if (f == Fields.Premium) pd.Premium = rate;
                        else pd.LaRate = rate;
                    }
                    break;
            }
            if (error != null) AddError(error, f);
            return error == null;
        }

        void ApplyDate(Fields f, DateTime date)
        {
            var pd = _policyDetail;
            if (f == Fields.Doc)
            {
                pd.Doc = date;
                ShowAge(MemberType.Holder);
                ShowAge(MemberType.JointHolder);
            }
            else if (f == Fields.HolderDob) UpdateMember(MemberType.Holder, date);
            else if (f == Fields.JointHolderDob) UpdateMember(MemberType.JointHolder, date);
            else if (f == Fields.Fup) { if (FupRequired) pd.Fup = date; }
            else pd.CalculationOn = date;
        }

        void ApplyNumber(Fields f, int number)
        {
            var pd = _policyDetail;
            if (f == Fields.Term) pd.Term = number;
            else if (f == Fields.Ppt) pd.Ppt = number;
            else if (f == Fields.ChildAge) pd.ChildAge = number;
            else
            {
                // An age gives a birth date that many years before the DOC (today when no DOC).
                var type = f == Fields.HolderAge ? MemberType.Holder : MemberType.JointHolder;
                var member = type == MemberType.Holder ? pd.Holder : pd.JointHolder;
                if (number <= 0 || (member != null && MemberAge(type) == number)) return;
                var dob = Helper.AddYears(pd.Doc > DateTime.MinValue ? pd.Doc : DateTime.Today, -number);
                var dobField = type == MemberType.Holder ? Fields.HolderDob : Fields.JointHolderDob;
                _text[dobField] = dob.ToString(Constants.DATEFORMAT);
                RaisePropertyChanged(PropertyName(dobField));
                UpdateMember(type, dob);
            }
        }

        int MemberAge(MemberType type) => Try(() => type == MemberType.Holder ? _policyDetail.HolderAge : _policyDetail.JointHolderAge);

        void ShowAge(MemberType type)
        {
            var member = type == MemberType.Holder ? _policyDetail.Holder : _policyDetail.JointHolder;
            var ageField = type == MemberType.Holder ? Fields.HolderAge : Fields.JointHolderAge;
            _text[ageField] = member == null ? string.Empty : MemberAge(type).ToString();
            RaisePropertyChanged(PropertyName(ageField));
        }

        /// <summary>
        /// Rebuilds the holder or joint holder from name, birth date and gender, keeping its id. A
        /// blank name is shown by its role, as PolicyDetail.CopyForNavigation does.
        /// </summary>
        void UpdateMember(MemberType type, DateTime? dob, object id = null)
        {
            var pd = _policyDetail;
            var holder = type == MemberType.Holder;
            var old = holder ? pd.Holder : pd.JointHolder;
            var name = Get(holder ? Fields.HolderName : Fields.JointHolderName).Trim();
            if (name.Length == 0) name = type.ToString();
            var gender = (holder ? _holderGender : _jointHolderGender)?.Id ?? Gender.Male;
            var date = dob ?? old?.Dob ?? DateTime.MinValue;
            try
            {
                if (date == DateTime.MinValue)
                {
                    if (old != null) { if (holder) pd.Holder = null; else pd.JointHolder = null; }
                }
                else if (old == null || old.Name != name || old.Dob != date || old.Gender != gender || (id != null && !id.Equals(old.Id)))
                {
                    var member = new Member(id ?? old?.Id) { Name = name, Dob = date, Gender = gender };
                    if (holder) pd.Holder = member; else pd.JointHolder = member;
                }
            }
            catch (Exception ex)
            {
                AddError(ex.Message, holder ? Fields.HolderName : Fields.JointHolderName);
            }
            ShowAge(type);
        }

        void PlanChanged(IPlan plan)
        {
            _policyDetail.Plan = plan;
            _policyDetail.Riders.Clear();
            _riderIds.Clear();
            foreach (var r in plan.Riders.Where(x => x.AutoAdd && x.Rider != null))
                _riderIds.Add(r.Rider.Id);
            // A unit-linked plan grows at its default fund's assumed NAV and growth.
            var fund = (plan as IUnitLink)?.FundsApplicable().FirstOrDefault(x => x.Default);
            if (fund != null)
            {
                _policyDetail.FundType = fund.FundType;
                _policyDetail.Nav = fund.Nav;
                _policyDetail.AnnualReturn = fund.Growth;
            }
            // A plan that pays out at intervals starts at its own payout mode.
            if (plan is IDhanSanchay dhanSanchay)
                _policyDetail.AnnuityMode = dhanSanchay.DefaultPayoutMode(_policyDetail);
            RaisePropertyChanged(() => PlanName);
            RaisePropertyChanged(() => IsHealthPlan);
            RaisePropertyChanged(() => JointHolderRequired);
            RaisePropertyChanged(() => BonusApplicable);
            foreach (var name in new[] { nameof(Options), nameof(Option), nameof(AnnuityOptions), nameof(AnnuityOption), nameof(AnnuityModes), nameof(AnnuityMode) })
                RaisePropertyChanged(name);
        }

        /// <summary>
        /// Follow-up of an entered field: a single allowed term or PPT is filled in, the modes and
        /// bonus rates follow the plan, and the chosen riders are added again (PolicyDetail drops
        /// them when term, PPT or SA change).
        /// </summary>
        void Changed(Fields f)
        {
            var pd = _policyDetail;
            var plan = pd.Plan;
            var basic = f == Fields.PlanNo || f == Fields.Doc || f == Fields.HolderDob || f == Fields.HolderAge;
            if (plan != null && (basic || f == Fields.Term || f == Fields.Ppt))
            {
                if (basic)
                {
                    var terms = Try(() => plan.Term(pd));
                    if (terms != null && terms.Count == 1 && pd.Term != terms[0]) SetText(Fields.Term, terms[0].ToString());
                }
                if (f != Fields.Ppt)
                {
                    var ppts = Try(() => plan.Ppt(pd));
                    if (ppts != null && ppts.Count == 1 && pd.Ppt != ppts[0]) SetText(Fields.Ppt, ppts[0].ToString());
                    else if (ppts != null && !ppts.Contains(pd.Ppt) && ppts.Contains(pd.Term)) SetText(Fields.Ppt, pd.Term.ToString());
                }
                UpdateModes();
                if (plan.IsBonusApplicable && pd.Term > 0)
                {
                    SetText(Fields.BonusRate, Try(() => plan.BonusRate(pd, pd.Doc)).ToString());
                    if (plan.IsDifferentBonusRateAfterPptApplicable)
                        SetText(Fields.BonusRateAfterPpt, Try(() => plan.BonusRateAfterPPT(pd, pd.Doc)).ToString());
                }
            }
            ApplyRiders();
            if (!FupRequired) pd.Fup = pd.MaxFupPossible;
            RaisePropertyChanged(() => Annuity);
        }

        void UpdateModes()
        {
            var pd = _policyDetail;
            var modes = pd.Plan == null ? null : Try(() => pd.Plan.Mode(pd.Ppt));
            Modes = new ObservableCollection<ModeRecord>((modes ?? new List<Mode>()).Select(m => new ModeRecord { Id = m, ModeString = m.ToString() }));
            _planMode = Modes.FirstOrDefault(m => m.Id == pd.Mode) ?? Modes.FirstOrDefault();
            if (_planMode != null) pd.Mode = _planMode.Id;
            RaisePropertyChanged(() => PlanMode);
        }

        /// <summary>
        /// Adds each chosen or inbuilt rider the policy does not hold yet, for the member it covers,
        /// with its own term and PPT and the largest amount allowed. A rider that does not fit is
        /// left out.
        /// </summary>
        void ApplyRiders()
        {
            var pd = _policyDetail;
            if (pd.Plan != null && pd.Holder != null)
            {
                foreach (var ra in pd.Plan.Riders)
                {
                    var rider = ra.Rider;
                    if (rider == null || !(ra.Inbuilt || _riderIds.Contains(rider.Id)) || pd.Rider(rider.Id) != null) continue;
                    try
                    {
                        var member = rider.Member(pd) ?? pd.Holder;
                        if (!rider.IsAvailable(pd, member, pd.Doc)) continue;
                        pd.AddRiderDetail(new RiderDetail
                        {
                            Rider = rider,
                            Member = member,
                            Term = rider.Term(pd, member, pd.Doc),
                            Ppt = rider.Ppt(pd, member, pd.Doc),
                            Sa = rider.MaxAmount(pd, PolicyDetails ?? new List<PolicyDetail>())
                        });
                    }
                    catch { }
                }
            }
            RaisePropertyChanged(() => Riders);
            RaisePropertyChanged(() => AvailableRiders);
        }

        static T Try<T>(Func<T> func)
        {
            try { return func(); } catch { return default(T); }
        }

        /// <summary>
        /// Shows the fields of PolicyDetail after it was loaded from a record.
        /// </summary>
        void UpdateViewModel()
        {
            var pd = _policyDetail;
            string D(DateTime d) => d == DateTime.MinValue ? string.Empty : d.ToString(Constants.DATEFORMAT);
            string N(decimal n) => n == 0 ? string.Empty : n.ToString();
            Errors.Clear();
            _text.Clear();
            _text[Fields.PlanNo] = pd.Plan?.No ?? string.Empty;
            _text[Fields.Doc] = D(pd.Doc);
            _text[Fields.HolderName] = pd.Holder?.Name ?? string.Empty;
            _text[Fields.HolderDob] = D(pd.Holder?.Dob ?? DateTime.MinValue);
            _text[Fields.JointHolderName] = pd.JointHolder?.Name ?? string.Empty;
            _text[Fields.JointHolderDob] = D(pd.JointHolder?.Dob ?? DateTime.MinValue);
            _text[Fields.Term] = N(pd.Term);
            _text[Fields.Ppt] = N(pd.Ppt);
            _text[Fields.Sa] = N(pd.Sa);
            _text[Fields.Fup] = D(pd.Fup);
            _text[Fields.CalculationOn] = D(pd.CalculationOn);
            _text[Fields.BonusRate] = N(pd.BonusRate);
            _text[Fields.BonusStepRate] = N(pd.BonusStepRate);
            _text[Fields.BonusRateAfterPpt] = N(pd.BonusRateAfterPpt);
            _text[Fields.LoyaltyRate] = N(pd.LaRate);
            _text[Fields.Premium] = N(pd.Premium);
            _text[Fields.ChildAge] = N(pd.ChildAge);
            _holderGender = Genders.FirstOrDefault(g => g.Id == pd.Holder?.Gender) ?? Genders[0];
            _jointHolderGender = Genders.FirstOrDefault(g => g.Id == pd.JointHolder?.Gender) ?? Genders[1];
            ShowAge(MemberType.Holder);
            ShowAge(MemberType.JointHolder);
            UpdateModes();
            ApplyRiders();
            RaiseAll();
            FocussedName = pd.Plan == null ? "Doc" : "Sa";
        }

        void RaiseAll()
        {
            foreach (Fields f in Enum.GetValues(typeof(Fields)))
                RaisePropertyChanged(PropertyName(f));
            foreach (var name in new[] { nameof(PlanName), nameof(IsHealthPlan), nameof(JointHolderRequired), nameof(BonusApplicable), nameof(Modes),
                nameof(PlanMode), nameof(HolderGender), nameof(JointHolderGender), nameof(Riders), nameof(AvailableRiders), nameof(PolicyDetail),
                nameof(Options), nameof(Option), nameof(AnnuityOptions), nameof(AnnuityOption), nameof(AnnuityModes), nameof(AnnuityMode), nameof(Annuity) })
                RaisePropertyChanged(name);
        }
        #endregion

        #region Message receivers
        void PlanSelectedMessageReceived(PlanSelectedMessage msg)
        {
            if (!(msg.Sender is PlanSearchViewModel) || _waitingFor != "Plan") return;
            _waitingFor = null;
            if (msg.Plan != null) PlanNo = msg.Plan.No;
        }

        void TermPptMessageReceived(TermPptMessage msg)
        {
            if (!(msg.Sender is TermSearchViewModel) || _waitingFor != msg.Tag || msg.TermPpt == null) return;
            _waitingFor = null;
            if (msg.Tag == "Term") Term = msg.TermPpt.Term.ToString();
            else Ppt = msg.TermPpt.Term.ToString();
        }

        void SelectedMessageReceived(SelectedMessage msg)
        {
            if (!(msg.Sender is ProspectiveClientRegisterViewModel) || (_waitingFor != "Holder" && _waitingFor != "JointHolder")) return;
            var holder = _waitingFor == "Holder";
            _waitingFor = null;
            var client = _prospectiveClientService.FindById(msg.StringValue);
            if (client == null) return;
            _text[holder ? Fields.HolderName : Fields.JointHolderName] = client.Name;
            _text[holder ? Fields.HolderDob : Fields.JointHolderDob] = client.Dob.ToString(Constants.DATEFORMAT);
            var gender = Genders.FirstOrDefault(g => g.Id == client.Gender) ?? Genders[0];
            if (holder) _holderGender = gender; else _jointHolderGender = gender;
            UpdateMember(holder ? MemberType.Holder : MemberType.JointHolder, client.Dob, client.Id);
            Changed(holder ? Fields.HolderDob : Fields.JointHolderDob);
            RaiseAll();
        }

        /// <summary>
        /// The health plan member screen sends the policy back with its members and riders.
        /// </summary>
        void ShowPolicyDetailMessageReceived(ShowPolicyDetailMessage msg)
        {
            if (msg.Sender is HealthPlanMemberViewModel && _waitingFor == "Health")
            {
                _waitingFor = null;
                TransferFromDto(msg.PolicyDetailRecord);
            }
        }
        #endregion
    }
}
