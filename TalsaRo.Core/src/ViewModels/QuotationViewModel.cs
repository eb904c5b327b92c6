/*
 * Drives the quotation entry screen. It holds one Quotation entity, mirrors its number, date,
 * income tax rate and holder into string properties for the view, and each setter's validation
 * writes parsed values back into that entity. Policy rows are edited in an embedded
 * PolicyDetailViewModel. AddToList, DoDeletePolicy and CopyRows change _quotation.PolicyDetails,
 * and UpdateList then rebuilds PolicyDetailRecords and the two totals from it. Holder selection
 * arrives through messenger subscriptions that act only while a flag, set by the holder commands
 * before navigating, is true. Saving validates, persists, announces the quotation, opens its
 * report and closes this screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Riders;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Helpers.Enums;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.ViewModels
{
    public class QuotationViewModel : BasePersistableDataEntryViewModel
    {
        #region Constructor
        private IMvxJsonConverter _jsonConverter;
        private IIdGeneratorService _idGeneratorService;
        private IProspectiveClientService _prospectiveClientService;
        private readonly IQuotationService _quotationService;
        private readonly IPlanFactory _planFactory;
        private readonly IPolicyDetailFactory _policyDetailFactory;
        private readonly IRiderService _riderService;
        /// <summary>
        /// The tokens are kept in fields so the subscriptions live as long as this view model,
        /// because MvvmCross drops a subscription once its token is garbage collected.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenSelectedMessage;
        private MvxSubscriptionToken _mvxMessageProspectiveClientSavedMessage;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// The quotation being edited. Refresh and Prepare replace it, and the field validators
        /// write parsed values into it.
        /// </summary>
        private Quotation _quotation;
        /// <summary>
        /// Set by the holder commands just before navigating away. The message handlers apply an
        /// incoming holder only while it is true, and reset it after any message of their type
        /// arrives.
        /// </summary>
        private bool _ShowOnSaveOfProspectiveClient;

        public QuotationViewModel(IPlanFactory planFactory, IMvxJsonConverter jsonConverter, IRiderService riderService, IIdGeneratorService idGeneratorService,
            IProspectiveClientService prospectiveClientService, IQuotationService quotationService, IPolicyDetailFactory policyDetailFactory, 
            IMvxNavigationService navigationService, IGeneralSettingService generalSettingService)
        {
            _jsonConverter = jsonConverter;
            _idGeneratorService = idGeneratorService;
            _prospectiveClientService = prospectiveClientService;
            _quotationService = quotationService;
            _planFactory = planFactory;
            _policyDetailFactory = policyDetailFactory;
            _riderService = riderService;
            _navigationService = navigationService;
            // The policy editor is created here rather than injected, and is fixed to
            // DataEntryType.Quotation.
            _policyDetailViewModel = new PolicyDetailViewModel(planFactory, DataEntryType.Quotation, riderService, prospectiveClientService, _navigationService, generalSettingService);
            _mvxMessageTokenSelectedMessage = Messenger.Subscribe<SelectedMessage>(msg =>
            {
                SelectedMessageReceived(msg);
            });
            _mvxMessageProspectiveClientSavedMessage = Messenger.Subscribe<ProspectiveClientSavedMessage>(msg =>
            {
                ProspectiveClientSavedMessageReceived(msg);
            });
            // The four copy modes that CopyRows understands; the view's choice is stored in
            // SelectedCopyTypeRecord.
            _options = new ObservableCollection<CopyTypeRecord>()
            {
                new CopyTypeRecord()
                    {Id = CopyType.IncreaseTerm, Name = "Increase Term / PPT"},
                new CopyTypeRecord()
                    {Id = CopyType.DecreaseTerm, Name = "Decrease Term / PPT"},
                new CopyTypeRecord()
                    {Id = CopyType.IncreaseDocByMonth, Name = "Increase DOC by Month"},
                new CopyTypeRecord()
                    {Id = CopyType.IncreaseDocByYear, Name        = "Increase Doc by Year"}
            };
            // Runs last because Refresh needs _idGeneratorService and builds the blank quotation
            // that the property setters write into.
            Refresh();
        }
        #endregion

        /// <summary>
        /// Refresh in the constructor has already created a blank quotation. A non-blank key is
        /// parsed as a Guid, where new Guid throws FormatException on malformed text, and the
        /// stored quotation replaces the blank one. A blank key keeps the new quotation.
        /// </summary>
        public override void Prepare(string key)
        {
            base.Prepare(key);
            if (!string.IsNullOrWhiteSpace(key))
            {
                _quotation = _quotationService.FindById(new Guid(key));
                UpdateViewModel();
            }
        }
        #region Fields

        private bool _isBusy;
        private string _focussedName;

        #endregion

        #region View Model Properties

        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }
            set
            {
                this._isBusy = value;
                this.RaisePropertyChanged(() => this.IsBusy);
            }
        }

        public string FocussedName
        {
            get
            {
                return this._focussedName;
            }
            set
            {
                this._focussedName = value;
                this.RaisePropertyChanged(() => this.FocussedName);
            }
        }

        /// <summary>
        /// Member names double as the Property of each ValidationError and as FocussedName values,
        /// so renaming one changes which errors RemoveErrors clears and which field the view
        /// focuses.
        /// </summary>
        public enum Fields
        {
            No = 0,
            CalculationDate = 1,
            HolderName = 2,
            IncomeTaxRate = 3,
            PlanDetailList = 4,
            All = 5,
            NoOfRows = 6,
            IncrementBy = 7,
        }

        string _no;

        public string No
        {
            get
            {
                return _no;
            }
            set
            {
                // The change check skips validation when the same text is assigned again; valid
                // text reaches _quotation.No through ValidateEnteredNo.
                if (value != _no)
                {
                    this._no = value;
                    UpdateValues(Fields.No);
                    this.RaisePropertyChanged(() => No);
                }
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
                // UpdateValues for HolderName only clears errors filed under that name; the holder
                // entity itself is set by the message handlers.
                if (_holderName != value)
                {
                    this._holderName = value;
                    UpdateValues(Fields.HolderName);
                    this.RaisePropertyChanged(() => this.HolderName);
                }
            }
        }
        string _holderDob;
        /// <summary>
        /// Display only: no validation runs, and nothing is written back to the quotation.
        /// </summary>
        public string HolderDob
        {
            get
            {
                return this._holderDob;
            }

            set
            {
                if (this._holderDob != value)
                {
                    this._holderDob = value;
                    this.RaisePropertyChanged(() => this.HolderDob);
                }

            }
        }
        string _holderAge;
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
                    this.RaisePropertyChanged(() => this.HolderAge);
                }
            }
        }

        string _calculationDate;
        /// <summary>
        /// Parsed into _quotation.Date through UpdateValues; empty text passes and leaves the date
        /// unchanged.
        /// </summary>
        public string CalculationDate
        {
            get
            {
                return this._calculationDate;
            }

            set
            {
                if (this._calculationDate != value)
                {
                    this._calculationDate = value;
                    UpdateValues(Fields.CalculationDate);
                    this.RaisePropertyChanged(() => this.CalculationDate);
                }
            }
        }

        string _incomeTaxRate;
        /// <summary>
        /// Parsed into _quotation.IncomeTaxRate through UpdateValues, which also passes the rate to
        /// the report on save.
        /// </summary>
        public string IncomeTaxRate
        {
            get
            {
                return this._incomeTaxRate;
            }

            set
            {
                if (this._incomeTaxRate != value)
                {
                    this._incomeTaxRate = value;
                    UpdateValues(Fields.IncomeTaxRate);
                    this.RaisePropertyChanged(() => this.IncomeTaxRate);
                }
            }
        }

        string _noOfRows;
        /// <summary>
        /// There is no change check, so every assignment runs UpdateValues. For NoOfRows and
        /// IncrementBy that only clears their own errors and republishes any first error left.
        /// CopyRows parses the raw text later.
        /// </summary>
        public string NoOfRows
        {
            get
            {
                return _noOfRows;
            }
            set
            {
                this._noOfRows = value;
                UpdateValues(Fields.NoOfRows);
                this.RaisePropertyChanged(() => this.NoOfRows);
            }
        }

        string _incrementBy;
        public string IncrementBy
        {
            get
            {
                return _incrementBy;
            }
            set
            {
                this._incrementBy = value;
                UpdateValues(Fields.IncrementBy);
                this.RaisePropertyChanged(() => this.IncrementBy);
            }
        }
        private ObservableCollection<CopyTypeRecord> _options;

        public ObservableCollection<CopyTypeRecord> Options
        {
            get
            {
                return _options;
            }

            set
            {
                _options = value;
                this.RaisePropertyChanged(() => this.Options);
            }
        }

        private CopyTypeRecord _selectedCopyTypeRecord;

        /// <summary>
        /// Must be set before CopyRows copies a row, because CopyRows reads its Id.
        /// </summary>
        public CopyTypeRecord SelectedCopyTypeRecord
        {
            get
            {
                return this._selectedCopyTypeRecord;
            }

            set
            {
                this._selectedCopyTypeRecord = value;
                this.RaisePropertyChanged(() => this.SelectedCopyTypeRecord);
            }
        }
        /// <summary>
        /// Shared editor for single policy rows; DoAddNewPolicy and ShowPolicyDetail reload it, and
        /// AddToList reads its PolicyDetail back.
        /// </summary>
        PolicyDetailViewModel _policyDetailViewModel;
        public PolicyDetailViewModel PolicyDetailViewModel
        {
            get
            {
                return _policyDetailViewModel;
            }

            set
            {
                _policyDetailViewModel = value;
                this.RaisePropertyChanged(() => this.PolicyDetailViewModel);
            }
        }

        decimal _totalAnnualPremium;
        /// <summary>
        /// Display copy of _quotation.PolicyDetails, rebuilt by UpdateList. Validate and DoSummary
        /// read this list rather than the entities.
        /// </summary>
        ObservableCollection<PolicyDetailRecord> _policyDetailRecords = new ObservableCollection<PolicyDetailRecord>();

        /// <summary>
        /// Annual premium including tax summed over all policies. UpdateList writes the backing
        /// field and raises the change itself.
        /// </summary>
        public decimal TotalAnnualPremium
        {
            get
            {
                return _totalAnnualPremium;
            }

            set
            {
                _totalAnnualPremium = value;
                this.RaisePropertyChanged(() => this.TotalAnnualPremium);
            }
        }

        long _totalSa;

        public long TotalSa
        {
            get
            {
                return _totalSa;
            }

            set
            {
                _totalSa = value;
                this.RaisePropertyChanged(() => this.TotalSa);
            }
        }
        /// <summary>
        /// The getter recreates the collection if it was set to null, so UpdateList can always call
        /// Clear on it.
        /// </summary>
        public ObservableCollection<PolicyDetailRecord> PolicyDetailRecords
        {
            get
            {
                return _policyDetailRecords ??
                       (_policyDetailRecords = new ObservableCollection<PolicyDetailRecord>());
            }

            set
            {
                _policyDetailRecords = value;
                this.RaisePropertyChanged(() => this.PolicyDetailRecords);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each getter builds a new MvxCommand on every access.
        /// </summary>
        public ICommand CreateProsectiveClientCommand

        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The flag is raised first so that the ProspectiveClientSavedMessage from the
                    // new-client screen is accepted as the holder.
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
                    // The flag is raised first so that the SelectedMessage coming back from the
                    // register search is accepted as the holder.
                    _ShowOnSaveOfProspectiveClient = true;
                    DoHolderNameSearch();
                });
            }
        }

        private void DoHolderNameSearch()
        {
            _navigationService.Navigate<ProspectiveClientRegisterViewModel, RegisterMode>(RegisterMode.Search);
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
                // The view passes the tapped row as the command parameter.
                return new MvxCommand<PolicyDetailRecord>((PolicyDetailRecord policyDetailRecord) =>
               {
                   ShowPolicyDetail(policyDetailRecord);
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
        /// Validates, saves, publishes QuotationSavedMessage, opens the report for the saved
        /// policies, then closes this screen.
        /// </summary>
        void DoSave()
        {
            // Focus is reset first so that Validate can move it to the first error's field.
            ChangeFocusToDefault();
            Validate();
            // When errors exist nothing is saved or published; they stay in Errors and focus rests
            // on the first one.
            if (Errors.Count == 0)
            {
                try
                {
                    _quotationService.Save(_quotation);
                    Messenger.Publish<QuotationSavedMessage>(new QuotationSavedMessage(this, _quotation));
                    // The policy ids are joined with commas: three policies with ids a, b and c
                    // give "a,b,c", and no policies give an empty string.
                    string Ids = string.Empty;
                    foreach(PolicyDetail policyDetail in _quotation.PolicyDetails)
                    {
                        if(!string.IsNullOrWhiteSpace(Ids))
                        {
                            Ids += ",";
                        }
                        Ids += policyDetail.Id.ToString();
                    }
                    // The report is opened before this screen closes; any exception from these
                    // steps is caught below and shown as a save error.
                    _navigationService.Navigate<QuotationReportViewModel, QuotationReportParam>(
                        new QuotationReportParam
                        {
                            Ids = Ids,
                            IncomeTax = _quotation.IncomeTaxRate.ToString(),
                            DataEntryType = DataEntryType.Quotation
                        });
                    _navigationService.Close(this);
                }
                catch (Exception e)
                {
                    // Save failures are filed under Fields.No, so they appear against the number
                    // field.
                    Errors.Add(new ValidationError("Error While Saving. " + e.Message, Fields.No.ToString()));
                }
            }
        }

        public ICommand SummaryCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoSummaryAsync();
                });
            }
        }
        /// <summary>
        /// Unlike DoSave, a validation failure here publishes the first error as an
        /// ApplicationExceptionMessage instead of only leaving it in Errors.
        /// </summary>
        public async Task DoSummaryAsync()
        {
            ChangeFocusToDefault();
            Validate();
            if (Errors.Count > 0)
            {
                Messenger.Publish<ApplicationExceptionMessage>(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
            }
            else
            {
                IsBusy = true;
                // DoSummary runs on a thread-pool task, and IsBusy stays true until that task
                // finishes.
                await Task.Factory.StartNew(() => DoSummary());
                IsBusy = false;
            }
        }
        private void DoSummary()
        {
            // The display records are serialized, not the entities, and sent as the "summary"
            // entry together with the result type.
            string summaryRecords = _jsonConverter.SerializeObject(_policyDetailRecords);
            _navigationService.Navigate<CalculatorResultViewModel,Dictionary<string,string>>(
                new Dictionary<string, string>()
                {
                    { "summary", summaryRecords},
                    { "type", CalculatorResultType.MedicalCalculator.ToString()}
                });
        }

        public ICommand CopyRowsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    CopyRowsAsync();
                });
            }
        }
        /// <summary>
        /// Exceptions from CopyRows are published against the NoOfRows field. The finally block
        /// rebuilds the list either way, so copies added before a failure still appear.
        /// </summary>
        private async Task CopyRowsAsync()
        {
            IsBusy = true;
            try
            {
                await Task.Factory.StartNew(() => CopyRows());
            }
            catch (Exception e)
            {
                Messenger.Publish<ApplicationExceptionMessage>(new ApplicationExceptionMessage(this, Fields.NoOfRows.ToString(), e.Message));
            }
            finally
            {
                UpdateList();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Copies the first selected row NoOfRows times. Each copy is shifted by IncrementBy
        /// multiplied by the copy's position, using the selected copy mode, and only copies that
        /// pass validation are appended to _quotation.PolicyDetails.
        /// </summary>
        private void CopyRows()
        {
            foreach (PolicyDetailRecord policyDetailRecord in this.PolicyDetailRecords)
            {
                if (policyDetailRecord.Selected)
                {
                    int incrementBy = 0;
                    // Text that fails to parse leaves 0, so an empty IncrementBy makes copies with
                    // an unchanged term or date.
                    int.TryParse(_incrementBy, out incrementBy);
                    int noOfRowsTemp = 0;
                    int.TryParse(_noOfRows, out noOfRowsTemp);
                    // Zero, negative or unparsable NoOfRows ends the outer loop, so nothing is
                    // copied.
                    if (noOfRowsTemp <= 0)
                    {
                        break;
                    }

                    // i runs from 1, and every copy starts again from the source record, so the
                    // offsets grow as incrementBy * i. For example, term 20 with IncrementBy 5 and
                    // NoOfRows 3 gives terms 25, 30 and 35.
                    for (int i = 1; i <= noOfRowsTemp; i++)
                    {
                        PolicyDetail policyDetail = this._policyDetailFactory.CreateInstanceWithNewId(policyDetailRecord);
                        // A null SelectedCopyTypeRecord throws here, and the exception is reported
                        // by CopyRowsAsync.
                        if (SelectedCopyTypeRecord.Id == CopyType.IncreaseTerm)
                        {
                            policyDetail.Term = policyDetail.Term + (incrementBy * i);
                            // If the plan allows a single premium-paying term, that term is taken.
                            // If it allows several and the new term is one of them, Ppt follows
                            // the term. Otherwise the copied Ppt stays.
                            IList<int> ppts = policyDetail.Plan.Ppt(policyDetail);
                            if (ppts.Count == 1)
                            {
                                policyDetail.Ppt = ppts[0];
                            }
                            else if (ppts.IndexOf(policyDetail.Term) > -1)
                            {
                                policyDetail.Ppt = policyDetail.Term;
                            }
                        }
                        else if (SelectedCopyTypeRecord.Id == CopyType.DecreaseTerm)
                        {
                            // Term 20 with IncrementBy 5 and NoOfRows 3 gives terms 15, 10 and 5.
                            policyDetail.Term = policyDetail.Term - (incrementBy * i);
                            IList<int> ppts = policyDetail.Plan.Ppt(policyDetail);
                            if (ppts.Count == 1)
                            {
                                policyDetail.Ppt = ppts[0];
                            }
                            else if (ppts.IndexOf(policyDetail.Term) > -1)
                            {
                                policyDetail.Ppt = policyDetail.Term;
                            }
                        }
                        else if (SelectedCopyTypeRecord.Id == CopyType.IncreaseDocByYear)
                        {
                            policyDetail.Doc = policyDetail.Doc.AddYears(incrementBy * i);
                        }
                        else if (SelectedCopyTypeRecord.Id == CopyType.IncreaseDocByMonth)
                        {
                            // IncrementBy 2 with NoOfRows 3 shifts the DOC by 2, 4 and 6 months.
                            policyDetail.Doc = Helper.AddMonths(policyDetail.Doc, incrementBy * i);
                        }
                        // Riders are rebuilt instead of copied, so their term, Ppt and amount are
                        // worked out for the copy's own DOC and term.
                        foreach (RiderDetailRecord riderDetailRecord in policyDetailRecord.Riders)
                        {
                            IRider rider = this._riderService.FindRiderById(riderDetailRecord.RiderId);
                            Member member = null;
                            // The rider's member is matched by Id among the copy's members; it
                            // stays null if none matches.
                            foreach (PolicyMember policyMember in policyDetail.Members)
                            {
                                if (policyMember.Member.Id == riderDetailRecord.Member.Id)
                                {
                                    member = policyMember.Member;
                                    break;
                                }
                            }
                            // Sa comes from rider.MaxAmount over all the quotation's policies,
                            // including copies already appended in this loop.
                            RiderDetail riderDetail = new RiderDetail()
                            {
                                Rider = rider,
                                Member = member,
                                Term = rider.Term(policyDetail, member, policyDetail.Doc),
                                Ppt = rider.Ppt(policyDetail, member, policyDetail.Doc),
                                Sa = rider.MaxAmount(policyDetail, _quotation.PolicyDetails)
                            };
                            policyDetail.AddRiderDetail(riderDetail);
                        }
                        // Fup and bonus rate are recomputed because the DOC or term may differ
                        // from the source row.
                        policyDetail.Fup = policyDetail.MaxFupPossible;
                        policyDetail.BonusRate = policyDetail.Plan.BonusRate(policyDetail, policyDetail.Doc);
                        if (policyDetail.Plan.IsDifferentBonusRateAfterPptApplicable)
                        {
                            policyDetail.BonusRateAfterPpt = policyDetail.BonusRateAfterPpt;
                        }
                        // The first copy that fails validation stops any further copies; copies
                        // appended before it remain.
                        ValidationResult valResult = policyDetail.Validator.Validate(policyDetail);
                        if (!valResult.IsValid)
                        {
                            break;
                        }
                        // The premium is computed only for a copy that passed validation, just
                        // before it is appended.
                        policyDetail.Premium = policyDetail.Plan.Premium(policyDetail, policyDetail.Doc, decimal.Zero);
                        _quotation.PolicyDetails.Add(policyDetail);
                    }
                    // Only the first selected row is processed; any later selections are ignored.
                    break;
                }
            }
        }
        #endregion

        #region Validation

        private void UpdateValues(Fields valueChanged)
        {
            ValidateEnteredValues(valueChanged);
        }

        /// <summary>
        /// Clears the field's old errors and re-parses only that field. It then publishes the first
        /// error still present, which may belong to another field, and returns true only when no
        /// error remains.
        /// </summary>
        private bool ValidateEnteredValues(Fields field)
        {
            RemoveErrors(field);
            if (field == Fields.No)
            {
                ValidateEnteredNo();
            }
            if (field == Fields.CalculationDate)
            {
                ValidateEnteredCalculationDate();
            }

            if (field == Fields.IncomeTaxRate)
            {
                ValidateIncomeTaxRate();
            }

            if (Errors.Count > 0)
            {
                Messenger.Publish<ApplicationExceptionMessage>(new ApplicationExceptionMessage(this,
                    Errors[0].Property, Errors[0].Message));
            }
            return Errors.Count == 0;

        }

        /// <summary>
        /// Empty text passes without touching _quotation.Date; unparsable text adds an error and
        /// also leaves the date unchanged.
        /// </summary>
        private bool ValidateEnteredCalculationDate()
        {
            if (!string.IsNullOrEmpty(_calculationDate))
            {
                DateTime calcDate;
                if (!Helper.DateParse(_calculationDate, out calcDate))
                {
                    Errors.Add(new ValidationError("Invalid Calculation On", Fields.CalculationDate.ToString()));

                    return false;
                }
                _quotation.Date = calcDate;
            }
            return true;
        }

        /// <summary>
        /// "12" sets _quotation.No to 12, "abc" adds an error, and empty text passes while keeping
        /// the previous number.
        /// </summary>
        private bool ValidateEnteredNo()
        {
            if (!string.IsNullOrEmpty(_no))
            {
                int noTemp;
                if (!int.TryParse(_no, out noTemp))
                {
                    Errors.Add(new ValidationError("Enter Valid numbers only",
                        Fields.No.ToString()));
                    return false;
                }
                _quotation.No = noTemp;
            }
            return true;
        }

        /// <summary>
        /// Parsed with decimal.TryParse, which uses the current culture's number format; for
        /// example "7.5" sets the rate to 7.5.
        /// </summary>
        private bool ValidateIncomeTaxRate()
        {
            if (!string.IsNullOrWhiteSpace(_incomeTaxRate))
            {
                decimal incomeTaxRateTemp = 0;
                if (!decimal.TryParse(_incomeTaxRate, out incomeTaxRateTemp))
                {
                    Errors.Add(new ValidationError("Enter correct income Tax Rate",
                        Fields.IncomeTaxRate.ToString()));
                    return false;
                }
                _quotation.IncomeTaxRate = incomeTaxRateTemp;
            }
            return true;
        }

        /// <summary>
        /// Fields.All clears everything. Otherwise the loop runs backwards so RemoveAt does not
        /// skip the entry that moves into the removed slot.
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
                return;
            }
            string property = field.ToString();
            for (int i = Errors.Count - 1; i >= 0; i--)
            {
                if (Errors[i].Property == property)
                {
                    Errors.RemoveAt(i);
                }
            }
        }
        #endregion 

        #region Public Methods

        /// <summary>
        /// Resets the screen to a new, empty quotation dated today, with a fresh temporary number
        /// from the id generator.
        /// </summary>
        public override void Refresh()
        {
            Errors.Clear();
            _quotation = new Quotation();
            // Assigned after the new Quotation exists, so the setter's validation writes the
            // generated number into _quotation.No.
            No = _idGeneratorService.NextTempNo(BookType.QUOTATION).ToString();
            HolderName = string.Empty;
            _quotation.Date = DateTime.Today;
            // The field is set first, so the CalculationDate setter below finds no change and
            // skips validation; _quotation.Date comes from the line above.
            _calculationDate = DateTime.Today.ToString(Constants.DATEFORMAT);
            CalculationDate = DateTime.Today.ToString(Constants.DATEFORMAT);
            _policyDetailRecords.Clear();
            FocussedName = "No";
            _ShowOnSaveOfProspectiveClient = false;
        }

        public void ChangeFocusToDefault()
        {
            FocussedName = "No";
        }

        /// <summary>
        /// Checks that must hold before a policy row can be added: a date and a holder. Focus moves
        /// to the first failing field.
        /// </summary>
        public void ValidateForNewPolicyDetail()
        {
            RemoveErrors(Fields.All);
            // DateTime.MinValue is treated as no date.
            if (_quotation.Date == DateTime.MinValue)
            {
                Errors.Add(new ValidationError("Date should not be empty", Fields.CalculationDate.ToString()));
            }
            if (_quotation.PolicyMember == null)
            {
                Errors.Add(new ValidationError("Holder should not be empty", Fields.HolderName.ToString()));
            }
            if (Errors.Count > 0)
            {
                FocussedName = Errors[0].Property;
            }
        }

        public void Validate()
        {
            RemoveErrors(Fields.All);

            // This call clears all errors again itself, so only errors found from here on remain.
            ValidateForNewPolicyDetail();

            // The display list is counted, so it must have been rebuilt by UpdateList after the
            // last change to the entities.
            if (_policyDetailRecords.Count == 0)
            {
                Errors.Add(new ValidationError("Policy Details not entered", Fields.PlanDetailList.ToString()));
            }

            if (Errors.Count > 0)
            {
                FocussedName = Errors[0].Property;
            }
        }

        /// <summary>
        /// Requires _quotation.PolicyMember to be set, because the holder is copied into the new
        /// row; a null holder throws here. The new row has today's DOC and the holder as its only
        /// member.
        /// </summary>
        private void DoAddNewPolicy()
        {
            PolicyDetailRecord policyDetailRecord = new PolicyDetailRecord();
            policyDetailRecord.Doc = DateTime.Today;
            policyDetailRecord.Members.Add(
                new PolicyMemberRecord()
                {
                    Id = BaseEntity.NewKey(),
                    Member = _quotation.PolicyMember.CopyForNavigation(),
                    MemberType = MemberType.Holder
                });

            // The editor is reset before loading the row, and then given the quotation's policy
            // list.
            this.PolicyDetailViewModel.Refresh();
            this.PolicyDetailViewModel.TransferFromDto(policyDetailRecord);
            this.PolicyDetailViewModel.PolicyDetails = _quotation.PolicyDetails;
        }

        /// <summary>
        /// Copies the editor's policy, prices it and replaces the matching entry or appends it,
        /// then rebuilds the display list and totals and moves focus to the list.
        /// </summary>
        public void AddToList()
        {
            PolicyDetail policyDetailTemp = this.PolicyDetailViewModel.PolicyDetail.Copy(false);
            policyDetailTemp.Premium = policyDetailTemp.Plan.Premium(policyDetailTemp, policyDetailTemp.Doc, decimal.Zero);
            bool found = false;
            for (int i = 0; i < _quotation.PolicyDetails.Count; i++)
            {
                // The match uses the == operator against the editor's current PolicyDetail; with
                // no match the copy is appended as a new policy.
                if (_quotation.PolicyDetails[i] == this.PolicyDetailViewModel.PolicyDetail)
                {
                    _quotation.PolicyDetails[i] = policyDetailTemp;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                _quotation.PolicyDetails.Add(policyDetailTemp);
            }
            UpdateList();
            this.RaisePropertyChanged(() => this.PolicyDetailRecords);
            FocussedName = "PolicyList";
        }
        /// <summary>
        /// Loads the tapped row into the editor and publishes ShowPolicyDetailMessage so the view
        /// can show the editor.
        /// </summary>
        private void ShowPolicyDetail(PolicyDetailRecord policyDetailRecord)
        {
            this.PolicyDetailViewModel.Refresh();
            this.PolicyDetailViewModel.PolicyDetails = _quotation.PolicyDetails;
            this.PolicyDetailViewModel.TransferFromDto(policyDetailRecord);
            Messenger.Publish<ShowPolicyDetailMessage>(new ShowPolicyDetailMessage(this, policyDetailRecord));
        }

        /// <summary>
        /// The loop runs backwards so removing rows does not shift rows that are still to be
        /// checked. Entities are matched to rows by Id.
        /// </summary>
        private void DoDeletePolicy()
        {
            for (int i = _policyDetailRecords.Count - 1; i >= 0; i--)
            {
                if (_policyDetailRecords[i].Selected)
                {
                    foreach (PolicyDetail policyDetail in _quotation.PolicyDetails)
                    {
                        if (policyDetail.Id == _policyDetailRecords[i].Id)
                        {
                            _quotation.PolicyDetails.Remove(policyDetail);
                            // The loop stops right after Remove, so the foreach does not continue
                            // over a collection that has just changed.
                            break;
                        }
                    }
                    _policyDetailRecords.Remove(_policyDetailRecords[i]);
                }
            }
            // The list is rebuilt from the entities anyway, which also recalculates the totals
            // after removal.
            UpdateList();
        }
        #endregion

        #region Message Receivers

        /// <summary>
        /// Accepts a holder only from the register screen and only after HolderNameSearchCommand or
        /// CreateProsectiveClientCommand raised the flag; an unknown id is ignored.
        /// </summary>
        private void SelectedMessageReceived(SelectedMessage msg)
        {
            if (msg.Sender is ProspectiveClientRegisterViewModel && _ShowOnSaveOfProspectiveClient)
            {
                ProspectiveClient prospectiveClient = _prospectiveClientService.FindById(msg.StringValue);
                if(prospectiveClient != null)
                { 
                    _quotation.PolicyMember = prospectiveClient;
                    HolderName = prospectiveClient.Name;
                    HolderDob =  prospectiveClient.Dob.ToString(Constants.DATEFORMAT);
                    // Age is taken at the quotation's calculation date, not at today's date.
                    HolderAge = Helper.Age(true, prospectiveClient.Dob, _quotation.Date).ToString();
                }
            }
            // The flag is reset after every SelectedMessage, even one from another sender.
            _ShowOnSaveOfProspectiveClient = false;
        }
        private void ProspectiveClientSavedMessageReceived(ProspectiveClientSavedMessage msg)
        {
            // Accepts the saved client as holder only when it comes from the new-client screen,
            // the flag is raised and the message carries a client.
            if (msg.Sender is ProspectiveClientViewModel && _ShowOnSaveOfProspectiveClient && msg.ProspectiveClient != null)
            {
                _quotation.PolicyMember = msg.ProspectiveClient;
                HolderName = msg.ProspectiveClient.Name;
                HolderDob = msg.ProspectiveClient.Dob.ToString(Constants.DATEFORMAT);
                HolderAge = Helper.Age(true, msg.ProspectiveClient.Dob, _quotation.Date).ToString();
            }
            _ShowOnSaveOfProspectiveClient = false;
        }

        #endregion

        #region Update ViewModels

        /// <summary>
        /// Assigns through the property setters, so the number, date and tax rate are re-parsed and
        /// written back into _quotation. It requires _quotation.PolicyMember to be set.
        /// </summary>
        private void UpdateViewModel()
        {
            No = _quotation.No.ToString();
            CalculationDate = _quotation.Date.ToString(Constants.DATEFORMAT);
            HolderName = _quotation.PolicyMember.Name;
            HolderDob = _quotation.PolicyMember.Dob.ToString(Constants.DATEFORMAT);
            HolderAge = Helper.Age(true, _quotation.PolicyMember.Dob, _quotation.Date).ToString();
            IncomeTaxRate = _quotation.IncomeTaxRate.ToString();
            UpdateList();
        }

        /// <summary>
        /// Rebuilds the display rows and both totals from _quotation.PolicyDetails. For example,
        /// two policies with Sa 100000 and 250000 give TotalSa 350000. Each annual premium comes
        /// from PremiumWithTax and Mode through Helper.AnnualPremium.
        /// </summary>
        private void UpdateList()
        {
            PolicyDetailRecords.Clear();
            _totalSa = 0;
            _totalAnnualPremium = 0;
            foreach (PolicyDetail policyDetail in _quotation.PolicyDetails)
            {
                _totalAnnualPremium = _totalAnnualPremium + Helper.AnnualPremium(policyDetail.PremiumWithTax, policyDetail.Mode);
                _totalSa = _totalSa + policyDetail.Sa;
                PolicyDetailRecords.Add(policyDetail.CopyForNavigation());
            }
            // The backing fields were written directly above, so the change notices are raised
            // once here after the totals are complete.
            this.RaisePropertyChanged(() => this.TotalAnnualPremium);
            this.RaisePropertyChanged(() => this.TotalSa);
        }
        #endregion
    }
}
