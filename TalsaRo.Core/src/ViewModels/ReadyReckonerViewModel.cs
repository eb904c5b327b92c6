/*
 * Drives a premium ready-reckoner screen. The user picks a plan, an age or birth date and an
 * amount, and the screen builds one table row per rate row, each showing premiums or annuities by
 * payment mode. Each input setter calls UpdateValues, which validates that field, updates the
 * single shared _policyDetail, clears the cached rates and starts a background reload.
 * GenerateReportAsync validates the inputs, seeds the policy from the first rate row and fills
 * Items in batches through ExecuteLoadMoreCommand. Choosing a row copies its term, ppt and premium
 * back into the policy and navigates to the result view. _policyDetail is overwritten for every
 * row while the table is built, so it holds the last row's values afterwards.
 */
using TalsaRo.Core.DomainBase;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Riders;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;

namespace TalsaRo.Core.ViewModels
{
	public class ReadyReckonerViewModel : BaseEntryFormViewModel
	{
		private IPlanFactory _planFactory;
		private PolicyDetail _policyDetail;
		private IMvxNavigationService _navigationService;
		private MvxSubscriptionToken _mvxMessageTokenPlanSelected;
		private IEntityValidator<PolicyDetail> _policyDetailValidator;
		private IBasicPremiumService _basicPremiumService;
		private IBasicAnnuityService _basicAnnuityService;
		/// <summary>
		/// Cached rate rows for the current plan, age and options. A null value marks the cache as
		/// stale: LoadPremium fetches rates only when this is null. Each index can yield at most
		/// one table row.
		/// </summary>
		private IList<BasicPremium> _basicRates;
		private IList<BasicAnnuityDto> _basicAnnuityRates;
		/// <summary>
		/// Set while a background load runs, so that LoadPremiumAsync drops overlapping requests
		/// instead of starting a second load.
		/// </summary>
		private bool _isPremiumLoading;
		/// <summary>
		/// Number of rate rows from the last load; paging stops once Items reaches it.
		/// </summary>
		private int _totalRecords;

		/// <summary>
		/// True from the moment plan search opens until its PlanSelectedMessage is handled.
		/// PlanMessageReceived ignores messages while it is false, and the PlanNo setter drops
		/// empty values while it is true.
		/// </summary>
		private bool _waitingForPlanSearch;
		private bool _isBusy;
		private bool _isListVisible;
		private bool _isAnnuityOptionVisible;
		private AnnuityOptionRecord _annuityOption;
		private bool _isCancerOptionVisible;
		private CancerOptionRecord _cancerOption;
		private bool _isGenderVisible;
		private GenderRecord _genderOption;

		public ReadyReckonerViewModel(
			IPlanFactory planFactory,
			IEntityValidator<PolicyDetail> policyDetailValidator,
			IBasicPremiumService basicPremiumService,
			IBasicAnnuityService basicAnnuityService,
			IMvxJsonConverter jsonConverter, 
			IMvxNavigationService navigationService)
		{
			_planFactory = planFactory;
			_navigationService = navigationService;
			// The token is kept in a field because MvvmCross drops a subscription once its token
			// is garbage collected.
			_mvxMessageTokenPlanSelected = Messenger.Subscribe<PlanSelectedMessage>(msg => PlanMessageReceived(msg));
			_policyDetailValidator = policyDetailValidator;
			_basicPremiumService = basicPremiumService;
			_basicAnnuityService = basicAnnuityService;
			// This must run before any setter fires, because every change handler dereferences
			// _policyDetail.
			Initialize();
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

		public bool IsListVisible
		{
			get { return _isListVisible; }
			set
			{
				_isListVisible = value;
				RaisePropertyChanged(() => IsListVisible);
			}
		}

		private bool _isButtonVisible = true;

		public bool IsButtonVisible
		{
			get { return _isButtonVisible; }
			set { _isButtonVisible = value;RaisePropertyChanged(() => IsButtonVisible); }
		}

		private bool _isAgeVisible = true;

		public bool IsAgeVisible
		{
			get { return _isAgeVisible; }
			set 
			{
				_isAgeVisible = value; 
				RaisePropertyChanged(() => IsAgeVisible);
			}
		}

		public bool IsAnnuityOptionVisible
		{
			get { return _isAnnuityOptionVisible; }
			set
			{
				_isAnnuityOptionVisible = value;
				RaisePropertyChanged(() => IsAnnuityOptionVisible);
			}
		}

		/// <summary>
		/// UpdateValues runs only on a real change; it clears the cached rates and reloads them for
		/// the new option.
		/// </summary>
		public AnnuityOptionRecord AnnuityOption
		{
			get { return _annuityOption; }
			set
			{
				if (_annuityOption != value)
				{
					_annuityOption = value;
					UpdateValues(Fields.AnnuityOption);
					RaisePropertyChanged(() => AnnuityOption);
				}
			}
		}

		private ObservableCollection<AnnuityOptionRecord> _annuityOptions = new ObservableCollection<AnnuityOptionRecord>();

		public ObservableCollection<AnnuityOptionRecord> AnnuityOptions
		{
			// When the field is null, a fresh empty collection is returned without being stored.
			get { return _annuityOptions ?? new ObservableCollection<AnnuityOptionRecord>(); }
			set
			{
				_annuityOptions = value;
				RaisePropertyChanged(() => AnnuityOptions);
			}
		}


		public bool IsCancerOptionVisible
		{
			get { return _isCancerOptionVisible; }
			set
			{
				_isCancerOptionVisible = value;
				RaisePropertyChanged(() => IsCancerOptionVisible);
			}
		}

		public CancerOptionRecord CancerOption
		{
			get { return _cancerOption; }
			set
			{
				if (_cancerOption != value)
				{
					_cancerOption = value;
					UpdateValues(Fields.CancerOption);
					RaisePropertyChanged(() => CancerOption);
				}
			}
		}

		private ObservableCollection<CancerOptionRecord> _cancerOptions = new ObservableCollection<CancerOptionRecord>();

		public ObservableCollection<CancerOptionRecord> CancerOptions
		{
			get { return _cancerOptions ?? new ObservableCollection<CancerOptionRecord>(); }
			set
			{
				_cancerOptions = value;
				RaisePropertyChanged(() => CancerOptions);
			}
		}

		public bool IsGenderVisible
		{
			get { return _isGenderVisible; }
			set
			{
				_isGenderVisible = value;
				RaisePropertyChanged(() => IsGenderVisible);
			}
		}

		public GenderRecord GenderOption
		{
			get { return _genderOption; }
			set
			{
				if (_genderOption != value)
				{
					_genderOption = value;
					UpdateValues(Fields.Gender);
					RaisePropertyChanged(() => GenderOption);
				}
			}
		}

		private ObservableCollection<GenderRecord> _genders = new ObservableCollection<GenderRecord>();

		public ObservableCollection<GenderRecord> Genders
		{
			get { return _genders ?? new ObservableCollection<GenderRecord>(); }
			set
			{
				_genders = value;
				RaisePropertyChanged(() => Genders);
			}
		}

		/// <summary>
		/// EnableDisableFields switches this to "Premium" for the annuity plan group, where the
		/// entered amount is used as the policy Sa directly.
		/// </summary>
		private string _SaPremiumCaption = "SA";

		public string SaPremiumCaption
		{
			get { return _SaPremiumCaption; }
			set
			{
				_SaPremiumCaption = value;
				RaisePropertyChanged(() => SaPremiumCaption);
			}
		}

		private bool _canLoadMore;
		public bool CanLoadMore
		{
			get { return _canLoadMore; }
			set
			{
				_canLoadMore = value;
				RaisePropertyChanged(() => CanLoadMore);
			}
		}

		private MvxCommand _loadMoreCommand;
		public IMvxCommand LoadMoreCommand
		{
			get
			{
				return _loadMoreCommand ?? (_loadMoreCommand = new MvxCommand(ExecuteLoadMoreCommand));
			}
		}

		/// <summary>
		/// Appends the next batch of rows, starting at the current row count. Up to 16 rate indices
		/// are tried (from through from + 15), and the loop stops at _totalRecords. For example,
		/// with no rows and 40 rates, indices 0 to 15 are tried. A rejected row adds nothing, so a
		/// batch can add fewer than 16 rows.
		/// </summary>
		private void ExecuteLoadMoreCommand()
		{
			if (_policyDetail != null && _policyDetail.Plan != null)
			{
				var maxYear = 15;
				var from = _items.Count;
				if (_totalRecords > _items.Count)
				{
					for (var i = from; i <= from + maxYear; i++)
					{
						if (i >= _totalRecords)
						{
							break;
						}
						try
						{
							AddPremiumToList(i);
						}
						catch (Exception)
						{

						}
					}
					// Paging stays enabled while fewer rows are shown than there are rate rows.
					CanLoadMore = _totalRecords > _items.Count;

				}

			}
		}

		private void AddPremiumToList(int record)
		{
			if (_policyDetail != null && _policyDetail.Plan != null)
			{
				// The immediate-annuity plan number and plan ids 842, 850, 857 and 858 take the
				// annuity path. The same test appears in GenerateReportAsync, LoadPremium and
				// EnableDisableFields, so all four must change together.
				if (_policyDetail.Plan.No == Constants.IMMEDIATE_ANNUITY_PLAN || _policyDetail.Plan.Id == 842 || _policyDetail.Plan.Id == 850 || _policyDetail.Plan.Id == 857 || _policyDetail.Plan.Id == 858)
				{
					AddAnnuityToList(record);
				}
				else
				{
					AddTraditionalPremiumToList(record);
				}
			}
		}

		/// <summary>
		/// Builds a traditional-plan row from one rate row. It sets the policy's term and ppt from
		/// the rate row, picks a mode, adds the default riders, runs the plan validator, then
		/// prices every mode allowed for that ppt.
		/// </summary>
		private void AddTraditionalPremiumToList(int record)
		{
			if (_basicRates != null && _basicRates.Count > 0)
			{
				if (record <= _basicRates.Count)
				{
					_policyDetail.Term = _basicRates[record].Term;
					_policyDetail.Ppt = _basicRates[record].Ppt;
					var readyReckonerRecord = new ReadyReckonerRecord
					{
						PlanId = _policyDetail.Plan.Id,
						Term = _policyDetail.Term,
						Ppt = _policyDetail.Ppt,
						BasicRate = _basicRates[record].Rate
					};
					// A ppt of 1 is priced as a single premium; otherwise the plan's first mode
					// for that ppt is used. This mode only serves the validation below, because
					// the loop later assigns every mode in turn.
					if(_policyDetail.Ppt == 1)
					{
						_policyDetail.Mode = Mode.Single;
					}
					else
					{
						IList<Mode> modes = _policyDetail.Plan.Mode(_policyDetail.Ppt);
						if (modes.Count > 0)
						{
							_policyDetail.Mode = modes[0];
						}
					}
					// Auto-added riders are attached before validation and pricing, so they take
					// part in both.
					AddDefaultRider();


					// A row that fails the plan's validator is skipped without any error.
					var valid = _policyDetail.Plan.Validator.Validate(_policyDetail).IsValid;
					if (valid)
					{
						var premiumFound = false;
						// Yly and Single share the yearly columns, and only Hly, Qly and MlyECS
						// have columns of their own. Any other mode is priced but not stored,
						// although it can still mark premiumFound.
						foreach (var mode in _policyDetail.Plan.Mode(_policyDetail.Ppt))
						{
							_policyDetail.Mode = mode;
							var premium = _policyDetail.Plan.Premium(_policyDetail, _policyDetail.Doc, 0);
							if (mode == Mode.Yly || mode == Mode.Single)
							{
								readyReckonerRecord.YlyPremium = premium;
								readyReckonerRecord.YlyPremiumWithServiceTax = _policyDetail.Plan.PremiumWithServiceTax(_policyDetail, _policyDetail.Doc, _policyDetail.Doc, premium);
							}
							else if (mode == Mode.Hly)
							{
								readyReckonerRecord.HlyPremium = premium;
								readyReckonerRecord.HlyPremiumWithServiceTax = _policyDetail.Plan.PremiumWithServiceTax(_policyDetail, _policyDetail.Doc, _policyDetail.Doc, premium);
							}
							else if (mode == Mode.Qly)
							{
								readyReckonerRecord.QlyPremium = premium;
								readyReckonerRecord.QlyPremiumWithServiceTax = _policyDetail.Plan.PremiumWithServiceTax(_policyDetail, _policyDetail.Doc, _policyDetail.Doc, premium);
							}
							else if (mode == Mode.MlyECS)
							{
								readyReckonerRecord.MlyEcsPremium = premium;
								readyReckonerRecord.MlyEcsPremiumWithServiceTax = _policyDetail.Plan.PremiumWithServiceTax(_policyDetail, _policyDetail.Doc, _policyDetail.Doc, premium);
							}

							if (premium > 0)
							{
								premiumFound = true;
							}
						}

						// A row is added only if at least one mode produced a positive premium.
						if (premiumFound)
						{
							Items.Add(readyReckonerRecord);
						}
					}

				}
			}
		}

		/// <summary>
		/// Builds an annuity row. The term is 0 for the immediate-annuity plan, the plan's MinTerm
		/// for plan 842, and the rate row's term otherwise. The ppt is forced to 1 with single
		/// mode, and the selected AnnuityOption is used, so that selection must be set. Each
		/// annuity mode's amount goes into the with-tax columns, and Mly and MlyECS share the
		/// monthly column. Unlike the traditional path, every valid row is added whatever its
		/// amounts.
		/// </summary>
		private void AddAnnuityToList(int record)
		{
			if (_basicRates != null && _basicRates.Count > 0)
			{
				if (record <= _basicRates.Count)
				{
					if (_policyDetail.Plan.No == Constants.IMMEDIATE_ANNUITY_PLAN)
					{
						_policyDetail.Term = 0;
					}
					else
					{
						if (_policyDetail.Plan.Id == 842)
						{
							_policyDetail.Term = _policyDetail.Plan.MinTerm();
						}
						else
						{
							_policyDetail.Term = _basicRates[record].Term;
						}
					}
					_policyDetail.Ppt = 1;
					_policyDetail.Mode = Mode.Single;
					_policyDetail.AnnuityOption = AnnuityOption.Id;
					var readyReckonerRecord = new ReadyReckonerRecord
					{
						PlanId = _policyDetail.Plan.Id,
						Term = _policyDetail.Term,
						Ppt = _policyDetail.Ppt,
						BasicRate = 0
					};
					var term = readyReckonerRecord.Term;

					var valid = _policyDetail.Plan.Validator.Validate(_policyDetail).IsValid;
					if (valid)
					{
						foreach (var mode in _policyDetail.Plan.AnnuityModes)
						{
							_policyDetail.AnnuityMode = mode;
							var premium = _policyDetail.Plan.Annuity(_policyDetail, _policyDetail.Doc, false);

							if (mode == Mode.Yly || mode == Mode.Single)
							{
								readyReckonerRecord.YlyPremiumWithServiceTax = premium;
							}
							else if (mode == Mode.Hly)
							{
								readyReckonerRecord.HlyPremiumWithServiceTax = premium;
							}
							else if (mode == Mode.Qly)
							{
								readyReckonerRecord.QlyPremiumWithServiceTax = premium;
							}
							else if (mode == Mode.MlyECS || mode == Mode.Mly)
							{
								readyReckonerRecord.MlyEcsPremiumWithServiceTax = premium;
							}
						}

						Items.Add(readyReckonerRecord);
					}

				}
			}
		}

		/// <summary>
		/// A second call is ignored while one is running. Limited validation first checks the plan,
		/// holder and Sa. The rates are then loaded off the UI thread, and the policy is seeded
		/// from rate row 0 so the full validator sees a concrete term, ppt and mode before the list
		/// is built.
		/// </summary>
		public async Task GenerateReportAsync()
		{
			if (_isBusy)
			{
				return;
			}

			IsBusy = true;
			try
			{
				UpdatePolicyDetail();
				Validate(true);
				if (Errors.Count == 0)
				{
					await Task.Factory.StartNew(
						() =>
						{
							LoadPremium();
						});
					// Limited validation passing means both the plan and the holder exist, so
					// LoadPremium has filled _basicRates by this point.
					if(_basicRates.Count > 0)
					{
						_policyDetail.Term = _basicRates[0].Term;
						_policyDetail.Ppt = _basicRates[0].Ppt;
						_policyDetail.Mode = _policyDetail.Plan.Mode(_policyDetail.Ppt)[0];
						// For plans that list Msa as a required field, the entered text is read as
						// an MSA and converted through Msa2Sa. Sa is zeroed before that call, so
						// the conversion sees no earlier amount.
						if (MsaRequired)
						{
							long msa = 0;
							if(long.TryParse(Sa, out msa))
							{
								_policyDetail.Sa = 0;
								_policyDetail.Sa = _policyDetail.Plan.Msa2Sa(_policyDetail, msa);
							}
						}

						_policyDetail.Fup = _policyDetail.MaxFupPossible;

						// For the annuity plan group, the entered figure is stored as Sa
						// unchanged, together with the first annuity mode and the selected option.
						// Plan 842 also takes its minimum term here.
						if (_policyDetail.Plan.No == Constants.IMMEDIATE_ANNUITY_PLAN || _policyDetail.Plan.Id == 842 || _policyDetail.Plan.Id == 850 || _policyDetail.Plan.Id == 857 || _policyDetail.Plan.Id == 858)
						{
							_policyDetail.AnnuityOption = AnnuityOption.Id;
							_policyDetail.AnnuityMode = _policyDetail.Plan.AnnuityModes[0];
							if (_policyDetail.Plan.Id == 842)
							{
								_policyDetail.Term = _policyDetail.Plan.MinTerm();
							}
							long sa = 0;
							if (long.TryParse(Sa, out sa))
							{
								_policyDetail.Sa = sa;
							}
						}

						// The full validator runs only now, against the seeded policy. The list is
						// cleared and shown, and its first batch loaded, only when no errors
						// remain.
						Validate(false);
						if (Errors.Count == 0)
						{
							IsListVisible = true;
							Items.Clear();
							ExecuteLoadMoreCommand();
							FocussedName = "List";
						}
					}
					else
					{
						// When there are no rate rows at all, full validation still runs so that
						// its errors reach the form.
						Validate(false);
					}
				}

			}

			finally
			{
				IsBusy = false;
			}
		}

		private string _planNo = string.Empty;

		public string PlanNo
		{
			get
			{
				return _planNo;
			}
			set
			{
				// While plan search is open, empty assignments are ignored; non-empty values pass
				// through as usual.
				if (!_waitingForPlanSearch || value != string.Empty)
				{
					if (_planNo != value)
					{
						_planNo = value;
						UpdateValues(Fields.PlanNo);
						RaisePropertyChanged(() => PlanNo);
					}
				}
			}
		}

		private string _planName = string.Empty;

		public string PlanName
		{
			get
			{
				if (string.IsNullOrEmpty(_planName))
				{
					return string.Empty;
				}
				return _planName;
			}
			set
			{
				_planName = value;
				RaisePropertyChanged(() => PlanName);
			}
		}

		private string _holderAge;

		public string HolderAge
		{
			get
			{
				return _holderAge;
			}
			set
			{
				// UpdateHolder writes _holderAge directly, bypassing this setter, so a
				// recalculated age does not start HolderAgeChange again.
				if (value != _holderAge)
				{
					_holderAge = value;
					UpdateValues(Fields.HolderAge);
					RaisePropertyChanged(() => HolderAge);
				}
			}
		}

		private string _dob = string.Empty;

		public string Dob
		{
			get
			{
				return _dob;
			}
			set
			{
				if (_dob != value)
				{
					_dob = value;
					UpdateValues(Fields.Dob);
					RaisePropertyChanged(() => Dob);
				}
			}
		}

		private string _sa;

		public string Sa
		{
			get { return _sa; }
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

		private ObservableCollection<ReadyReckonerRecord> _items;

		public ObservableCollection<ReadyReckonerRecord> Items
		{
			get { return _items ?? (_items = new ObservableCollection<ReadyReckonerRecord>()); }
			set
			{
				_items = value;
				RaisePropertyChanged(() => Items);
			}
		}

		/// <summary>
		/// A new command is built on every read. It copies the chosen row's term and ppt into the
		/// policy; for the immediate-annuity plan it forces the term and accumulation term to 0
		/// instead. For IAnnuity plans it keeps the selected AnnuityOption if the plan offers it,
		/// otherwise it falls back to the plan's first option, and it sets the annuity mode to Mly.
		/// The premium is then taken from the column that matches the first mode before navigating.
		/// </summary>
		public ICommand DoItemSelectCommand
		{
			get
			{
				return new MvxCommand<ReadyReckonerRecord>(readyReckonerRecord =>
				{
					if (_policyDetail.Plan.No == Constants.IMMEDIATE_ANNUITY_PLAN)
					{
						_policyDetail.Term = 0;
						_policyDetail.AccumulationTerm = 0;
					}
					else
					{
						_policyDetail.Term = readyReckonerRecord.Term;
					}
					_policyDetail.Ppt = readyReckonerRecord.Ppt;
					_policyDetail.Mode = _policyDetail.Plan.Mode(_policyDetail.Ppt)[0];
					_policyDetail.Fup = _policyDetail.MaxFupPossible;
					if(_policyDetail.Plan is IAnnuity)
					{
						var annuityOptions = _policyDetail.Plan.AnnuityOptions;
						var found = false;
						foreach(var annuitOption in annuityOptions)
						{
							if(annuitOption == AnnuityOption.Id)
							{
								found = true;
								break;
							}
						}
						if (found)
						{
							_policyDetail.AnnuityOption = AnnuityOption.Id;
						}
						else
						{
							_policyDetail.AnnuityOption = annuityOptions[0];
						}
						
						_policyDetail.AnnuityMode = Mode.Mly;
					}

					AddDefaultRider();

					// Only the premium columns filled by the traditional path are read here. Modes
					// without a column leave Premium unchanged.
					if (_policyDetail.Mode == Mode.Yly || _policyDetail.Mode == Mode.Single)
					{
						_policyDetail.Premium = readyReckonerRecord.YlyPremium;
					}
					else if (_policyDetail.Mode == Mode.Hly)
					{
						_policyDetail.Premium = readyReckonerRecord.HlyPremium;
					}
					else if (_policyDetail.Mode == Mode.Qly)
					{
						_policyDetail.Premium = readyReckonerRecord.QlyPremium;
					}
					else if (_policyDetail.Mode == Mode.MlyECS)
					{
						_policyDetail.Premium = readyReckonerRecord.MlyEcsPremium;
					}
					DoSummaryAsync();
				});
			}
		}

		/// <summary>
		/// IsBusy stays true while DoSummary runs on a thread-pool task.
		/// </summary>
		public async Task DoSummaryAsync()
		{
			IsBusy = true;
			await Task.Factory.StartNew(
					() =>
					{
						DoSummary();
					});
			IsBusy = false;
		}

		private void DoSummary()
		{
			var policyDetailRecord = _policyDetail.CopyForNavigation();
			_navigationService.Navigate<PremiumCalculatorResultViewModel, PolicyDetailRecord>(policyDetailRecord);
		}

		/// <summary>
		/// The field is validated first, and its first error is published. The matching change
		/// handler then runs whether or not validation passed.
		/// </summary>
		private void UpdateValues(Fields valueChanged)
		{
			var valid = ValidateEnteredValues(valueChanged);
			if (valueChanged == Fields.PlanNo)
			{
				PlanNoChange();
			}
			if (Fields.HolderAge == valueChanged)
			{
				HolderAgeChange();
			}
			if (Fields.Dob == valueChanged)
			{
				DobChange();
			}
			if (Fields.Sa == valueChanged)
			{
				SaChange();
			}
			if (Fields.SurvivalBenefitOption == valueChanged)
			{
				SurvivalBenefitOptionChange();
			}
			if(Fields.AnnuityOption == valueChanged)
			{
				AnnuityOptionChange();
			}
			if(Fields.CancerOption == valueChanged)
			{
				CancerOptionChange();
			}
			// A gender change matters only once an age exists. The holder is rebuilt with a birth
			// date of today minus _policyDetail.Age years, so the new GenderOption applies, and
			// CancerOptionChange then reloads the rates.
			if (Fields.Gender == valueChanged)
			{
				if (!string.IsNullOrEmpty(_holderAge))
				{
					var dob = Helper.AddYears(DateTime.Today, -_policyDetail.Age);
					UpdateHolder(dob);
					CancerOptionChange();
				}
			}
		}

		/// <summary>
		/// Only errors keyed to this field are removed first, so Errors[0] may still belong to
		/// another field when it is published.
		/// </summary>
		private bool ValidateEnteredValues(Fields field)
		{
			RemoveErrors(field);

			if (field == Fields.PlanNo)
			{
				ValidateEnteredPlanNo();
			}
			if (field == Fields.HolderAge)
			{
				ValidateEnteredHolderAge();
			}
			if (field == Fields.Dob)
			{
				ValidateEnteredDob();
			}

			if (Errors.Count > 0)
			{
				Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
				return false;
			}
			return Errors.Count == 0;

		}

		/// <summary>
		/// Checks that the policy's Doc lies within the plan's ApplicableFrom to EndDate window,
		/// with dates shown as dd-MM-yyyy. An exception from the factory is recorded as a PlanNo
		/// error carrying its message.
		/// </summary>
		private bool ValidateEnteredPlanNo()
		{
			if (!string.IsNullOrEmpty(_planNo))
			{
				try
				{
					var plan = _planFactory.CreateInstance(_planNo);
					if(plan != null)
					{
						if (plan.ApplicableFrom > _policyDetail.Doc)
						{
							Errors.Add(new ValidationError(
								string.Format("Doc should not be less than {0}",
									plan.ApplicableFrom.ToString("dd-MM-yyyy")),
								Fields.PlanNo.ToString()));
							return false;
						}

						if (plan.EndDate < _policyDetail.Doc)
						{
							Errors.Add(new ValidationError(
								string.Format("Doc should not be more than {0}",
									plan.EndDate.ToString("dd-MM-yyyy")),
								Fields.PlanNo.ToString()));
							return false;
						}
					}
				}
				catch (Exception ex)
				{
					Errors.Add(new ValidationError(ex.Message, Fields.PlanNo.ToString()));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Age errors use the "Holder" key, which is why RemoveErrors maps HolderAge to "Holder".
		/// </summary>
		private bool ValidateEnteredHolderAge()
		{
			if (!string.IsNullOrEmpty(_holderAge))
			{
				int age;
				if (!Int32.TryParse(_holderAge, out age))
				{
					Errors.Add(new ValidationError("Enter Holder Age in numbers only", "Holder"));
					return false;
				}

			}
			return true;
		}

		private bool ValidateEnteredDob()
		{
			var valid = true;
			if (!string.IsNullOrEmpty(_dob))
			{
				DateTime dob;
				if (!Helper.DateParse(_dob, out dob))
				{
					Errors.Add(new ValidationError("Invalid Holder Birth Date", "Holder"));
					valid = false;
				}

			}
			return valid;
		}

		/// <summary>
		/// Starts a blank policy dated today. Refresh calls this last, so any plan or holder set
		/// earlier is dropped.
		/// </summary>
		public void Initialize()
		{
			_policyDetail = new PolicyDetail();
			_policyDetail.Doc = DateTime.Today;
			SurvivalBenefitOptionRequired = false;
		}

		private enum Fields
		{
			PlanNo,
			HolderAge,
			Dob,
			Sa,
			AnnuityOption,
			SurvivalBenefitOption,
			CancerOption,
			Gender,
			All
		}

		/// <summary>
		/// Fields.All clears every error. For other fields, errors are removed by their property
		/// key, scanning backwards so that RemoveAt does not skip the entry after each removal.
		/// </summary>
		private void RemoveErrors(Fields field)
		{
			if (Fields.All == field)
			{
				Errors.Clear();
				return;
			}
			var fieldName = field.ToString();
			if (field == Fields.HolderAge)
			{
				fieldName = "Holder";
			}
			for (var i = Errors.Count - 1; i >= 0; i--)
			{
				if (Errors[i].Property == fieldName)
				{
					Errors.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Builds the plan and shows its name, clears the cached rates, then resets the visible
		/// fields. That reset empties HolderAge and Sa through their setters. The method then
		/// updates the MSA flag and survival options, clears the rows and starts a background load.
		/// A failure becomes a PlanNo error and blanks the plan name.
		/// </summary>
		private void PlanNoChange()
		{
			if (!string.IsNullOrEmpty(_planNo))
			{
				try
				{
					_policyDetail.Plan = _planFactory.CreateInstance(_planNo);
					PlanName = _policyDetail.Plan.Name;
					_basicRates = null;
					EnableDisableFields();
					UpdateMsaRequired();
					UpdateSurvivalBenefitOption();
					Items.Clear();
					LoadPremiumAsync();
				}
				catch (Exception ex)
				{
					RemoveErrors(Fields.PlanNo);
					Errors.Add(new ValidationError(ex.Message, Fields.PlanNo.ToString()));
					PlanName = "";
				}
			}
		}

		/// <summary>
		/// Acts only when the parsed age differs from the holder's current age, or is 0. For
		/// example, "30" sets Dob to today minus 30 years in Constants.DATEFORMAT. Going through
		/// the Dob setter also runs DobChange, which builds the holder and starts a load; the later
		/// LoadPremiumAsync call here returns at once if that load is still running. Non-numeric
		/// text clears the holder, and Validate then reports "Invalid Age".
		/// </summary>
		private void HolderAgeChange()
		{
			if (!string.IsNullOrEmpty(_holderAge))
			{
				int age;
				if (int.TryParse(_holderAge, out age))
				{
					if (_policyDetail.HolderAge != age || age == 0)
					{
						var dateTime = Helper.AddYears(DateTime.Today, -age);
						Dob = dateTime.ToString(Constants.DATEFORMAT);
						UpdateHolder(dateTime);
						UpdateSurvivalBenefitOption();
						_basicRates = null;
						Items.Clear();
						if(_policyDetail.Plan != null)
						{
							LoadPremiumAsync();
						}
					}
				}
				else
				{
					_policyDetail.Holder = null;
				}
			}
		}

		private void DobChange()
		{
			if (!string.IsNullOrEmpty(_dob))
			{
				DateTime dob;
				if (Helper.DateParse(_dob, out dob))
				{
					UpdateHolder(dob);
					UpdateSurvivalBenefitOption();
					_basicRates = null;
					if (_policyDetail.Plan != null)
					{
						LoadPremiumAsync();
					}
				}
				else
				{
					_policyDetail.Holder = null;
				}
			}
		}

		/// <summary>
		/// Unparseable text stores 0, which Validate reports as "Invalid Sa". The rows are cleared,
		/// but the cached rates are kept, because their lookup does not use Sa.
		/// </summary>
		private void SaChange()
		{
			long sa = 0;
			if (long.TryParse(_sa, out sa))
			{
				_policyDetail.Sa = sa;
			}
			else
			{
				_policyDetail.Sa = 0;
			}
			Items.Clear();
		}

		/// <summary>
		/// Any exception raised while clearing and reloading is recorded against PlanNo, and the
		/// plan name is blanked.
		/// </summary>
		private void AnnuityOptionChange()
		{
			if(!string.IsNullOrEmpty(_planNo))
			{
				try
				{
					_basicRates = null;
					Items.Clear();
					LoadPremiumAsync();
				}
				catch (Exception ex)
				{
					RemoveErrors(Fields.PlanNo);
					Errors.Add(new ValidationError(ex.Message, Fields.PlanNo.ToString()));
					PlanName = "";
				}
			}
		}

		/// <summary>
		/// CancerOption.Id is read inside the try block, so an unset selection ends in the catch
		/// and is recorded as a PlanNo error.
		/// </summary>
		private void CancerOptionChange()
		{
			if (!string.IsNullOrEmpty(_planNo))
			{
				try
				{
					_policyDetail.CancerCoverOption = CancerOption.Id;
					_basicRates = null;
					Items.Clear();
					LoadPremiumAsync();
				}
				catch (Exception ex)
				{
					RemoveErrors(Fields.PlanNo);
					Errors.Add(new ValidationError(ex.Message, Fields.PlanNo.ToString()));
					PlanName = "";
				}
			}
		}

		/// <summary>
		/// The holder defaults to male. Cancer-cover plans and plan 855 use the selected
		/// GenderOption, which must then be set, and female-only plans use female. The HolderAge
		/// text is then refreshed from the computed age, and the entry-age check runs.
		/// </summary>
		private void UpdateHolder(DateTime dob)
		{
			_policyDetail.Holder = new Member
			{
				Name = "HolderName",
				Dob = dob,
				Gender = Gender.Male
			};
			if (_policyDetail.Plan != null)
			{
				if (_policyDetail.Plan is ICancerCover)
				{
					_policyDetail.Holder = new Member
					{
						Name = "HolderName",
						Dob = dob,
						Gender = GenderOption.Id
					};
				}
				else if (_policyDetail.Plan.Id == 855)
				{
					_policyDetail.Holder = new Member
					{
						Name = "HolderName",
						Dob = dob,
						Gender = GenderOption.Id
					};
				}
				else if (_policyDetail.Plan.FemaleAllowed && !_policyDetail.Plan.MaleAllowed)
				{
					_policyDetail.Holder = new Member
					{
						Name = "HolderName",
						Dob = dob,
						Gender = Gender.Female
					};
				}
			}

			_holderAge = _policyDetail.HolderAge.ToString();
			RaisePropertyChanged(() => HolderAge);
			ValidateAge();
		}

		/// <summary>
		/// Adds a "Holder" error when Age falls outside the plan's inclusive entry range. For
		/// example, a range of 18–60 rejects 61 and accepts 60.
		/// </summary>
		private bool ValidateAge()
		{
			var valid = true;
			if (_policyDetail.Plan != null)
			{
				if (_policyDetail.Age < _policyDetail.Plan.MinEntryAge || _policyDetail.Age > _policyDetail.Plan.MaxEntryAge)
				{
					Errors.Add(new ValidationError(string.Format("Invalid Age. Min Age:{0} - Max Age:{1}", _policyDetail.Plan.MinEntryAge, _policyDetail.Plan.MaxEntryAge), "Holder"));
					valid = false;
				}
			}
			return valid;
		}

		private bool ValidateSa()
		{
			var valid = true;
			if (_policyDetail.Plan != null)
			{
				if (_policyDetail.Sa < _policyDetail.Plan.MinSa(_policyDetail) || _policyDetail.Sa > _policyDetail.Plan.MaxSa(_policyDetail))
				{
					Errors.Add(new ValidationError(string.Format("Invalid SA. Min SA:{0}", _policyDetail.Plan.MinSa(_policyDetail)), "Holder"));
					valid = false;
				}
				if (_policyDetail.Sa < _policyDetail.Plan.SaMultipleOf(_policyDetail))
				{
					Errors.Add(new ValidationError(string.Format("SA must be multiple of {0}", _policyDetail.Plan.SaMultipleOf(_policyDetail)), "Holder"));
					valid = false;
				}
			}
			return valid;
		}

		/// <summary>
		/// Sets up the form for one of four plan groups: the annuity group, cancer cover, plans 855
		/// and 863, and all others. The cancer and 855/863 branches leave SaPremiumCaption as it
		/// was. Every branch ends by emptying HolderAge and Sa.
		/// </summary>
		private void EnableDisableFields()
		{
			if (_policyDetail != null && _policyDetail.Plan != null)
			{
				if (_policyDetail.Plan.No == Constants.IMMEDIATE_ANNUITY_PLAN || _policyDetail.Plan.Id == 842 || _policyDetail.Plan.Id == 850 || _policyDetail.Plan.Id == 857 || _policyDetail.Plan.Id == 858)
				{
					IsAgeVisible = true;
					IsCancerOptionVisible = false;
					IsGenderVisible = false;
					SaPremiumCaption = "Premium";
					IsAnnuityOptionVisible = true;
					UpdateAnnuityOption();
					FocussedName = "Age";
				}
				else if (_policyDetail.Plan is ICancerCover)
				{
					IsAgeVisible = true;
					IsCancerOptionVisible = true;
					IsGenderVisible = true;
					UpdateCancerOption();
					FocussedName = "Age";
				}
				else if (_policyDetail.Plan.Id == 855 || _policyDetail.Plan.Id == 863)
				{
					UpdateGenderOptions();
					IsAgeVisible = true;
					IsCancerOptionVisible = false;
					IsGenderVisible = true;
					FocussedName = "Age";
					IsAnnuityOptionVisible = false;
				}
				else
				{
					IsAgeVisible = true;
					IsCancerOptionVisible = false;
					IsGenderVisible = false;
					SaPremiumCaption = "SA";
					IsAnnuityOptionVisible = false;
				}
				HolderAge = string.Empty;
				Sa = string.Empty;
			}
		}

		/// <summary>
		/// Refills the option list from the plan and defaults the policy's option to the first
		/// entry. The bound AnnuityOption selection is not changed here.
		/// </summary>
		private void UpdateAnnuityOption()
		{
			if(_policyDetail.Plan != null && _policyDetail.Plan is IAnnuity)
			{
				var annuityOptions = _policyDetail.Plan.AnnuityOptions;
				_annuityOptions.Clear();
				foreach(var annuityOption in annuityOptions)
				{
					_annuityOptions.Add(new AnnuityOptionRecord
					{
						Id = annuityOption,
						Name = Helper.AnnuityOptionDescripton(annuityOption)
					});
				}
				if(_annuityOptions.Count > 0)
				{
					_policyDetail.AnnuityOption = _annuityOptions[0].Id;
				}
			}
			RaisePropertyChanged(() => AnnuityOptions);
		}

		public ICommand PlanSearchCommand
		{
			get
			{
				// The flag must be set before navigating, so that the returning
				// PlanSelectedMessage is accepted.
				return new MvxCommand(() =>
				{
					_waitingForPlanSearch = true;
					_navigationService.Navigate<PlanSearchViewModel, PlanSearchViewModelParam>(
						new PlanSearchViewModelParam
						{
							Date = _policyDetail.Doc
						});
				});
			}
		}

		public ICommand DoGenerateReportCommand
		{
			get
			{
				return new MvxCommand(() => GenerateReportAsync());
			}
		}

		/// <summary>
		/// The explicit UpdateValues call reruns the plan change even when the chosen number equals
		/// the current one, a case in which the setter does nothing.
		/// </summary>
		private void PlanMessageReceived(PlanSelectedMessage msg)
		{
			if (_waitingForPlanSearch)
			{
				PlanNo = msg.Plan.No;
				UpdateValues(Fields.PlanNo);
				_waitingForPlanSearch = false;
			}
		}

		public void UpdatePolicyDetail()
		{
			if(IsListVisible)
			{
				FocussedName = "List";
			}
			else
			{
				FocussedName = "Plan";
			}
		}

		private string _focussedName;

		public string FocussedName
		{
			get { return _focussedName; }
			set
			{
				_focussedName = value;
				RaisePropertyChanged(() => FocussedName);
			}
		}

		/// <summary>
		/// With limitedValidation set, only the plan, unit-link, holder and nonzero-Sa checks run.
		/// Otherwise the injected PolicyDetail validator's errors are appended as well. All earlier
		/// errors are cleared first.
		/// </summary>
		public void Validate(bool limitedValidation)
		{
			RemoveErrors(Fields.All);
			if (_policyDetail.Plan == null)
			{
				Errors.Add(new ValidationError("Invalid Plan No", "PlanNo"));
			}
			if (_policyDetail.Plan is IUnitLink)
			{
				Errors.Add(new ValidationError("Ready Reckoner not available for unit linked plans", "PlanNo"));
			}
			if (_policyDetail.Holder == null)
			{
				Errors.Add(new ValidationError("Invalid Age", "Holder"));
			}
			if (_policyDetail.Sa == 0)
			{
				Errors.Add(new ValidationError("Invalid Sa", "Sa"));
			}
			if (limitedValidation)
			{
				return;
			}
			var validationResult = _policyDetailValidator.Validate(_policyDetail);
			foreach (var error in validationResult.Errors)
			{
				Errors.Add(error);
			}
		}

		/// <summary>
		/// Does nothing unless both a plan and a holder exist and the cache is empty. The branches
		/// are checked in order, so a survival-benefit plan uses the age lookup even if it also
		/// meets a later test. _totalRecords is set from whichever list results.
		/// </summary>
		private void LoadPremium()
		{
			if (_policyDetail.Plan != null && _policyDetail.Holder != null)
			{
				if (_basicRates == null)
				{
					if(_policyDetail.Plan is ISurvivalBenefitOption)
					{
						_basicRates = _basicPremiumService.BasicPremium(_policyDetail.Plan.Id, _policyDetail.Age);
					}
					else if (_policyDetail.Plan.Id == 863)
					{
						_basicRates = _basicPremiumService.BasicPremium(_policyDetail.Plan.PremiumRateType, _policyDetail.Age, _policyDetail.Holder.Gender);
					}
					else if(_policyDetail.Plan.No == Constants.IMMEDIATE_ANNUITY_PLAN || _policyDetail.Plan.Id == 842 || _policyDetail.Plan.Id == 850 || _policyDetail.Plan.Id == 857 || _policyDetail.Plan.Id == 858)
					{

						// Annuity rates are converted into BasicPremium rows with Ppt 1 and the
						// yearly figure as Rate. For plan 850, term-0 rows are skipped when Doc is
						// on or after the cutoff written in the code.
						_basicAnnuityRates = _basicAnnuityService.BasicAnnuity(_policyDetail.Plan.Id, AnnuityOption.Id, _policyDetail.Age, _policyDetail.JointHolderAge);
						_basicRates = new List<BasicPremium>();
						foreach(var rate in _basicAnnuityRates)
						{
							if (rate.Term == 0 && 
								(_policyDetail.Plan.Id == 850 && _policyDetail.Doc >= new DateTime(2020, 08, 25)))
							{
								continue;
							}
							_basicRates.Add(new BasicPremium
							{
								PlanId = rate.PlanId,
								Age = rate.Age,
								Term = rate.Term,
								Ppt = 1,
								Rate = rate.Yly
							});
						}
					}
					else if (_policyDetail.Plan is ICancerCover)
					{
						LoadCancerCoverBasicRates();	
					}
					else
					{
						_basicRates = _basicPremiumService.BasicPremium(_policyDetail.Plan.PremiumRateType, _policyDetail.Age);
					}
					_totalRecords = _basicRates.Count;
				}
			}
		}

		/// <summary>
		/// A request made while a load is running returns immediately instead of waiting or
		/// queueing. The flag is reset in finally, so a failed load does not block later ones.
		/// </summary>
		private async Task LoadPremiumAsync()
		{
			if (_isPremiumLoading)
			{
				return;
			}
			try
			{
				_isPremiumLoading = true;
				if (_policyDetail.Plan != null && _policyDetail.Holder != null)
				{
					await Task.Factory.StartNew(
						() =>
						{
							LoadPremium();
						});
				}
			}
			finally
			{
				_isPremiumLoading = false;
			}
		}

		/// <summary>
		/// Adds a rider detail for every auto-add rider that is available to the holder on the Doc.
		/// Its term and ppt come from the rider, and its Sa comes from MaxAmount.
		/// </summary>
		private void AddDefaultRider()
		{
			foreach (var riderApplicable in _policyDetail.Plan.Riders)
			{
				if (riderApplicable.AutoAdd)
				{
					if (riderApplicable.Rider.IsAvailable(_policyDetail, _policyDetail.Holder, _policyDetail.Doc))
					{
						_policyDetail.AddRiderDetail(new RiderDetail
						{
							Rider = riderApplicable.Rider,
							Member = _policyDetail.Holder,
							Term = riderApplicable.Rider.Term(_policyDetail, _policyDetail.Holder, _policyDetail.Doc),
							Ppt = riderApplicable.Rider.Ppt(_policyDetail, _policyDetail.Holder, _policyDetail.Doc),
							Sa = riderApplicable.Rider.MaxAmount(_policyDetail, null)
						});
					}
				}
			}
		}

		/// <summary>
		/// Resets the inputs through their setters, so the usual change handlers run, then restores
		/// the default visibility and caption. Initialize runs last so that the policy starts
		/// empty.
		/// </summary>
		public override void Refresh()
		{
			IsBusy = true;
			try
			{
				Errors.Clear();
				_basicRates = null;
				Items.Clear();
				PlanNo = string.Empty;
				PlanName = string.Empty;
				HolderAge = string.Empty;
				Sa = string.Empty;
				IsAnnuityOptionVisible = false;
				IsCancerOptionVisible = false;
				IsGenderVisible = false;
				IsAgeVisible = true;
				SaPremiumCaption = "SA";
				FocussedName = "PlanNo";
				Initialize();
			}
			finally
			{
				IsBusy = false;
			}
		}

		private bool _msaRequired;

		public bool MsaRequired
		{
			get
			{
				return _msaRequired;
			}
		}

		/// <summary>
		/// True when any of the plan's required fields is Msa. GenerateReportAsync reads this flag
		/// to decide whether the entered amount needs the MSA conversion.
		/// </summary>
		private bool UpdateMsaRequired()
		{
			_msaRequired = false;
			if(_policyDetail.Plan != null)
			{
				foreach(var field in _policyDetail.Plan.RequiredFields)
				{
					if(field.Field == Field.Msa)
					{
						_msaRequired = true;
					}
				}
			}
			return _msaRequired;
		}

		private bool _survivalBenefitOptionRequired;

		public bool SurvivalBenefitOptionRequired
		{
			get
			{
				return _survivalBenefitOptionRequired;

			}
			set
			{
				_survivalBenefitOptionRequired = value;
				RaisePropertyChanged(() => SurvivalBenefitOptionRequired);
			}
		}

		private SurvivalBenefitOptionRecord  _survivalBenefitOption;

		public SurvivalBenefitOptionRecord  SurvivalBenefitOption
		{
			get
			{
				return _survivalBenefitOption;
			}
			set
			{
				if(_survivalBenefitOption != value)
				{
					_survivalBenefitOption = value;
					UpdateValues(Fields.SurvivalBenefitOption);
					RaisePropertyChanged(() => this.SurvivalBenefitOption);
				}
			}
		}

		private ObservableCollection<SurvivalBenefitOptionRecord> _survivalBenefitOptions = new ObservableCollection<SurvivalBenefitOptionRecord>();

		public ObservableCollection<SurvivalBenefitOptionRecord> SurvivalBenefitOptions
		{
			get { return _survivalBenefitOptions ?? new ObservableCollection<SurvivalBenefitOptionRecord>(); }
			set
			{
				_survivalBenefitOptions = value;
				RaisePropertyChanged(() => SurvivalBenefitOptions);
			}
		}

		/// <summary>
		/// Storing the new option clears the cached rates, because the rate lookup depends on the
		/// plan and age. The rows already shown are left in place.
		/// </summary>
		private void SurvivalBenefitOptionChange()
		{
			if (_survivalBenefitOption != null)
			{
				_policyDetail.SurvivalBenefitOption = _survivalBenefitOption.Id;
				_basicRates = null;
				if (_policyDetail.Plan != null)
				{
					LoadPremiumAsync();
				}
			}
		}

		/// <summary>
		/// For survival-benefit plans, the policy gets the plan's default option and the list is
		/// rebuilt. The matching entry is selected through the SurvivalBenefitOption setter, which
		/// in turn runs SurvivalBenefitOptionChange. Other plans get an empty list and the required
		/// flag cleared.
		/// </summary>
		private void UpdateSurvivalBenefitOption()
		{
			if (_policyDetail.Plan != null)
			{
				if(_policyDetail.Plan is ISurvivalBenefitOption)
				{
					SurvivalBenefitOptionRequired = true;
					var survivalBenefitOptions = ((ISurvivalBenefitOption)_policyDetail.Plan).SurvivalBenefitOptions(_policyDetail);
					_policyDetail.SurvivalBenefitOption = ((ISurvivalBenefitOption)_policyDetail.Plan).DefaultSurvivalBenefitOption(_policyDetail);
					_survivalBenefitOptions.Clear();
					foreach(var survivalBenefitOption in survivalBenefitOptions)
					{
						_survivalBenefitOptions.Add(new SurvivalBenefitOptionRecord
						{
							Id = survivalBenefitOption.Id,
							Name = survivalBenefitOption.Name
						});
						if(survivalBenefitOption.Id == ((ISurvivalBenefitOption)_policyDetail.Plan).DefaultSurvivalBenefitOption(_policyDetail))
						{
							this.SurvivalBenefitOption = new SurvivalBenefitOptionRecord
							{
								Id = survivalBenefitOption.Id,
								Name = survivalBenefitOption.Name
							};
						}
					}
				}
				else
				{
					_survivalBenefitOptions.Clear();
					SurvivalBenefitOptionRequired = false;
				}
				RaisePropertyChanged(() => this.SurvivalBenefitOption);
				RaisePropertyChanged(() => SurvivalBenefitOptions);
			}
		}
		/// <summary>
		/// Refills the cancer options, defaults the policy's option to the first entry, then
		/// rebuilds the gender list for the same plan.
		/// </summary>
		private void UpdateCancerOption()
		{
			if(_policyDetail.Plan != null && _policyDetail.Plan is ICancerCover)
			{
				var cancerCoverOptions = ((ICancerCover)_policyDetail.Plan).CancerCoverOptions();
				_cancerOptions.Clear();
				foreach (var cancerCoverOption in cancerCoverOptions)
				{
					_cancerOptions.Add(new CancerOptionRecord
					{
						Id = cancerCoverOption,
						Name = Helper.CancerOptionDescripton(cancerCoverOption)
					});
				}
				if (_cancerOptions.Count > 0)
				{
					_policyDetail.CancerCoverOption = _cancerOptions[0].Id;
				}
				UpdateGenderOptions();
			}
			RaisePropertyChanged(() => CancerOptions);
		}

		/// <summary>
		/// Builds one rate row per plan term, using the first allowed ppt for that term and
		/// PremiumRate evaluated at DateTime.Now. It works on the object returned by Copy(false)
		/// rather than on _policyDetail.
		/// </summary>
		private void LoadCancerCoverBasicRates()
		{
			_basicRates = new List<BasicPremium>();
			var terms = _policyDetail.Plan.Term(_policyDetail);
			var policyDetail = _policyDetail.Copy(false);
			foreach (var term in terms)
			{
				policyDetail.Term = term;
				var ppts = policyDetail.Plan.Ppt(policyDetail);
				if (ppts.Count > 0)
				{
					policyDetail.Ppt = ppts[0];
				}
				var rate = policyDetail.Plan.PremiumRate(policyDetail, DateTime.Now);
				_basicRates.Add(new BasicPremium
				{
					PlanId = policyDetail.Plan.Id,
					Term = term,
					Ppt = policyDetail.Ppt,
					Age = policyDetail.Age,
					Rate = rate
				});
			}
		}

		/// <summary>
		/// Lists Male and/or Female according to the plan's flags. The selected GenderOption is not
		/// set here.
		/// </summary>
		private void UpdateGenderOptions()
		{
			if (_policyDetail.Plan != null)
			{
				_genders.Clear();
				if (_policyDetail.Plan.MaleAllowed)
				{
					_genders.Add(new GenderRecord
					{
						Id = Gender.Male,
						Name = "Male"
					});
				}
				if (_policyDetail.Plan.FemaleAllowed)
				{
					_genders.Add(new GenderRecord
					{
						Id = Gender.Female,
						Name = "Female"
					});
				}
			}
			RaisePropertyChanged(() => Genders);
		}
	}
}
