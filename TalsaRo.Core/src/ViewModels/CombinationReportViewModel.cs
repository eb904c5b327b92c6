/*
 * Loads one saved combination by its id and turns it into the bound data of a report screen: plan
 * name, highlights, policies, a cash-flow table split into accumulation and benefit periods, and
 * cover-page and period totals. Prepare passes a non-blank id to InitAsync, which runs
 * PrepareReport on a background task and then BindReport and UpdateSummary once that task has
 * finished. PrepareReport must come first, because it fills the _combination and _cashFlowRecords
 * fields that the later steps read. While the cash flow is being built, progress messages from the
 * messenger update CashFlowProgress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using MvvmCross.Plugin.Messenger;
using Acr.UserDialogs;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Services;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using System.Text;
using TalsaRo.Core.Messages;
using MvvmCross.Navigation;

namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Most properties store a value and raise a change notice. The report data is written in one
    /// pass when loading ends, not as the user edits.
    /// </summary>
    public class CombinationReportViewModel : BaseViewModel<string>, IReportViewModel
    {
        /// <summary>
        /// Looks up the combination by id in PrepareReport.
        /// </summary>
        ICombinationService _service;
        /// <summary>
        /// The messenger subscription lasts only while this token is referenced, so it is kept in a
        /// field for the life of the view model.
        /// </summary>
        MvxSubscriptionToken _mvxProgressMessage;
        Combination _combination;
        /// <summary>
        /// The full doc-wise cash flow built by PrepareCashFlow. BindReport later splits it by age
        /// into the two period collections.
        /// </summary>
        IList<CashFlowRecord> _cashFlowRecords;
        CombinationSetting _combinationSetting;
        ICombinationSettingService _settingService;
        GeneralSetting _generalSetting;
        IMvxNavigationService _navigationService;

        public CombinationReportViewModel(ICombinationService combinationService,
                                          ICombinationSettingService settingService,
                                          IMvxNavigationService navigationService)
        {
            _service = combinationService;
            _settingService = settingService;
            _mvxProgressMessage = Messenger.Subscribe<CashFlowProgressMessage>((msg) => ShowProgressMessage(msg));
            // The setting is read once, when the view model is built, through a lookup that takes
            // no id.
            _combinationSetting = settingService.FindById();
            _navigationService = navigationService;
        }

        /// <summary>
        /// A blank or whitespace id closes this view model straight away and loads nothing.
        /// </summary>
        public override void Prepare(string combinationid)
        {
            if (!string.IsNullOrWhiteSpace(combinationid))
            {
                // The returned task is not awaited, so Prepare returns while loading goes on.
                // IsBusy shows when loading has finished.
                InitAsync(combinationid);
            }
            else
            {
                _navigationService.Close(this);
            }
        }

        /// <summary>
        /// PrepareReport runs on a thread-pool task. BindReport runs only after that task
        /// completes, because it needs the records the task produced. IsBusy is true for the whole
        /// span.
        /// </summary>
        public async Task InitAsync(string id)
        {
            IsBusy = true;

            await Task.Factory.StartNew(() => 
            {
                PrepareReport(id);
            });

            BindReport();
            IsBusy = false;
        }

        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public CombinationSetting CombinationSetting
        { 
            get { return _combinationSetting; }
            set { _combinationSetting = value; }
        }

        int _no;
        public int No
        {
            get { return _no; }
            set
            {
                _no = value;
                RaisePropertyChanged(() => No);
            }
        }

        DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        decimal _taxRebate;
        public decimal TaxRebate
        {
            get { return _taxRebate; }
            set
            {
                _taxRebate = value;
                RaisePropertyChanged(() => TaxRebate);
            }
        }

        bool _enableEmail;
        public bool EnableEmail
        {
            get { return _enableEmail; }
            set
            {
                _enableEmail = value;
                RaisePropertyChanged(() => EnableEmail);
            }
        }

        string _emailId;
        public string EmailId
        {
            get { return _emailId; }
            set
            {
                _emailId = value;
                RaisePropertyChanged(() => EmailId);
            }
        }

        string _emailSubject = $"LIC Presentation - [{Setting.RegName}]";
        public string EmailSubject
        {
            get { return _emailSubject; }
            set
            {
                _emailSubject = value;
                RaisePropertyChanged(() => EmailSubject);
            }
        }

        string _emailMessage;
        public string EmailMessage
        {
            get { return _emailMessage; }
            set
            {
                _emailMessage = value;
                RaisePropertyChanged(() => EmailMessage);
            }
        }

        string _destinationDirectory = string.Empty;
        public string DestinationDirectory
        {
            get { return _destinationDirectory; }
            set
            {
                _destinationDirectory = value;
                RaisePropertyChanged(() => DestinationDirectory);
            }
        }

        string _destinationFileName = "Combination.pdf";
        public string DestinationFileName
        {
            get { return _destinationFileName; }
            set
            {
                _destinationFileName = value;
                RaisePropertyChanged(() => DestinationFileName);
            }
        }

        ObservableCollection<ReportRecord> _reports;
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
        /// Reads through _combination, which is set only in PrepareReport, so this value exists
        /// only after loading.
        /// </summary>
        public ICombinationPlan CombinationPlan
        {
            get { return _combination.CombinationPlan; }
        }

        string _combinationName;
        public string CombinationName
        {
            get { return _combinationName; }
            set
            {
                _combinationName = value;
                RaisePropertyChanged(() => CombinationName);
            }
        }

        IList<string> _highlights;
        public IList<string> Highlights
        {
            get { return _highlights; }
            set
            {
                _highlights = value;
                RaisePropertyChanged(() => Highlights);
            }
        }

        Member _holder;
        /// <summary>
        /// Comes from the loaded combination's holder, not from the _holder field.
        /// </summary>
        public Member Holder
        {
            get { return _combination.Holder.Member; }
        }

        ObservableCollection<PolicyDetail> _policyDetails = new ObservableCollection<PolicyDetail>();
        decimal _coverPageTotalPremium;
        public decimal CoverPageTotalPremium
        {
            get { return _coverPageTotalPremium; }
            set
            {
                _coverPageTotalPremium = value;
                RaisePropertyChanged(() => CoverPageTotalPremium);
            }
        }

        decimal _coverPageTotalServiceTax;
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
        /// Computed from the two backing fields and has no setter of its own, so UpdateSummary
        /// raises its notice explicitly. For example, a premium of 10000 plus service tax of 450
        /// gives 10450.
        /// </summary>
        public decimal CoverPageTotalNetPremium
        {
            get { return this._coverPageTotalPremium + this._coverPageTotalServiceTax; }
        }

        long _coverPageTotalSa;
        public long CoverPageTotalSa
        {
            get { return _coverPageTotalSa; }
            set
            {
                _coverPageTotalSa = value;
                RaisePropertyChanged(() => CoverPageTotalSa);
            }
        }

        long _coverPageTotalAccidentSa;
        public long CoverPageTotalAccidentSa
        {
            get { return _coverPageTotalAccidentSa; }
            set
            {
                _coverPageTotalAccidentSa = value;
                RaisePropertyChanged(() => CoverPageTotalAccidentSa);
            }
        }

        long _coverPageTotalMaturityAmount;
        public long CoverPageTotalMaturityAmount
        {
            get { return _coverPageTotalMaturityAmount; }
            set
            {
                _coverPageTotalMaturityAmount = value;
                RaisePropertyChanged(() => CoverPageTotalMaturityAmount);
            }
        }

        decimal _accumulationTotalPremium;
        public decimal AccumulationTotalPremium
        {
            get { return _accumulationTotalPremium; }
            set
            {
                _accumulationTotalPremium = value;
                RaisePropertyChanged(() => AccumulationTotalPremium);
            }
        }

        decimal _accumulationTotalTaxBenefit;
        public decimal AccumulationTotalTaxBenefit
        {
            get { return _accumulationTotalTaxBenefit; }
            set
            {
                _accumulationTotalTaxBenefit = value;
                RaisePropertyChanged(() => AccumulationTotalTaxBenefit);
            }
        }

        decimal _benefitTotalPremium;
        public decimal BenefitTotalPremium
        {
            get { return _benefitTotalPremium; }
            set
            {
                _benefitTotalPremium = value;
                RaisePropertyChanged(() => BenefitTotalPremium);
            }
        }

        long _benefitTotalReturn;
        public long BenefitTotalReturn
        {
            get { return _benefitTotalReturn; }
            set
            {
                _benefitTotalReturn = value;
                RaisePropertyChanged(() => BenefitTotalReturn);
            }
        }

        long _benefitTotalCashInHand;
        public long BenefitTotalCashInHand 
        {
            get { return _benefitTotalCashInHand; }
            set
            {
                _benefitTotalCashInHand = value;
                RaisePropertyChanged(() => BenefitTotalCashInHand);
            }
        }

        public ObservableCollection<PolicyDetail> PolicyDetails
        {
            get { return _policyDetails; }
            set
            {
                _policyDetails = value;
                RaisePropertyChanged(() => PolicyDetails);
            }
        }

        ObservableCollection<CashFlowRecord> _accumulationPeriodRecords = new ObservableCollection<CashFlowRecord>();
        public ObservableCollection<CashFlowRecord> AccumulationPeriodRecords 
        {
            get { return _accumulationPeriodRecords; }
            set
            {
                _accumulationPeriodRecords = value;
                RaisePropertyChanged(() => AccumulationPeriodRecords);
            }
        }

        ObservableCollection<CashFlowRecord> _benefitPeriodRecords = new ObservableCollection<CashFlowRecord>();
        public ObservableCollection<CashFlowRecord> BenefitPeriodRecords 
        {
            get { return _benefitPeriodRecords; }
            set
            {
                _benefitPeriodRecords = value;
                RaisePropertyChanged(() => BenefitPeriodRecords);
            }
        }
        
        async Task PrepareCashFlowAsync()
        {

        }

        /// <summary>
        /// Builds the records date by date from the current policy list and the holder's income-tax
        /// rate. When a first child exists, it also stamps each record with that child's age on the
        /// record's date.
        /// </summary>
        void PrepareCashFlow()
        {
            CashFlow cf = new CashFlow();
            _cashFlowRecords = cf.DocWise(_policyDetails, _combination.Holder.IncomeTaxRate, true, true);

            // A result above -1 is taken to mean a first child is present. Any lower value leaves
            // the child-age column switched off and the records' child ages untouched.
            var childAge = _combination.CombinationPlan.MemberAge(_combination, _combination.Doc, MemberType.Child, 1);
            
            // Populate Child age if exist
            if (childAge > -1)
            {
                EnableChildAge = childAge > -1;
                
                foreach (var cashFlowRecord in _cashFlowRecords)
                {
                    cashFlowRecord.ChildAge = _combination.CombinationPlan.MemberAge(_combination, cashFlowRecord.Date, MemberType.Child, 1);
                }
            }
        }

        int _cashFlowProgress;
        public int CashFlowProgress
        {
            get { return _cashFlowProgress; }
            set
            {
                _cashFlowProgress = value;
                RaisePropertyChanged(() => CashFlowProgress);
            }
        }

        bool _enableChildAge;
        /// <summary>
        /// Its setter raises no change notice. The value is set during background loading, before
        /// the report is bound.
        /// </summary>
        public bool EnableChildAge
        {
            get { return _enableChildAge; }
            set
            {
                _enableChildAge = value;
            }
        }

        /// <summary>
        /// Runs on the background task. It fetches the combination and copies its headline values
        /// into the bound properties before building the cash flow, so PrepareCashFlow sees the new
        /// PolicyDetails.
        /// </summary>
        void PrepareReport(string id)
        {
            _combination = _service.FindById(id);

            CombinationName = _combination.CombinationPlan.Name;
            Highlights = _combination.CombinationPlan.Highlights;
            // The policy list is replaced outright rather than filled; the setter raises the
            // change notice so PolicyDetails bindings follow the new collection.
            PolicyDetails = new ObservableCollection<PolicyDetail>(_combination.Plans);
            No = _combination.No;
            Date = _combination.Doc;
            TaxRebate = _combination.Holder.IncomeTaxRate;
            // The report number goes into the PDF name. For example, No = 7 gives
            // "Combination7.pdf".
            DestinationFileName = $"Combination{No}.pdf";
            PrepareCashFlow();
        }

        /// <summary>
        /// Does nothing when no cash flow has been built. Otherwise it clears the old period
        /// collections and then swaps in new ones through their setters, so bindings follow the new
        /// collections.
        /// </summary>
        void BindReport()
        {    
            if (_cashFlowRecords != null)
            {
                AccumulationPeriodRecords.Clear();
                BenefitPeriodRecords.Clear();

                // Records below the benefit start age go to accumulation, and the rest go to
                // benefit. For example, with a start age of 60, records at ages 58 and 59 are
                // accumulation, and those at 60 and 61 are benefit. The boundary age belongs to
                // the benefit period.
                var benefitStartAge = _combination.CombinationPlan.BenefitStartAge(_combination);
                var accumulationRecords = _cashFlowRecords.Where(x => x.Age < benefitStartAge).ToList();
                var benefitRecords = _cashFlowRecords.Where(x => x.Age >= benefitStartAge).ToList();

                AccumulationPeriodRecords = new ObservableCollection<CashFlowRecord>(accumulationRecords);
                BenefitPeriodRecords = new ObservableCollection<CashFlowRecord>(benefitRecords);
                UpdateSummary();
            }
        }

        /// <summary>
        /// Only progress sent by a CashFlow instance moves the bar. Messages from any other sender
        /// are ignored.
        /// </summary>
        private void ShowProgressMessage(CashFlowProgressMessage msg)
        {
            if (msg.Sender is CashFlow)
            {
                CashFlowProgress = msg.Progress;
            }
        }

        /// <summary>
        /// Totals are added straight into the backing fields, which raises no notices in the loop.
        /// The notices are then raised together at the end.
        /// </summary>
        private void UpdateSummary()
        {
            // The cover-page and accumulation totals start again from zero, so a second call does
            // not add to the first.
            _coverPageTotalPremium = 0;
            _coverPageTotalServiceTax = 0;
            _coverPageTotalSa = 0;
            _coverPageTotalAccidentSa = 0;
            _coverPageTotalMaturityAmount = 0;

            _accumulationTotalPremium = 0;
            _accumulationTotalTaxBenefit = 0;

            // Cover-page totals come from the combination's own plan list, not from the
            // PolicyDetails collection.
            foreach (var policy in _combination.Plans)
            {
                _coverPageTotalPremium += policy.Premium;
                _coverPageTotalServiceTax += policy.ServiceTax;
                _coverPageTotalSa += policy.Sa;
                _coverPageTotalAccidentSa += policy.AccidentSa;
                _coverPageTotalMaturityAmount += policy.MaturityAmount;
            }

            foreach (var record in _accumulationPeriodRecords)
            {
                // A year's outlay is normal premium plus health premium plus service tax. For
                // example, 5000 + 1200 + 300 adds 6500.
                _accumulationTotalPremium += record.NormalPremium + record.HealthPremium + record.ServiceTax;
                _accumulationTotalTaxBenefit += record.TaxRebate;
            }

            foreach (var benefit in _benefitPeriodRecords)
            {
                // Each benefit-period record adds its outlay, returns and cash in hand to the
                // benefit totals.
                _benefitTotalPremium += benefit.NormalPremium + benefit.HealthPremium + benefit.ServiceTax;
                _benefitTotalReturn += benefit.Returns;
                _benefitTotalCashInHand += benefit.CashInHand;
            }

            RaisePropertyChanged(() => CoverPageTotalPremium);
            RaisePropertyChanged(() => CoverPageTotalServiceTax);
            RaisePropertyChanged(() => CoverPageTotalNetPremium);
            RaisePropertyChanged(() => CoverPageTotalSa);
            RaisePropertyChanged(() => CoverPageTotalAccidentSa);
            RaisePropertyChanged(() => CoverPageTotalMaturityAmount);

            RaisePropertyChanged(() => AccumulationTotalPremium);
            RaisePropertyChanged(() => AccumulationTotalTaxBenefit);

            RaisePropertyChanged(() => BenefitTotalPremium);
            RaisePropertyChanged(() => BenefitTotalReturn);
            RaisePropertyChanged(() => BenefitTotalCashInHand);
        }

        /// <summary>
        /// Builds a plain-text body that ends with Setting.RegName as the signature. Each
        /// AppendLine ends its line with a newline, so the empty calls give blank lines between
        /// parts.
        /// </summary>
        private string GetEmailMessage()
        {
            var strb = new StringBuilder();
            strb.AppendLine("Dear Sir / Madam,");
            strb.AppendLine("");
            strb.AppendLine("Please find the attached Presentation.");
            strb.AppendLine("");
            strb.AppendLine("Regards");
            strb.AppendLine(Setting.RegName);
            return strb.ToString();
        }

        /// <summary>
        /// This is null until PrepareReport has loaded the combination.
        /// </summary>
        public Combination Combination 
        {
            get { return _combination; }
        }
    }
}
