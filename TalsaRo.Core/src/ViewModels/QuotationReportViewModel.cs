/*
 * Builds the data for a multi-section insurance presentation report from a comma-separated list of
 * policy detail ids. Prepare, or InitForCombination for combination data, loads the policy details
 * first. The cash-flow table is computed next, and the summary totals, maturity breakup, medical,
 * commission, yield, premium, annuity and paid-up sections are then derived from the shared
 * _policyDetails and _cashFlowRecords. In the Prepare path the stages run in a fixed order on
 * background tasks, each group in its own try block with its own busy flag and error toast.
 * Progress arrives as messenger messages, and the results can be shared as a short text summary or
 * opened per policy in the premium calculator.
 */
using Acr.UserDialogs;
using SQLite;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Helpers;
using static TalsaRo.Core.Helpers.Xirr;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using TalsaRo.Core.Helpers.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Text;
using System.Threading.Tasks;
using MvvmCross.Plugin.Share;
using Environment = System.Environment;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// State is held in backing fields, each exposed through a property that raises change
    /// notification. The Prepare* methods sometimes write the fields directly and then raise the
    /// notifications themselves in a batch.
    /// </summary>
    public class QuotationReportViewModel : BaseViewModel<QuotationReportParam>, IReportViewModel
    {
        /// <summary>
        /// Token returned by the messenger subscription in the constructor. Keeping it in a field
        /// keeps the CashFlowProgressMessage subscription in place for as long as this view model
        /// lives.
        /// </summary>
        private MvxSubscriptionToken _mvxProgressMessage;
        /// <summary>
        /// Loaded once in the constructor. UpdateEarlyDeathTerm overwrites its three Scenario
        /// values in memory, and those values drive the early-death, cancer-cover and
        /// permanent-disability tables and their headings.
        /// </summary>
        private QuotationSetting _quotationSetting;
        private CombinationSetting _combinationSetting;
        private ICombinationService _combinationService;
        private IQuotationService _quotationService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Decides which service resolves each policy detail id in PopulatePolicyDetails. Only the
        /// non-combination path reads the quotation number and date.
        /// </summary>
        private DataEntryType _dataEntryType;
        private IQuotationSettingService _quotationSettingService;
        private ICombinationSettingService _combinationSettingService;
        private GeneralSetting _generalSetting;
        /// <summary>
        /// Parsed from the caller's text with decimal.Parse and handed to CashFlow.DocWise when the
        /// cash-flow table is built.
        /// </summary>
        private decimal _incomeTaxRate;
        private int _no;
        private DateTime _date;
        private bool _enableEmail;
        private string _emailId;
        /// <summary>
        /// Formatted once at construction from Entities.Setting.RegName, so a later change to that
        /// name does not alter an existing subject.
        /// </summary>
        private string _emailSubject = string.Format("LIC Presentation - [{0}]", Entities.Setting.RegName);
        private string _emailMessage;
        private string _destinationDirectory = string.Empty;
        /// <summary>
        /// Default file name. PopulatePolicyDetails replaces it with one carrying the quotation
        /// number when a quotation is found.
        /// </summary>
        private string _destinationFileName = "Presentation.pdf";
        private ObservableCollection<ReportRecord> _reports;
        private ObservableCollection<PolicyDetail> _policyDetails = new ObservableCollection<PolicyDetail>();
        private bool _isBusy;
        private bool _isBusyInMaturity;
        private bool _isBusyInHealth;
        private bool _isBusyInEarlyDeath;
        private bool _isBusyInPermanentDisability;
        private bool _isBusyInUnitLink;
        /// <summary>
        /// Holder of the first policy detail in the id list, exposed read-only through Holder.
        /// </summary>
        private Member _holder;
        /// <summary>
        /// Cover-page totals are summed across all loaded policy details in PopulatePolicyDetails
        /// and reset to zero at the start of each population.
        /// </summary>
        private decimal _coverPageTotalPremium;
        private decimal _coverPageTotalServiceTax;
        private long _coverPageTotalSa;
        private long _coverPageTotalAccidentSa;
        private long _coverPageTotalMaturityAmount;
        private ObservableCollection<CashFlowRecord> _cashFlowRecords = new ObservableCollection<CashFlowRecord>();
        /// <summary>
        /// The risk-cover range and lifetime totals are computed from the cash-flow rows by
        /// UpdateSummary, as int or long sums of the per-row values.
        /// </summary>
        private long _minNormalRiskCover;
        private long _maxNormalRiskCover;
        private long _minAccidentRiskCover;
        private long _maxAccidentRiskCover;
        private int _totalPremium;
        private int _totalServiceTax;
        private int _totalTaxSaved;
        private long _totalMaturityAmount;
        private long _totalCashInHand;
        private bool _enableChildAge;
        /// <summary>
        /// Filled by PrepareMaturityBreakup only when the MaturityBreakup setting is on; otherwise
        /// it stays null.
        /// </summary>
        private IList<MaturityBreakupRecord> _maturityBreakups;
        private QuotationReportSettingViewModel _quotationReportSettingViewModel;
        private bool _cashFlowVisible;
        private int _cashFlowProgress;
        private int _healthPlanProgress;
        private int _earlyDeathProgress;
        /// <summary>
        /// HealthSuc and NonHealthSuc come from the Suc of the matching medical result. Each
        /// Visible flag is true only when its value is above zero.
        /// </summary>
        private decimal _healthSuc;
        private bool _healthSucVisible;
        private decimal _nonHealthSuc;
        private bool _nonHealthSucVisible;
        private decimal _cdaSuc;
        private bool _cdaSucVisible;
        private string _medicalReportOthers = "";
        private string _medicalReportSpecial = "";
        private string _medicalReportProfessional = "";
        private string _medicalReportHealth = "";
        /// <summary>
        /// _medicalReports holds the heading/report rows built by PrepareMedical, and
        /// _newMedicalReports holds the raw results. Both are cleared and refilled in place rather
        /// than replaced.
        /// </summary>
        private IList<MedicalReportRecord> _medicalReports = new List<MedicalReportRecord>();
        private IList<MedicalResultDto> _newMedicalReports = new List<MedicalResultDto>();
        /// <summary>
        /// Created lazily by their property getters, so reading Commissions, OtherPremiums or
        /// OtherAnnuityOptions never returns null.
        /// </summary>
        private ObservableCollection<QuotationReportCommissionRecord> _commissions;
        private ObservableCollection<QuotationReportOtherPremiumRecord> _otherPremiums;
        private ObservableCollection<QuotationReportAnnuityOptionRecord> _otherAnnuityOptions;
        private decimal _firstYearCommission;
        private decimal _secondYearCommission;
        private decimal _subsequentYearCommission;
        private decimal _bonusCommission;
        private decimal _totalCommissionWithBonus;
        private decimal _yieldAsPerPremiumPaid;
        private decimal _yieldAsPerNetPremium;
        private decimal _otherPremiumYlyTotal;
        private decimal _otherPremiumDailyTotal;
        private decimal _otherPremiumHlyTotal;
        private decimal _otherPremiumQlyTotal;
        private decimal _otherPremiumMlyEcsTotal;
        private decimal _otherPremiumSingleTotal;
        /// <summary>
        /// Distinct members across all health plans, rebuilt by PopulatePolicyDetails. The member
        /// currently selected for the benefit table is kept in _healthPlanMember.
        /// </summary>
        private ObservableCollection<Member> _healthPlanMembers = new ObservableCollection<Member>();
        private decimal _totalScenario1Premium;
        private decimal _totalScenario1Return;
        private decimal _totalScenario2Premium;
        private decimal _totalScenario2Return;
        private decimal _totalScenario3Premium;
        private decimal _totalScenario3Return;
        private decimal _permanentDisabilityTotalPremium;
        private decimal _permanentDisabilityTotalReturn;

        /// <summary>
        /// Member whose health-plan benefit table is shown. Changing it through the property
        /// rebuilds HealthPlanBenefitItems.
        /// </summary>
        private Member _healthPlanMember;
        private ObservableCollection<HealthPlanBenefitRecord> _healthPlanBenefitItems = new ObservableCollection<HealthPlanBenefitRecord>();
        private ObservableCollection<EarlyDeathBenefitRecord> _earlyDeathBenefitItems = new ObservableCollection<EarlyDeathBenefitRecord>();
        private ObservableCollection<PermanentDisabilityRecord> _permanentDisabilityItems = new ObservableCollection<PermanentDisabilityRecord>();
        private ObservableCollection<UnitLinkSummaryRecord> _unitLinkSummaryItems = new ObservableCollection<UnitLinkSummaryRecord>();
        private ObservableCollection<UnitLinkExpenseRecord> _unitLinkExpenseItems = new ObservableCollection<UnitLinkExpenseRecord>();
        private ObservableCollection<EarlyDeathBenefitRecord> _cancerCoverBenefitItems = new ObservableCollection<EarlyDeathBenefitRecord>();
        private ObservableCollection<JeevanUmangReportRecord> _jeevanUmangReportItems = new ObservableCollection<JeevanUmangReportRecord>();

        /// <summary>
        /// Loads the combination, quotation and general settings once through each service's
        /// FindById, so a later settings change is only seen by a new view model.
        /// DestinationDirectory starts at the configured PDF directory.
        /// </summary>
        public QuotationReportViewModel(IQuotationService quotationService,
            IQuotationSettingService quotationSettingService,
            ICombinationService combinationService,
            ICombinationSettingService combinationSettingService,
            IGeneralSettingService generalSettingService,
            IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;

            // Messages arrive from CashFlow, HealthPlanBenefit and EarlyDeath while those run on
            // background tasks. ShowProgressMessage routes each one by its sender type.
            _mvxProgressMessage = Messenger.Subscribe<CashFlowProgressMessage>(msg => ShowProgressMessage(msg));

            _combinationService = combinationService;
            _combinationSettingService = combinationSettingService;
            _combinationSetting = _combinationSettingService.FindById();
            _quotationSettingService = quotationSettingService;
            _quotationService = quotationService;
            _quotationSetting = _quotationSettingService.FindById();
            _generalSetting = generalSettingService.FindById();
            DestinationDirectory = _generalSetting.PdfDirectory;
        }

        /// <summary>
        /// Entry point for navigation with a QuotationReportParam. The order matters: policy
        /// details must be loaded before UpdateEarlyDeathTerm reads their terms, and the tax rate
        /// must be set before the cash flow uses it.
        /// </summary>
        public override void Prepare(QuotationReportParam param)
        {
            base.Prepare();
            _dataEntryType = param.DataEntryType;

            // An empty or whitespace Ids leaves _policyDetails empty. The later stages then work
            // on no policies, and UpdateEarlyDeathTerm falls back to a maximum term of 1.
            if (!string.IsNullOrWhiteSpace(param.Ids)) PopulatePolicyDetails(param.Ids);
            UpdateEarlyDeathTerm();

            // decimal.Parse uses the current culture and throws on null or non-numeric text, so
            // the caller must pass a plain number string such as "30".
            _incomeTaxRate = decimal.Parse(param.IncomeTax);

            // The returned task is not awaited, so Prepare returns at once while the report
            // sections are built in the background. The IsBusy* flags tell the view which sections
            // are still pending.
            PrepareCashFlowAsync();
        }

        /// <summary>
        /// Synchronous alternative to Prepare for combination data. It builds the cash flow and the
        /// other reports on the calling thread and adds child ages to the cash-flow rows when the
        /// combination has a child. It does not run the health, cancer-cover, unit-link,
        /// early-death or permanent-disability stages, and it does not recompute the scenario
        /// years.
        /// </summary>
        public void InitForCombination(string id, string policyDetailIds, 
            string incometaxrate, 
            DataEntryType dataentrytype)
        {
            _dataEntryType = dataentrytype;

            if (!string.IsNullOrWhiteSpace(policyDetailIds)) PopulatePolicyDetails(policyDetailIds);

            _incomeTaxRate = decimal.Parse(incometaxrate);
            // Must run before the child-age loop, because that loop writes into the rows that
            // CashFlowRecords holds after this call.
            PrepareCashFlow();
            var combination = _combinationService.FindById(id);
            if (combination != null)
            {
                // Age of the first child member at the combination's Doc. A result above -1 is
                // taken as a child being present.
                var childAge = combination.CombinationPlan.MemberAge(combination, combination.Doc, MemberType.Child, 1);
                if (childAge > -1)
                {
                    EnableChildAge = childAge > -1;
                    foreach (var item in CashFlowRecords)
                    {
                        // Each row gets the child's age on that row's Date, so the age column
                        // advances with the cash-flow years.
                        item.ChildAge = combination.CombinationPlan.MemberAge(combination, item.Date, MemberType.Child, 1);
                    }
                }

            }

            PrepareOtherReports();
        }
        #region Properties

        public int No
        {
            get { return _no; }
            set
            {
                _no = value;
                RaisePropertyChanged(() => No);
            }
        }

        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        public bool EnableEmail
        {
            get { return _enableEmail; }
            set
            {
                _enableEmail = value;
                RaisePropertyChanged(() => EnableEmail);
            }
        }

        public string EmailId
        {
            get { return _emailId; }
            set
            {
                _emailId = value;
                RaisePropertyChanged(() => EmailId);
            }
        }

        public string EmailSubject
        {
            get { return _emailSubject; }
            set
            {
                _emailSubject = value;
                RaisePropertyChanged(() => EmailSubject);
            }
        }

        public string EmailMessage
        {
            get { return _emailMessage; }
            set
            {
                _emailMessage = value;
                RaisePropertyChanged(() => EmailMessage);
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

        public ObservableCollection<ReportRecord> Reports
        {
            get { return _reports; }
            set
            {
                _reports = value;
                RaisePropertyChanged(() => Reports);
            }
        }

        /// <summary>
        /// Covers only the cash-flow stage. The other sections have their own IsBusyIn* flags, so
        /// the view can show each one as pending separately.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public bool IsBusyInMaturity
        {
            get { return _isBusyInMaturity; }
            set
            {
                _isBusyInMaturity = value;
                RaisePropertyChanged(() => IsBusyInMaturity);
            }
        }

        public bool IsBusyInHealth
        {
            get { return _isBusyInHealth; }
            set
            {
                _isBusyInHealth = value;
                RaisePropertyChanged(() => IsBusyInHealth);
            }
        }

        public bool IsBusyInEarlyDeath
        {
            get { return _isBusyInEarlyDeath; }
            set
            {
                _isBusyInEarlyDeath = value;
                RaisePropertyChanged(() => IsBusyInEarlyDeath);
            }
        }

        public bool IsBusyInPermanentDisability
        {
            get { return _isBusyInPermanentDisability; }
            set
            {
                _isBusyInPermanentDisability = value;
                RaisePropertyChanged(() => IsBusyInPermanentDisability);
            }
        }

        public bool IsBusyInUnitLink
        {
            get { return _isBusyInUnitLink; }
            set
            {
                _isBusyInUnitLink = value;
                RaisePropertyChanged(() => IsBusyInUnitLink);
            }
        }

        /// <summary>
        /// Read-only; set only by PopulatePolicyDetails from the first policy detail.
        /// </summary>
        public Member Holder
        {
            get { return _holder; }
        }

        public decimal CoverPageTotalPremium
        {
            get { return _coverPageTotalPremium; }
            set
            {
                _coverPageTotalPremium = value;
                RaisePropertyChanged(() => CoverPageTotalPremium);
            }
        }

        public decimal CoverPageTotalServiceTax
        {
            get { return _coverPageTotalServiceTax; }
            set
            {
                _coverPageTotalServiceTax = value;
                RaisePropertyChanged(() => CoverPageTotalServiceTax);
            }
        }

        /// <summary>
        /// Derived on every read from the two cover-page fields. For example, a premium of 10000
        /// with service tax of 450 gives 10450.
        /// </summary>
        public decimal CoverPageTotalNetPremium
        {
            get { return _coverPageTotalPremium + _coverPageTotalServiceTax; }
        }

        public long CoverPageTotalSa
        {
            get { return _coverPageTotalSa; }
            set
            {
                _coverPageTotalSa = value;
                RaisePropertyChanged(() => CoverPageTotalSa);
            }
        }

        public long CoverPageTotalAccidentSa
        {
            get { return _coverPageTotalAccidentSa; }
            set
            {
                _coverPageTotalAccidentSa = value;
                RaisePropertyChanged(() => CoverPageTotalAccidentSa);
            }
        }

        public long CoverPageTotalMaturityAmount
        {
            get { return _coverPageTotalMaturityAmount; }
            set
            {
                _coverPageTotalMaturityAmount = value;
                RaisePropertyChanged(() => CoverPageTotalMaturityAmount);
            }
        }

        public long MinNormalRiskCover
        {
            get { return _minNormalRiskCover; }
            set
            {
                _minNormalRiskCover = value;
                RaisePropertyChanged(() => MinNormalRiskCover);
            }
        }

        public long MaxNormalRiskCover
        {
            get { return _maxNormalRiskCover; }
            set
            {
                _maxNormalRiskCover = value;
                RaisePropertyChanged(() => MaxNormalRiskCover);
            }
        }

        public long MinAccidentRiskCover
        {
            get { return _minAccidentRiskCover; }
            set
            {
                _minAccidentRiskCover = value;
                RaisePropertyChanged(() => MinAccidentRiskCover);
            }
        }

        public long MaxAccidentRiskCover
        {
            get { return _maxAccidentRiskCover; }
            set
            {
                _maxAccidentRiskCover = value;
                RaisePropertyChanged(() => MaxAccidentRiskCover);
            }
        }

        public int TotalPremium
        {
            get { return _totalPremium; }
            set
            {
                _totalPremium = value;
                RaisePropertyChanged(() => TotalPremium);
            }
        }

        public int TotalServiceTax
        {
            get { return _totalServiceTax; }
            set
            {
                _totalServiceTax = value;
                RaisePropertyChanged(() => TotalServiceTax);
            }
        }

        public int TotalTaxSaved
        {
            get { return _totalTaxSaved; }
            set
            {
                _totalTaxSaved = value;
                RaisePropertyChanged(() => TotalTaxSaved);
            }
        }

        public long TotalMaturityAmount
        {
            get { return _totalMaturityAmount; }
            set
            {
                _totalMaturityAmount = value;
                RaisePropertyChanged(() => TotalMaturityAmount);
            }
        }

        public long TotalCashInHand
        {
            get { return _totalCashInHand; }
            set
            {
                _totalCashInHand = value;
                RaisePropertyChanged(() => TotalCashInHand);
            }
        }

        public bool EnableChildAge
        {
            get { return _enableChildAge; }
            set
            {
                _enableChildAge = value;
                RaisePropertyChanged(() => EnableChildAge);
            }
        }

        /// <summary>
        /// Scenario values are year offsets from UpdateEarlyDeathTerm and are shown one-based. For
        /// example, a Scenario1 of 5 gives "During 6th Year".
        /// </summary>
        public string EarlyDeathScenario1Heading
        {
            get { return $"During {_quotationSetting.Scenario1 + 1}th Year"; }
        }

        public string EarlyDeathScenario2Heading
        {
            get { return $"During {_quotationSetting.Scenario2 + 1}th Year"; }
        }

        public string EarlyDeathScenario3Heading
        {
            get { return $"During {_quotationSetting.Scenario3 + 1}th Year"; }
        }

        /// <summary>
        /// Uses Scenario1, the same single scenario that PreparePermanentDisabilityBenefit passes
        /// to PermanentDisabilityBenefit.
        /// </summary>
        public string PermanentDisabilityHeading
        {
            get { return $"Permanent Disability After Accident During {_quotationSetting.Scenario1 + 1}th Year"; }
        }

        /// <summary>
        /// Most code works on the _policyDetails field directly. PopulatePolicyDetails clears and
        /// refills that collection rather than replacing it.
        /// </summary>
        public ObservableCollection<PolicyDetail> PolicyDetails
        {
            get { return _policyDetails; }
            set
            {
                _policyDetails = value;
                RaisePropertyChanged(() => PolicyDetails);
            }
        }

        /// <summary>
        /// Replaced wholesale by PrepareCashFlow. InitForCombination then changes the ChildAge of
        /// rows inside it.
        /// </summary>
        public ObservableCollection<CashFlowRecord> CashFlowRecords
        {
            get { return _cashFlowRecords; }
            set
            {
                _cashFlowRecords = value;

                RaisePropertyChanged(() => CashFlowRecords);
            }
        }

        public IList<MaturityBreakupRecord> MaturityBreakups
        {
            get { return _maturityBreakups; }
            set
            {
                _maturityBreakups = value;
                RaisePropertyChanged(() => MaturityBreakups);
            }
        }
        public QuotationReportSettingViewModel QuotationReportSettingViewModel
        {
            get { return _quotationReportSettingViewModel; }
            set
            {
                _quotationReportSettingViewModel = value;
                RaisePropertyChanged(() => QuotationReportSettingViewModel);
            }
        }

        /// <summary>
        /// Rebuilds _policyDetails and the dependent cover-page totals from a comma-separated id
        /// list; for example, "a,b" loads two details in that order. The ids are not trimmed. A
        /// lookup that returns null stops the method with a NullReferenceException at the first
        /// member access.
        /// </summary>
        private void PopulatePolicyDetails(string ids)
        {
            var policyDetailIds = ids.Split(',');

            // Clearing the collections in place keeps view bindings to PolicyDetails and
            // HealthPlanMembers attached. Zeroing the totals keeps repeated calls from adding onto
            // the old sums.
            _policyDetails.Clear();
            HealthPlanMembers.Clear();
            _coverPageTotalPremium = 0;
            _coverPageTotalServiceTax = 0;
            _coverPageTotalSa = 0;
            _coverPageTotalAccidentSa = 0;
            _coverPageTotalMaturityAmount = 0;
            var count = 0;
            foreach (var policyDetailId in policyDetailIds)
            {
                count++;
                PolicyDetail policyDetail = null;
                if (_dataEntryType == DataEntryType.Combination)
                {
                    policyDetail = _combinationService.FindPolicyDetailById(policyDetailId);
                }
                else
                {
                    policyDetail = _quotationService.FindPolicyDetailById(policyDetailId);

                    // Only the first id's quotation supplies No and Date; for example, No 42 gives
                    // the file name Presentation42.pdf. In combination mode these keep their
                    // earlier values.
                    if (count == 1)
                    {
                        var quotation = _quotationService.FindByDetailId(policyDetailId);
                        if (quotation != null)
                        {
                            No = quotation.No;
                            Date = quotation.Date;
                            DestinationFileName = $"Presentation{No}.pdf";
                        }
                    }
                }

                var maturityAmount = policyDetail.MaturityAmount;
                _policyDetails.Add(policyDetail);
                // The holder of the first policy represents the whole presentation.
                if (count == 1)
                {
                    _holder = policyDetail.Holder;
                }

                _coverPageTotalPremium += policyDetail.Premium;
                _coverPageTotalServiceTax += policyDetail.ServiceTax;
                _coverPageTotalSa += policyDetail.Sa;
                _coverPageTotalAccidentSa += policyDetail.AccidentSa;
                _coverPageTotalMaturityAmount += policyDetail.MaturityAmount;

                // Called on every iteration, but the text depends only on RegName, so it comes out
                // the same each time.
                EmailMessage = GetEmailMessage();

                // Only health plans contribute members. Each member is added once, compared with
                // ==, so a member shared by two health plans appears once in the picker.
                if (policyDetail.Plan is IHealth)
                {
                    foreach (var policyMember in policyDetail.Members)
                    {
                        var found = false;
                        foreach (var item in HealthPlanMembers)
                        {
                            if (item == policyMember.Member)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found) HealthPlanMembers.Add(policyMember.Member);
                    }
                }

                // Raised inside the loop, so it fires once per loaded policy detail.
                RaisePropertyChanged(() => HealthPlanMembers);
            }
        }
        public bool CashFlowVisible
        {
            get { return _cashFlowVisible; }
            set
            {
                _cashFlowVisible = value;
                RaisePropertyChanged(() => CashFlowVisible);
            }
        }

        /// <summary>
        /// Set by ShowProgressMessage from messages sent while CashFlow is running.
        /// </summary>
        public int CashFlowProgress
        {
            get { return _cashFlowProgress; }
            set
            {
                _cashFlowProgress = value;
                RaisePropertyChanged(() => CashFlowProgress);
            }
        }

        public int HealthPlanProgress
        {
            get { return _healthPlanProgress; }
            set
            {
                _healthPlanProgress = value;
                RaisePropertyChanged(() => HealthPlanProgress);
            }
        }

        public int EarlyDeathProgress
        {
            get { return _earlyDeathProgress; }
            set
            {
                _earlyDeathProgress = value;
                RaisePropertyChanged(() => EarlyDeathProgress);
            }
        }
        public decimal HealthSuc
        {
            get { return _healthSuc; }
            set
            {
                _healthSuc = value;
                RaisePropertyChanged(() => HealthSuc);
            }
        }

        public bool HealthSucVisible
        {
            get { return _healthSucVisible; }
            set
            {
                _healthSucVisible = value;
                RaisePropertyChanged(() => HealthSucVisible);
            }
        }

        public decimal NonHealthSuc
        {
            get { return _nonHealthSuc; }
            set
            {
                _nonHealthSuc = value;
                RaisePropertyChanged(() => NonHealthSuc);
            }
        }

        public bool NonHealthSucVisible
        {
            get { return _nonHealthSucVisible; }
            set
            {
                _nonHealthSucVisible = value;
                RaisePropertyChanged(() => NonHealthSucVisible);
            }
        }

        public decimal CdaSuc
        {
            get { return _cdaSuc; }
            set
            {
                _cdaSuc = value;
                RaisePropertyChanged(() => CdaSuc);
            }
        }

        public bool CdaSucVisible
        {
            get { return _cdaSucVisible; }
            set
            {
                _cdaSucVisible = value;
                RaisePropertyChanged(() => CdaSucVisible);
            }
        }

        public string MedicalReportOthers
        {
            get { return _medicalReportOthers; }
        }
        public string MedicalReportSpecial
        {
            get { return _medicalReportSpecial; }
        }

        public string MedicalReportProfessional
        {
            get { return _medicalReportProfessional; }
        }

        public string MedicalReportHealth
        {
            get { return _medicalReportHealth; }
        }

        /// <summary>
        /// When the field is null, the getter returns a fresh empty list without storing it, so
        /// items added to that returned list are not kept. Assign through the setter instead.
        /// </summary>
        public IList<MedicalReportRecord> MedicalReports
        {
            get { return _medicalReports ?? new List<MedicalReportRecord>(); }
            set
            {
                _medicalReports = value;
                RaisePropertyChanged(() => MedicalReports);
            }
        }

        public IList<MedicalResultDto> NewMedicalReports
        {
            get { return _newMedicalReports ?? new List<MedicalResultDto>(); }
            set
            {
                _newMedicalReports = value;
                RaisePropertyChanged(() => NewMedicalReports);
            }
        }

        /// <summary>
        /// Unlike the list getters above, this getter stores the collection it creates, so later
        /// reads return the same instance.
        /// </summary>
        public ObservableCollection<QuotationReportCommissionRecord> Commissions
        {
            get { return _commissions ?? (_commissions = new ObservableCollection<QuotationReportCommissionRecord>()); }
            set
            {
                _commissions = value;
                RaisePropertyChanged(() => Commissions);
            }
        }

        public ObservableCollection<QuotationReportOtherPremiumRecord> OtherPremiums
        {
            get { return _otherPremiums ?? (_otherPremiums = new ObservableCollection<QuotationReportOtherPremiumRecord>()); }
            set
            {
                _otherPremiums = value;
                RaisePropertyChanged(() => OtherPremiums);
            }
        }

        public ObservableCollection<QuotationReportAnnuityOptionRecord> OtherAnnuityOptions
        {
            get { return _otherAnnuityOptions ?? (_otherAnnuityOptions = new ObservableCollection<QuotationReportAnnuityOptionRecord>()); }
            set
            {
                _otherAnnuityOptions = value;
                RaisePropertyChanged(() => OtherAnnuityOptions);
            }
        }
        public decimal FirstYearCommission
        {
            get { return _firstYearCommission; }
            set
            {
                _firstYearCommission = value;
                RaisePropertyChanged(() => FirstYearCommission);
            }
        }

        public decimal SecondYearCommission
        {
            get { return _secondYearCommission; }
            set
            {
                _secondYearCommission = value;
                RaisePropertyChanged(() => SecondYearCommission);
            }
        }

        public decimal SubsequentYearCommission
        {
            get { return _subsequentYearCommission; }
            set
            {
                _subsequentYearCommission = value;
                RaisePropertyChanged(() => SubsequentYearCommission);
            }
        }

        public decimal BonusCommission
        {
            get { return _bonusCommission; }
            set
            {
                _bonusCommission = value;
                RaisePropertyChanged(() => BonusCommission);
            }
        }

        public decimal TotalCommissionWithBonus
        {
            get { return _totalCommissionWithBonus; }
            set
            {
                _totalCommissionWithBonus = value;
                RaisePropertyChanged(() => TotalCommissionWithBonus);
            }
        }

        /// <summary>
        /// Mirrors the Yield setting, which also decides whether PrepareOtherReports runs
        /// PrepareYield.
        /// </summary>
        public bool ShowYield => _quotationSetting.Yield;

        /// <summary>
        /// Plain accessor over the same setting object that UpdateEarlyDeathTerm changes and the
        /// scenario methods read.
        /// </summary>
        public QuotationSetting QuotationSetting
        {
            get { return _quotationSetting; }
            set { _quotationSetting = value; }
        }

        public decimal YieldAsPerPremiumPaid
        {
            get { return _yieldAsPerPremiumPaid; }
            set
            {
                _yieldAsPerPremiumPaid = value;
                RaisePropertyChanged(() => YieldAsPerPremiumPaid);
            }
        }

        public decimal YieldAsPerNetPremium
        {
            get { return _yieldAsPerNetPremium; }
            set
            {
                _yieldAsPerNetPremium = value;
                RaisePropertyChanged(() => YieldAsPerNetPremium);
            }
        }

        public decimal OtherPremiumYlyTotal
        {
            get { return _otherPremiumYlyTotal; }
            set
            {
                _otherPremiumYlyTotal = value;
                RaisePropertyChanged(() => OtherPremiumYlyTotal);
            }
        }

        public decimal OtherPremiumDailyTotal
        {
            get { return _otherPremiumDailyTotal; }
            set
            {
                _otherPremiumDailyTotal = value;
                RaisePropertyChanged(() => OtherPremiumDailyTotal);
            }
        }

        public decimal OtherPremiumHlyTotal
        {
            get { return _otherPremiumHlyTotal; }
            set
            {
                _otherPremiumHlyTotal = value;
                RaisePropertyChanged(() => OtherPremiumHlyTotal);
            }
        }

        public decimal OtherPremiumQlyTotal
        {
            get { return _otherPremiumQlyTotal; }
            set
            {
                _otherPremiumQlyTotal = value;
                RaisePropertyChanged(() => OtherPremiumQlyTotal);
            }
        }

        public decimal OtherPremiumMlyEcsTotal
        {
            get { return _otherPremiumMlyEcsTotal; }
            set
            {
                _otherPremiumMlyEcsTotal = value;
                RaisePropertyChanged(() => OtherPremiumMlyEcsTotal);
            }
        }

        public decimal OtherPremiumSingleTotal
        {
            get { return _otherPremiumSingleTotal; }
            set
            {
                _otherPremiumSingleTotal = value;
                RaisePropertyChanged(() => OtherPremiumSingleTotal);
            }
        }

        public decimal TotalScenario1Premium
        {
            get { return _totalScenario1Premium; }
            set
            {
                _totalScenario1Premium = value;
                RaisePropertyChanged(() => TotalScenario1Premium);
            }
        }

        public decimal TotalScenario1Return
        {
            get { return _totalScenario1Return; }
            set
            {
                _totalScenario1Return = value;
                RaisePropertyChanged(() => TotalScenario1Return);
            }
        }

        public decimal TotalScenario2Premium
        {
            get { return _totalScenario2Premium; }
            set
            {
                _totalScenario2Premium = value;
                RaisePropertyChanged(() => TotalScenario2Premium);
            }
        }

        public decimal TotalScenario2Return
        {
            get { return _totalScenario2Return; }
            set
            {
                _totalScenario2Return = value;
                RaisePropertyChanged(() => TotalScenario2Return);
            }
        }

        public decimal TotalScenario3Premium
        {
            get { return _totalScenario3Premium; }
            set
            {
                _totalScenario3Premium = value;
                RaisePropertyChanged(() => TotalScenario3Premium);
            }
        }

        public decimal TotalScenario3Return
        {
            get { return _totalScenario3Return; }
            set
            {
                _totalScenario3Return = value;
                RaisePropertyChanged(() => TotalScenario3Return);
            }
        }

        public decimal PermanentDisabilityTotalPremium
        {
            get { return _permanentDisabilityTotalPremium; }
            set
            {
                _permanentDisabilityTotalPremium = value;
                RaisePropertyChanged(() => PermanentDisabilityTotalPremium);
            }
        }

        public decimal PermanentDisabilityTotalReturn
        {
            get { return _permanentDisabilityTotalReturn; }
            set
            {
                _permanentDisabilityTotalReturn = value;
                RaisePropertyChanged(() => PermanentDisabilityTotalReturn);
            }
        }

        /// <summary>
        /// Creates and stores a default QuotationSetting when the field is null.
        /// PrepareCashFlowAsync reads it for the early-death and permanent-disability checks.
        /// </summary>
        public QuotationSetting Setting => _quotationSetting ?? (_quotationSetting = new QuotationSetting());
        /// <summary>
        /// A new command is built on each read. Executing it starts DoSummaryAsync without awaiting
        /// it.
        /// </summary>
        public ICommand DoItemSelectCommand => new MvxCommand<PolicyDetail>(item => DoSummaryAsync(item));

        /// <summary>
        /// True when at least one loaded policy's plan implements IHealth; evaluated again on each
        /// read.
        /// </summary>
        public bool IsHealthPlan
        {
            get
            {
                bool found = false;
                foreach (var item in _policyDetails)
                {
                    if (item.Plan is IHealth)
                    {
                        found = true;
                        break;
                    }
                }
                return found;
            }
        }

        /// <summary>
        /// True when at least one loaded plan has Id 845 or 945. PrepareJeevanUmang uses the same
        /// two ids to pick its policy.
        /// </summary>
        public bool IsJeevanUmang
        {
            get
            {
                var count = 0;
                foreach (var item in _policyDetails)
                {
                    if (item.Plan.Id == 845 || item.Plan.Id == 945)
                        count++;
                }

                return count >= 1;
            }
        }

        /// <summary>
        /// Setting the same member again does nothing. A different member rebuilds the benefit
        /// table synchronously before the change is raised, so bindings see the new member and the
        /// new rows together.
        /// </summary>
        public Member HealthPlanMember
        {
            get { return _healthPlanMember; }
            set
            {
				if (_healthPlanMember != value)
				{
					_healthPlanMember = value;
					PrepareHealthPlanBenefit();
					RaisePropertyChanged(() => HealthPlanMember);
				};
            }
        }

        /// <summary>
        /// As with the other collection getters below, a null field yields a fresh empty collection
        /// that is not stored.
        /// </summary>
        public ObservableCollection<Member> HealthPlanMembers
        {
            get { return _healthPlanMembers ?? new ObservableCollection<Member>(); }
            set
            {
                _healthPlanMembers = value;
                RaisePropertyChanged(() => HealthPlanMembers);
            }
        }

        public ObservableCollection<HealthPlanBenefitRecord> HealthPlanBenefitItems
        {
            get { return _healthPlanBenefitItems ?? new ObservableCollection<HealthPlanBenefitRecord>(); }
            set
            {
                _healthPlanBenefitItems = value;
                RaisePropertyChanged(() => HealthPlanBenefitItems);
            }
        }

        public ObservableCollection<EarlyDeathBenefitRecord> EarlyDeathBenefitItems
        {
            get { return _earlyDeathBenefitItems ?? new ObservableCollection<EarlyDeathBenefitRecord>(); }
            set
            {
                _earlyDeathBenefitItems = value;
                RaisePropertyChanged(() => EarlyDeathBenefitItems);
            }
        }

        public ObservableCollection<PermanentDisabilityRecord> PermanentDisabilityItems
        {
            get { return _permanentDisabilityItems ?? new ObservableCollection<PermanentDisabilityRecord>(); }
            set
            {
                _permanentDisabilityItems = value;
                RaisePropertyChanged(() => PermanentDisabilityItems);
            }
        }

        public ObservableCollection<UnitLinkSummaryRecord> UnitLinkSummaryItems
        {
            get { return _unitLinkSummaryItems ?? new ObservableCollection<UnitLinkSummaryRecord>(); }
            set
            {
                _unitLinkSummaryItems = value;
                RaisePropertyChanged(() => UnitLinkSummaryItems);
            }
        }

        public ObservableCollection<UnitLinkExpenseRecord> UnitLinkExpenseItems
        {
            get { return _unitLinkExpenseItems ?? new ObservableCollection<UnitLinkExpenseRecord>(); }
            set
            {
                _unitLinkExpenseItems = value;
                RaisePropertyChanged(() => UnitLinkExpenseItems);
            }
        }

        public ObservableCollection<EarlyDeathBenefitRecord> CancerCoverBenefitItems
        {
            get { return _cancerCoverBenefitItems ?? new ObservableCollection<EarlyDeathBenefitRecord>(); }
            set
            {
                _cancerCoverBenefitItems = value;
                RaisePropertyChanged(() => CancerCoverBenefitItems);
            }
        }

        public ObservableCollection<JeevanUmangReportRecord> JeevanUmangReportItems
        {
            get { return _jeevanUmangReportItems ?? new ObservableCollection<JeevanUmangReportRecord>(); }
            set
            {
                _jeevanUmangReportItems = value;
                RaisePropertyChanged(() => JeevanUmangReportItems);
            }
        }
        #endregion

        /// <summary>
        /// Runs DoSummary on a thread-pool task, so the navigation call does not run on the
        /// caller's thread.
        /// </summary>
        public async Task DoSummaryAsync(PolicyDetail policyDetail)
        {
            await Task.Factory.StartNew(() => DoSummary(policyDetail));
        }

        /// <summary>
        /// Navigates with a navigation copy rather than the loaded detail. The copy's Fup is set to
        /// MaxFupPossible, the same value PrepareMaturityBreakup and PrepareAnnuityPlanDetails use.
        /// </summary>
        private void DoSummary(PolicyDetail policyDetail)
        {
            var policyDetailRecord = policyDetail.CopyForNavigation();
            policyDetailRecord.Fup = policyDetail.MaxFupPossible;
            _navigationService.Navigate<PremiumCalculatorResultViewModel, PolicyDetailRecord>(policyDetailRecord);
        }

        /// <summary>
        /// Runs the report stages one after another on background tasks: cash flow, other reports,
        /// health with cancer cover, unit link, early death, then permanent disability. Each group
        /// has its own try block, so an exception shows a toast with its message and the next group
        /// still runs. The group's busy flag is cleared in finally either way.
        /// </summary>
        private async Task PrepareCashFlowAsync()
        {
            // All busy flags are raised up front, so every section shows as pending until its own
            // stage finishes.
            IsBusy = true;

            IsBusyInMaturity = true;
            IsBusyInHealth = true;
            IsBusyInUnitLink = true;
            IsBusyInPermanentDisability = true;
            IsBusyInEarlyDeath = true;
            IsBusyInPermanentDisability = true;

            try
            {
                // Cash flow goes first because UpdateSummary and PrepareYield read
                // _cashFlowRecords. IsBusy clears as soon as this stage ends, and from that point
                // DoShare works.
                await Task.Factory.StartNew(() => { PrepareCashFlow(); });
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Toast(ex.Message);
                IsBusy = false;
            }
            finally
            {
                IsBusy = false;
            }

            try
            {
                // Builds the setting-selected sections, such as maturity breakup, medical,
                // commission, yield, other premium and paid-up table, together with the annuity
                // options. This runs after the cash flow they depend on.
                await Task.Factory.StartNew(() => { PrepareOtherReports(); });
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Toast(ex.Message);
                IsBusyInMaturity = false;
            }
            finally
            {
                IsBusyInMaturity = false;
            }

            try
            {
                // The two awaits share one try block, so if the health benefit throws, the
                // cancer-cover table is not built.
                await Task.Factory.StartNew(() => { PrepareHealthPlanBenefit(); });
                await Task.Factory.StartNew(() => { PrepareCancerCoverBenefit(); });
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Toast(ex.Message);
                IsBusyInHealth = false;
            }
            finally
            {
                IsBusyInHealth = false;
            }

            
            try
            {
                // Runs the unit-link report once if any policy's plan implements IUnitLink. The
                // break stops further runs, and the report itself covers every loaded policy.
                foreach (var policyDetail in _policyDetails)
                {
                    if (policyDetail.Plan is IUnitLink)
                    {
                        await Task.Factory.StartNew(() => { PrepareUnitLinkSummary(); });
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Toast(ex.Message);
                IsBusyInUnitLink = false;
            }
            finally
            {
                IsBusyInUnitLink = false;
            }

            // When the setting is off, the table is skipped and only the flag is cleared.
            if (Setting.EarlyDeathBenefit)
            {
                try
                {
                    await Task.Factory.StartNew(() => { PrepareEarlyDeathBenefit(); });
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.Toast(ex.Message);
                    IsBusyInEarlyDeath = false;
                }
                finally
                {
                    IsBusyInEarlyDeath = false;
                }
            }
            else
            {
                IsBusyInEarlyDeath = false;
            }

            // The permanent-disability data is also built when graphs are printed into the PDF, so
            // either setting triggers it.
            if (Setting.PermanentDisabilityBenefit || Setting.PdfPrintGraph)
            {
                try
                {
                    await Task.Factory.StartNew(() => { PreparePermanentDisabilityBenefit(); });
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.Toast(ex.Message);
                    IsBusyInPermanentDisability = false;
                }
                finally
                {
                    IsBusyInPermanentDisability = false;
                }
            }
            else
            {
                IsBusyInPermanentDisability = false;
            }
        }

        /// <summary>
        /// Replaces CashFlowRecords with a new collection from CashFlow.DocWise and then computes
        /// the summary totals from it. Surrender values are requested when either Surrender or
        /// PdfPrintGraph is on, and the CashInHand setting is passed through.
        /// </summary>
        private void PrepareCashFlow()
        {
            var cashFlow = new CashFlow();
            CashFlowRecords = new ObservableCollection<CashFlowRecord>(cashFlow.DocWise(_policyDetails,
                _incomeTaxRate,
                _quotationSetting.Surrender || _quotationSetting.PdfPrintGraph, _quotationSetting.CashInHand));

            UpdateSummary();
        }
        /// <summary>
        /// Routes a progress value to the matching property by the sender's runtime type. Messages
        /// from any other sender are ignored.
        /// </summary>
        private void ShowProgressMessage(CashFlowProgressMessage msg)
        {
            if (msg.Sender is CashFlow)
            {
                CashFlowProgress = msg.Progress;
            }
            else if (msg.Sender is HealthPlanBenefit)
            {
                HealthPlanProgress = msg.Progress;
            }
            else if (msg.Sender is EarlyDeath)
            {
                EarlyDeathProgress = msg.Progress;
            }
        }
        /// <summary>
        /// Walks the cash-flow rows once; the first row seeds the minimum and maximum of both risk
        /// covers, and later rows can only raise the maxima. TotalPremium adds normal, health and
        /// service tax: a row with 10000, 2000 and 540 adds 12540 to TotalPremium and 540 to
        /// TotalServiceTax. Fields are written directly and all notifications are raised together
        /// at the end.
        /// </summary>
        private void UpdateSummary()
        {
            var count = 0;
            foreach (var item in _cashFlowRecords)
            {
                count++;
                if (count == 1)
                {
                    _minNormalRiskCover = item.NormalRiskCover;
                    _maxNormalRiskCover = item.NormalRiskCover;
                    _minAccidentRiskCover = item.AccidentRiskCover;
                    _maxAccidentRiskCover = item.AccidentRiskCover;
                }
                else
                {
                    _maxNormalRiskCover = Math.Max(item.NormalRiskCover, _maxNormalRiskCover);
                    _maxAccidentRiskCover = Math.Max(item.AccidentRiskCover, _maxAccidentRiskCover);
                }

                _totalPremium += item.NormalPremium + item.HealthPremium + item.ServiceTax;
                _totalServiceTax += item.ServiceTax;
                _totalTaxSaved += item.TaxRebate;
                _totalMaturityAmount += item.Returns;
                _totalCashInHand += item.CashInHand;
            }
            RaisePropertyChanged(() => MinNormalRiskCover);
            RaisePropertyChanged(() => MaxNormalRiskCover);
            RaisePropertyChanged(() => MinAccidentRiskCover);
            RaisePropertyChanged(() => MaxAccidentRiskCover);
            RaisePropertyChanged(() => TotalPremium);
            RaisePropertyChanged(() => TotalServiceTax);
            RaisePropertyChanged(() => TotalTaxSaved);
            RaisePropertyChanged(() => TotalMaturityAmount);
            RaisePropertyChanged(() => TotalCashInHand);
        }

        /// <summary>
        /// Each section is built only when its QuotationSetting flag is on. The annuity options are
        /// the exception: they are built every time and come out empty when no plan implements
        /// IAnnuity.
        /// </summary>
        private void PrepareOtherReports()
        {
            if (_quotationSetting.MaturityBreakup) PrepareMaturityBreakup();
            if (_quotationSetting.Medical) PrepareMedical();
            if (_quotationSetting.Commission) PrepareCommission();
            if (_quotationSetting.Yield) PrepareYield();
            if (_quotationSetting.OtherPremium) PrepareOtherPremiums();
            PrepareAnnuityPlanDetails();
            if (_quotationSetting.JeevanUmangPaidupFeature)
            {
                PrepareJeevanUmang();
            }
        }

        /// <summary>
        /// Collects each plan's maturity breakup and merges rows by Type across policies. For
        /// example, two rows of the same Type with amounts 1000 and 2000 become one row of 3000.
        /// </summary>
        private void PrepareMaturityBreakup()
        {
            var maturityBreakups = new List<MaturityBreakupRecord>();
            foreach (var policyDetail in _policyDetails)
            {
                var fup = policyDetail.Fup;
                IList<MaturityBreakupRecord> items;
                try
                {
                    // Fup is moved to MaxFupPossible for the calculation. The finally restores the
                    // original value even if MaturityBreakup throws, which matters because the
                    // loaded details are shared with every other section.
                    policyDetail.Fup = policyDetail.MaxFupPossible;
                    items = policyDetail.Plan.MaturityBreakup(policyDetail);
                }
                finally
                {
                    policyDetail.Fup = fup;
                }

                foreach (var item in items)
                {
                    maturityBreakups.Add(item);
                }
            }


            var newMaturityBreakups = (from x in maturityBreakups
                                       group x by x.Type
                into @group
                                       select new MaturityBreakupRecord()
                                       {
                                           Type = @group.Key,
                                           Amount = @group.Sum(i => i.Amount)
                                       }).ToList();

            // Wrapped in an ObservableCollection even though the property is typed as IList.
            MaturityBreakups = new ObservableCollection<MaturityBreakupRecord>(newMaturityBreakups);
        }

        /// <summary>
        /// Runs the medical calculation for all loaded policies as of today and derives the shown
        /// amounts and report rows from it. When the calculation returns nothing, HealthSuc,
        /// NonHealthSuc and _medicalReports keep their previous values.
        /// </summary>
        private void PrepareMedical()
        {
            var results = Helpers.Medical.calculate(_policyDetails.ToList(), DateTime.Today);
            // Cleared and refilled in place; no change notification is raised for
            // NewMedicalReports here.
            _newMedicalReports.Clear();
            foreach (var item in results)
            {
                _newMedicalReports.Add(item);
            }


            if (results.Count > 0)
            {
                // Health
                var health = results.Find(x => x.MedicalType == MedicalType.Health);
                // Only the first Health result is used.
                if (health != null)
                {
                    HealthSuc = health.Suc;
                }
                else
                {
                    HealthSuc = decimal.Zero;
                }

                HealthSucVisible = _healthSuc > decimal.Zero;

                // Non Health
                var nonHealth = results.Find(x => x.MedicalType == MedicalType.Regular ||
                x.MedicalType == MedicalType.Plan849);
                // The first result of type Regular or Plan849 counts as the non-health result.
                if (nonHealth != null)
                {
                    NonHealthSuc = nonHealth.Suc;
                }
                else
                {
                    NonHealthSuc = decimal.Zero;
                }

                NonHealthSucVisible = _nonHealthSuc > decimal.Zero;

                _medicalReports.Clear();

                // Two rows are built from the non-health result, each joining its report names
                // with commas and no spaces.
                if (nonHealth != null)
                {
                    _medicalReports.Add(new MedicalReportRecord
                    {
                        Heading = "General",
                        Report = string.Join(",", nonHealth.General.ConvertAll(x => Medical.MedicalReportToString(x)))
                    });

                    _medicalReports.Add(new MedicalReportRecord
                    {
                        Heading = "Special / Professional",
                        Report = string.Join(",", nonHealth.Special.ConvertAll(x => Medical.MedicalReportToString(x)))
                    });
                }

                // _healthSuc above zero means a Health result was found, because HealthSuc is set
                // to zero otherwise. So health is not null inside this branch.
                if (_healthSuc > decimal.Zero)
                {
                    _medicalReports.Add(new MedicalReportRecord
                    {
                        Heading = "Health Plan",
                        Report = string.Join(",", health.General.ConvertAll(x => Medical.MedicalReportToString(x)))
                    });
                }
            }
        }

        /// <summary>
        /// For each policy, computes the commission for year one, year two and from year four, plus
        /// the bonus, and adds them to the totals bound to the view. The year-two and later figures
        /// use the plan's premium at Doc plus one year.
        /// </summary>
        private void PrepareCommission()
        {
            decimal firstYearCommission = new decimal();
            decimal secondYearCommission = new decimal();
            decimal subsequentCommission = new decimal();
            decimal bonusCommission = new decimal();
            decimal totalComissionWithBonus = new decimal();
            var commissions = new List<QuotationReportCommissionRecord>();
            // The yearly and bonus totals start from zero through their properties, so each +=
            // below raises a change notification.
            this.FirstYearCommission = decimal.Zero;
            this.SecondYearCommission = decimal.Zero;
            this.SubsequentYearCommission = decimal.Zero;
            this.BonusCommission = decimal.Zero;

            foreach (var policyDetail in _policyDetails)
            {
                var premium = policyDetail.Plan.Premium(policyDetail, policyDetail.Doc, decimal.Zero);
                firstYearCommission = policyDetail.Plan.CommissionAmount(policyDetail, premium.AnnualPremium(policyDetail.Mode), policyDetail.Doc);
                var secondYearPremium = policyDetail.Plan.Premium(policyDetail, policyDetail.Doc.AddYears(1), decimal.Zero);
                secondYearCommission = policyDetail.Plan.CommissionAmount(policyDetail, secondYearPremium.AnnualPremium(policyDetail.Mode), policyDetail.Doc.AddYears(1));
                subsequentCommission = policyDetail.Plan.CommissionAmount(policyDetail, secondYearPremium.AnnualPremium(policyDetail.Mode), policyDetail.Doc.AddYears(3));
                bonusCommission = policyDetail.Plan.BonusCommissionAmount(policyDetail, premium.AnnualPremium(policyDetail.Mode), policyDetail.Doc);
                // Years two and three are both counted at the second-year amount, and years four
                // onward at the subsequent amount. With Ppt 10 the total is first + bonus + 2 ×
                // second + 7 × subsequent. Math.Max keeps the subsequent count at zero when Ppt is
                // 3 or less.
                totalComissionWithBonus = (firstYearCommission + bonusCommission) + secondYearCommission * 2 +
                                          subsequentCommission * Math.Max(0, policyDetail.Ppt - 3);

                commissions.Add(new QuotationReportCommissionRecord()
                {
                    Doc = policyDetail.Doc,
                    PlanNo = policyDetail.Plan.No,
                    Term = policyDetail.Term,
                    Ppt = policyDetail.Ppt,
                    PlanMode = policyDetail.Mode,
                    Premium = premium,
                    FirstYear = firstYearCommission,
                    SecondYear = secondYearCommission,
                    SubsequentYear = subsequentCommission,
                    Bonus = bonusCommission,
                    TotalCommissionWithBonus = totalComissionWithBonus
                });
                FirstYearCommission += firstYearCommission;
                SecondYearCommission += secondYearCommission;
                SubsequentYearCommission += subsequentCommission;
                BonusCommission += bonusCommission;
                TotalCommissionWithBonus += totalComissionWithBonus;
            }

            Commissions = new ObservableCollection<QuotationReportCommissionRecord>(commissions);
        }

        /// <summary>
        /// Computes two XIRR yields. The first uses each policy's own cash flow as return minus
        /// premium, with the premium truncated to a long. The second keeps those returns but takes
        /// the premiums from NetPremium in the combined cash-flow rows, matched by date.
        /// </summary>
        private void PrepareYield()
        {
            var cashInOutAmounts = new List<CashItem>();
            var cashInOutAmountsFromPolicyDetails = new List<CashItem>();
            var cashFlows = new List<CashInOutRecord>();
            foreach (var policyDetail in _policyDetails)
            {
                var cashFlowsInPolicy = policyDetail.CashFlow();

                foreach (var item in cashFlowsInPolicy)
                {
                    cashInOutAmounts.Add(new CashItem
                    {
                        Date = item.Date,
                        Amount = (item.Return - (long)item.Premium)
                    });


                    var cashFlow = new CashInOutRecord()
                    {
                        Date = item.Date,
                        Return = item.Return
                    };
                    cashFlows.Add(cashFlow);
                }

            }

            // Xirr.Execute receives the flows sorted by date. Amounts from different policies on
            // the same date stay as separate entries.
            cashInOutAmounts = cashInOutAmounts.OrderBy(x => x.Date).ToList();
            YieldAsPerPremiumPaid = (decimal)Xirr.Execute(cashInOutAmounts);

            // A cash-flow row whose Date already has a return record adds its NetPremium to the
            // first such record; otherwise it becomes a new premium-only record. For example, a
            // row with NetPremium 10500 and no return gives an amount of -10500.
            foreach (var cf in _cashFlowRecords)
            {
                var cashInOutDetail = cashFlows.Where(x => x.Date == cf.Date)
                    .FirstOrDefault();
                if (cashInOutDetail != null)
                {
                    cashInOutDetail.Premium += cf.NetPremium;
                }
                else
                {
                    var cashFlow = new CashInOutRecord()
                    {
                        Date = cf.Date,
                        Premium = cf.NetPremium
                    };
                    cashFlows.Add(cashFlow);
                }
            }

            foreach (var item in cashFlows)
            {
                cashInOutAmountsFromPolicyDetails.Add(new CashItem
                {
                    Date = item.Date,
                    Amount = (item.Return - (long)item.Premium)
                });
            }
            cashInOutAmountsFromPolicyDetails = cashInOutAmountsFromPolicyDetails.OrderBy(x => x.Date).ToList();
            YieldAsPerNetPremium = (decimal)Xirr.Execute(cashInOutAmountsFromPolicyDetails);
        }

        /// <summary>
        /// Builds one row per policy with its premium in every mode the plan offers at Doc and
        /// keeps a total per column. Daily is the yearly premium divided by 365 and rounded, so
        /// 36500 gives 100. The daily total is the sum of those rounded figures.
        /// </summary>
        private void PrepareOtherPremiums()
        {
            var otherPremiums = new List<QuotationReportOtherPremiumRecord>();
            OtherPremiumYlyTotal = decimal.Zero;
            OtherPremiumDailyTotal = decimal.Zero;
            OtherPremiumHlyTotal = decimal.Zero;
            OtherPremiumQlyTotal = decimal.Zero;
            OtherPremiumMlyEcsTotal = decimal.Zero;
            _otherPremiumSingleTotal = new decimal();

            foreach (var policyDetail in _policyDetails)
            {
                var modes = policyDetail.Plan.ModeWithPremium(policyDetail, policyDetail.Doc, true);
                QuotationReportOtherPremiumRecord otherPremiumItem = null;


                otherPremiumItem = new QuotationReportOtherPremiumRecord()
                {
                    PlanNo = policyDetail.Plan.No,
                    Doc = policyDetail.Doc,
                    Term = policyDetail.Term,
                    Ppt = policyDetail.Ppt,
                    Sa = policyDetail.Sa
                };

                foreach (var item in modes)
                {
                    if (item.Mode == Mode.Yly)
                    {
                        otherPremiumItem.Yly = item.Premium;
                        OtherPremiumYlyTotal += item.Premium;
                        otherPremiumItem.Daily = Math.Round((item.Premium / 365), 0);
                        OtherPremiumDailyTotal += Math.Round((item.Premium / 365), 0);
                    }

                    if (item.Mode == Mode.Hly)
                    {
                        otherPremiumItem.Hly = item.Premium;
                        OtherPremiumHlyTotal += item.Premium;
                    }

                    if (item.Mode == Mode.Qly)
                    {
                        otherPremiumItem.Qly = item.Premium;
                        OtherPremiumQlyTotal += item.Premium;
                    }

                    if (item.Mode == Mode.MlyECS)
                    {
                        otherPremiumItem.MlyEcs = item.Premium;
                        OtherPremiumMlyEcsTotal += item.Premium;
                    }
                    // Plain monthly is stored on the row but is not added to any total.
                    if (item.Mode == Mode.Mly)
                    {
                        otherPremiumItem.Mly = item.Premium;
                    }
                    if (item.Mode == Mode.Single)
                    {
                        otherPremiumItem.Single = item.Premium;
                        OtherPremiumSingleTotal += item.Premium;
                    }
                }

                // When a plan has a monthly premium but no ECS-monthly one, the monthly figure
                // fills the ECS column and its total.
                if (otherPremiumItem.MlyEcs == decimal.Zero && otherPremiumItem.Mly > decimal.Zero)
                {
                    otherPremiumItem.MlyEcs = otherPremiumItem.Mly;
                    OtherPremiumMlyEcsTotal += otherPremiumItem.Mly;
                }

                otherPremiums.Add(otherPremiumItem);
            }

            OtherPremiums = new ObservableCollection<QuotationReportOtherPremiumRecord>(otherPremiums);
        }

        /// <summary>
        /// For each policy whose plan implements IAnnuity, tries every annuity option on a copy of
        /// the detail. It records the pension in each annuity mode, the commutation amount and
        /// pension, and an interest rate. Sno is the policy's 1-based position in the full list, so
        /// non-annuity policies still advance it.
        /// </summary>
        private void PrepareAnnuityPlanDetails()
        {
            var otherAnnuityOptions = new List<QuotationReportAnnuityOptionRecord>();
            var sno = 0;
            foreach (var policyDetail in _policyDetails)
            {
                sno++;
                if (policyDetail.Plan is IAnnuity)
                {
                    foreach (var annutiyOption in policyDetail.Plan.AnnuityOptions)
                    {
                        var otherAnnuityOption = new QuotationReportAnnuityOptionRecord();
                        // Works on a copy, so changing the option, mode and Fup does not disturb
                        // the loaded detail used by the other sections.
                        var copyPolicyDetail = policyDetail.Copy(true);
                        copyPolicyDetail.AnnuityOption = annutiyOption;
                        copyPolicyDetail.Fup = policyDetail.MaxFupPossible;
                        otherAnnuityOption.PlanNo = copyPolicyDetail.Plan.No;
                        otherAnnuityOption.Sno = sno;
                        otherAnnuityOption.AnnuityOption = copyPolicyDetail.AnnuityOption;
                        otherAnnuityOption.AnnuityOptionDescription = copyPolicyDetail.AnnuityOption.AnnuityOptionDescripton();

                        foreach (var mode in copyPolicyDetail.Plan.AnnuityModes)
                        {
                            copyPolicyDetail.AnnuityMode = mode;
                            // Pension for this option paid in this mode, computed at
                            // AnnuityStartDate without commutation.
                            var pension = copyPolicyDetail.Plan.Annuity(copyPolicyDetail, copyPolicyDetail.AnnuityStartDate, false);
                            if (mode == Mode.Yly)
                            {
                                otherAnnuityOption.Yly = pension;
                            }
                            else if (mode == Mode.Hly)
                            {
                                otherAnnuityOption.Hly = pension;
                            }
                            else if (mode == Mode.Qly)
                            {
                                otherAnnuityOption.Qly = pension;
                            }
                            else if (mode == Mode.Mly)
                            {
                                otherAnnuityOption.Mly = pension;
                            }
                        }

                        // Commutation amount at maturity. Only when it is above zero is the
                        // commuted pension computed, using the policy's own annuity mode.
                        otherAnnuityOption.CommutationAmount =
                            copyPolicyDetail.Plan.CommutationAmount(copyPolicyDetail,
                                copyPolicyDetail.MaturityDate);
                        if (otherAnnuityOption.CommutationAmount > decimal.Zero)
                        {
                            copyPolicyDetail.AnnuityMode = policyDetail.AnnuityMode;
                            otherAnnuityOption.CommutationPension =
                                copyPolicyDetail.Plan.Annuity(copyPolicyDetail, copyPolicyDetail.AnnuityStartDate, true);
                        }

                        // Interest is the yearly pension as a percentage of the purchase price
                        // used for interest. For example, 8000 on 100000 gives 8.
                        if (otherAnnuityOption.Yly > decimal.Zero)
                        {
                            otherAnnuityOption.Interest = otherAnnuityOption.Yly /
                                                          copyPolicyDetail.Plan.AnnuityPurchasePriceForInterest(
                                                              copyPolicyDetail) * 100;
                        }
                        else
                        {
                            // With no yearly pension for this option, the copy is reset to the
                            // policy's own option and mode. That pension, annualised for the mode,
                            // then gives the rate.
                            copyPolicyDetail.AnnuityOption = policyDetail.AnnuityOption;
                            copyPolicyDetail.AnnuityMode = policyDetail.AnnuityMode;
                            var pensionAsSelectedMode = copyPolicyDetail.Plan.Annuity(copyPolicyDetail,
                                copyPolicyDetail.AnnuityStartDate, false);
                            otherAnnuityOption.Interest =
                                pensionAsSelectedMode.AnnualPremium(copyPolicyDetail.AnnuityMode) / copyPolicyDetail.Plan.AnnuityPurchasePriceForInterest(copyPolicyDetail) * 100;
                        }

                        // Options that give no pension in any mode are left out.
                        if (otherAnnuityOption.Yly > decimal.Zero ||
                            otherAnnuityOption.Hly > decimal.Zero ||
                            otherAnnuityOption.Qly > decimal.Zero ||
                            otherAnnuityOption.Mly > decimal.Zero)
                        {
                            otherAnnuityOptions.Add(otherAnnuityOption);
                        }
                    }
                }
            }

            OtherAnnuityOptions = new ObservableCollection<QuotationReportAnnuityOptionRecord>(otherAnnuityOptions);
        }

        /// <summary>
        /// Builds a table for the first loaded policy whose plan Id is 845 or 945, with one
        /// candidate row per number of years' premiums paid, from 0 to Ppt. Only rows whose
        /// survival amount is above zero are kept, each with its paid-up value. An empty collection
        /// replaces the items when no such policy exists.
        /// </summary>
        private void PrepareJeevanUmang()
        {
            var jeevanUmangReportRecords = new List<JeevanUmangReportRecord>();

            if (IsJeevanUmang)
            {
                PolicyDetail policyDetail = null;
                // find policy detail
                foreach (var item in _policyDetails)
                {
                    if (item.Plan.Id == 845 || item.Plan.Id == 945)
                    {
                        // A copy is used because Fup and CalculationOn are overwritten on each
                        // pass.
                        policyDetail = item.Copy(false);
                        break;
                    }
                }

                if (policyDetail != null)
                {
                    // The bound is inclusive: Ppt 15 gives 16 passes, for years 0 to 15.
                    for (var year = 0; year <= policyDetail.Ppt; year++)
                    {
                        // The date given to NextFup is five days before the year-th anniversary of
                        // Doc. Its result becomes the Fup for this pass.
                        var searchSurvivalDate =
                            Helper.NextFup(policyDetail.Doc, policyDetail.Doc.AddYears(year).AddDays(-5), policyDetail.Mode);
                        policyDetail.Fup = searchSurvivalDate;
                        // Values are always evaluated at Doc plus Ppt years, so only Fup changes
                        // between passes.
                        policyDetail.CalculationOn = policyDetail.Doc.AddYears(policyDetail.Ppt);
                        var survivalAmount = policyDetail.Plan.SurvivalAmount(policyDetail, policyDetail.CalculationOn);
                        if (survivalAmount > 0)
                        {
                            var pvvalue = policyDetail.Plan.PaidupValue(policyDetail, policyDetail.CalculationOn, true);
                            var record = new JeevanUmangReportRecord
                            {
                                Id = year,
                                YearsPremiumPaid = year,
                                PaidupValue = pvvalue,
                                SurvialAmount = survivalAmount
                            };
                            jeevanUmangReportRecords.Add(record);
                        }
                    }
                }
            }

            JeevanUmangReportItems = new ObservableCollection<JeevanUmangReportRecord>(jeevanUmangReportRecords);
        }

        /// <summary>
        /// Fixed four-line greeting signed with the registered name. Each line ends with the
        /// newline that AppendLine adds.
        /// </summary>
        private string GetEmailMessage()
        {
            var message = new StringBuilder();

            message.AppendLine("Dear Sir / Madam");
            message.AppendLine("Please find the attached Presentation.");
            message.AppendLine("Regards");
            message.AppendLine(Entities.Setting.RegName);

            return message.ToString();
        }
        /// <summary>
        /// Rebuilds the health benefit table for the selected HealthPlanMember across all policies.
        /// It is called from PrepareCashFlowAsync and again whenever the member changes.
        /// </summary>
        public void PrepareHealthPlanBenefit()
        {
            var healthPlanBenefit = new HealthPlanBenefit();
            HealthPlanBenefitItems = new ObservableCollection<HealthPlanBenefitRecord>(
                healthPlanBenefit.DocWise(_policyDetails, HealthPlanMember));
        }

        /// <summary>
        /// Builds the cancer-cover table for Scenario1 only and trims trailing rows. The last Date
        /// with any non-zero scenario-one or scenario-two value becomes the cutoff. If no row
        /// qualifies, the cutoff stays at DateTime.MinValue and the filter keeps no ordinary dated
        /// rows.
        /// </summary>
        public void PrepareCancerCoverBenefit()
        {
            var cancerCoverBenefit = new CancerCoverBenefit();
            var scenarios = new List<int>();
            scenarios.Add(QuotationSetting.Scenario1);

            var items = cancerCoverBenefit.DocWise(_policyDetails, scenarios);
            DateTime maxDate = DateTime.MinValue;
            foreach (var item in items)
            {
                if (item.Scenario1Premium + item.Scenario1Return + item.Scenario2Premium + item.Scenario2Return > 0)
                {
                    maxDate = new DateTime(Math.Max(maxDate.Ticks, item.Date.Ticks));

                }

            }

            CancerCoverBenefitItems = new ObservableCollection<EarlyDeathBenefitRecord>(
                items.Where(x => x.Date <= maxDate).ToList()
                );
        }

        /// <summary>
        /// Builds the early-death table for the three scenario years and adds each row's premiums
        /// and returns into the scenario totals. The table is cut after the last row with any
        /// non-zero value. If no row qualifies, Max on the empty sequence throws
        /// InvalidOperationException, which PrepareCashFlowAsync reports as a toast.
        /// </summary>
        public void PrepareEarlyDeathBenefit()
        {
            var earlyDeath = new EarlyDeathBenefit();
            var scenarios = new List<int>();
            scenarios.Add(QuotationSetting.Scenario1);
            scenarios.Add(QuotationSetting.Scenario2);
            scenarios.Add(QuotationSetting.Scenario3);
            var items = earlyDeath.DocWise(_policyDetails, scenarios);

            foreach (var item in items)
            {
                _totalScenario1Premium += item.Scenario1Premium;
                _totalScenario1Return += item.Scenario1Return;
                _totalScenario2Premium += item.Scenario2Premium;
                _totalScenario2Return += item.Scenario2Return;
                _totalScenario3Premium += item.Scenario3Premium;
                _totalScenario3Return += item.Scenario3Return;
            }

            var maxDate = items.Where(x => x.Scenario1Premium + x.Scenario1Return +
            x.Scenario2Premium + x.Scenario2Return + x.Scenario3Premium + x.Scenario3Return > 0)
                .Select(x => x.Date).Max();

            EarlyDeathBenefitItems = new ObservableCollection<EarlyDeathBenefitRecord>(
                items.Where(x => x.Date <= maxDate).ToList()
                );
            // The totals were written to the fields, so their notifications are raised here once.
            RaisePropertyChanged(() => TotalScenario1Premium);
            RaisePropertyChanged(() => TotalScenario2Premium);
            RaisePropertyChanged(() => TotalScenario3Premium);
            RaisePropertyChanged(() => TotalScenario1Return);
            RaisePropertyChanged(() => TotalScenario2Return);
            RaisePropertyChanged(() => TotalScenario3Return);
        }

        /// <summary>
        /// Builds the permanent-disability table for Scenario1. Its totals are reset to zero before
        /// summing, so a rerun replaces them rather than adding to them.
        /// </summary>
        public void PreparePermanentDisabilityBenefit()
        {
            var permanentDisability = new PermanentDisabilityBenefit();
            var scenarios = new List<int>();
            scenarios.Add(QuotationSetting.Scenario1);
            var items = permanentDisability.DocWise(_policyDetails, scenarios);

            _permanentDisabilityTotalPremium = decimal.Zero;
            _permanentDisabilityTotalReturn = decimal.Zero;

            foreach (var item in items)
            {
                _permanentDisabilityTotalPremium += item.Premium;
                _permanentDisabilityTotalReturn += item.Returns;
            }

            PermanentDisabilityItems = new ObservableCollection<PermanentDisabilityRecord>(
                items
                );

            RaisePropertyChanged(() => PermanentDisabilityTotalPremium);
            RaisePropertyChanged(() => PermanentDisabilityTotalReturn);
        }

        /// <summary>
        /// Run must be called before Summary and Expenses are read, because the report object is
        /// new each time.
        /// </summary>
        public void PrepareUnitLinkSummary()
        {
            var unitLinkSummary = new QuotationUnitLinkReport();
            unitLinkSummary.Run(_policyDetails);
            UnitLinkSummaryItems = new ObservableCollection<UnitLinkSummaryRecord>(unitLinkSummary.Summary);
            UnitLinkExpenseItems = new ObservableCollection<UnitLinkExpenseRecord>(unitLinkSummary.Expenses);
        }

        /// <summary>
        /// Composes a plain-text summary: numbered policy lines, riders, returns by age, premium by
        /// mode for the first and later years, risk-cover ranges, totals and an optional signature.
        /// The first-year figures come from the OtherPremium totals, so they appear only after
        /// PrepareOtherPremiums has run. The later-year figures are computed here from each plan at
        /// Doc plus one year.
        /// </summary>
        public string SummarySms()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Dear Sir");
            sb.AppendLine("");

            sb.AppendLine("Presentation Details: (Plan/Term/PPT/Mode/SA)");
            var count = 0;
            foreach (var item in _policyDetails)
            {
                count++;
                var itemInfo = $"#{count}. {item.Plan.FullName}/{item.Term}/{item.Ppt}/{item.Sa}/{item.Mode.ToString()}";
                sb.AppendLine(itemInfo);
            }

            sb.AppendLine("");

            // The riders heading is written once, before the first rider found. The #n in each
            // line is the policy's position in the list above.
            var riders = false;
            count = 0;
            foreach (var item in _policyDetails)
            {
                count++;
                foreach (var rider in item.Riders)
                {
                    if (!riders)
                    {
                        sb.AppendLine($"Rider Details: (Rider - Rider SA)");
                        riders = true;
                    }
                    sb.AppendLine($"{rider.Rider.Name}(#{count}/{item.Plan.No}) - {rider.Sa}");
                }
            }

            if (riders)
            {
                sb.AppendLine("");
            }

            // Only cash-flow rows with returns above zero are listed, under a heading written
            // once.
            var returnsExists = false;
            foreach (var item in _cashFlowRecords)
            {
                if (item.Returns > 0)
                {
                    if (!returnsExists)
                    {
                        sb.AppendLine("Returns");
                        returnsExists = true;
                    }
                    sb.AppendLine($"Age {item.Age} - {item.Returns}");
                }
            }

            if (returnsExists)
            {
                sb.AppendLine("");
            }


            sb.AppendLine("Premium For First Year");
            // Modes whose total is zero are left out.
            if (_otherPremiumYlyTotal > decimal.Zero) sb.AppendLine($"Yly - {_otherPremiumYlyTotal}");
            if (_otherPremiumHlyTotal > decimal.Zero) sb.AppendLine($"Hly - {_otherPremiumHlyTotal}");
            if (_otherPremiumQlyTotal > decimal.Zero) sb.AppendLine($"Qly - {_otherPremiumQlyTotal}");
            if (_otherPremiumMlyEcsTotal > decimal.Zero) sb.AppendLine($"Mly ECS- {_otherPremiumMlyEcsTotal}");
            if (_otherPremiumSingleTotal > decimal.Zero) sb.AppendLine($"Single - {_otherPremiumSingleTotal}");
            sb.AppendLine("");

            sb.AppendLine("Premium For Second Year Onwards");
            decimal yly = new decimal();
            decimal hly = new decimal();
            decimal qly = new decimal();
            decimal mlyEcs = new decimal();
            foreach (var item in _policyDetails)
            {
                // Mly is not summed here; monthly premiums appear only through the ECS figure.
                var modes = item.Plan.ModeWithPremium(item, item.Doc.AddYears(1), true);

                foreach (var modePremium in modes)
                {
                    if (modePremium.Mode == Mode.Yly) yly += modePremium.Premium;
                    if (modePremium.Mode == Mode.Hly) hly += modePremium.Premium;
                    if (modePremium.Mode == Mode.Qly) qly += modePremium.Premium;
                    if (modePremium.Mode == Mode.MlyECS) mlyEcs += modePremium.Premium;
                }
            }
            if (yly > decimal.Zero) sb.AppendLine($"Yly - {yly}");
            if (hly > decimal.Zero) sb.AppendLine($"Hly - {hly}");
            if (qly > decimal.Zero) sb.AppendLine($"Qly - {qly}");
            if (mlyEcs > decimal.Zero) sb.AppendLine($"Mly ECS- {mlyEcs}");

            sb.AppendLine("");

            sb.AppendLine($"Normal Risk Cover : {_minNormalRiskCover} - {_maxNormalRiskCover}");
            sb.AppendLine($"Accidental Risk Cover : {_minAccidentRiskCover} - {_maxAccidentRiskCover}");
            sb.AppendLine($"Total Premium Paid : {TotalPremium}");
            sb.AppendLine($"Total Returns : {TotalMaturityAmount}");
            // Appended without a line break, so the signature follows the last total on the same
            // line.
            if (!string.IsNullOrWhiteSpace(_generalSetting.SmsSignature))
            {
                sb.Append($" - {_generalSetting.SmsSignature}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Does nothing while IsBusy is set, that is, until the cash-flow stage has finished, so
        /// the shared totals are not partial. The share task is resolved from the MvvmCross
        /// container on each call.
        /// </summary>
        public void DoShare()
        {
            if (IsBusy) return;
            IMvxShareTask shareTask = Mvx.Resolve<IMvxShareTask>();
            var message = SummarySms();
            shareTask.ShareShort(message);
        }

        /// <summary>
        /// Splits the longest policy term into quarters and sets the three scenario years to one,
        /// two and three quarters, using integer division. A term of 21 gives 5, 10 and 15. Terms
        /// below 4, or no policies at all, where the maximum stays 1, give 0 for every scenario.
        /// </summary>
        private void UpdateEarlyDeathTerm()
        {
            var maxTerm = 1;
            foreach (var item in _policyDetails)
            {
                maxTerm = Math.Max(item.Term, maxTerm);
            }

            var division = maxTerm / 4;
            _quotationSetting.Scenario1 = division;
            _quotationSetting.Scenario2 = _quotationSetting.Scenario1 + division;
            _quotationSetting.Scenario3 = _quotationSetting.Scenario2 + division;
        }
    }
}
