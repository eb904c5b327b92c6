/*
 * Collects a policy's late-fee inputs as text, parses each edited field into a shared
 * PolicyDetail, and keeps InstallmentsPaid and InstallmentsPending in step with the FUP, the
 * calculation date and the mode. Each setter that sees a real change runs UpdateValues, which
 * first validates that field and publishes its first error, then dispatches to one per-field
 * handler. A plan chosen on the search view arrives as a PlanSelectedMessage and loads that plan's
 * modes. SummaryCommand revalidates the whole form, then serializes a LateFeeCalculatorRecord to
 * JSON and navigates to the result view model with it.
 */
using System;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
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

namespace TalsaRo.Core.ViewModels
{
    public class LateFeeCalculatorViewModel : BaseEntryFormViewModel
    {
        /// <summary>
        /// The names double as the Property key of each ValidationError and as FocussedName values,
        /// so renaming one changes which errors RemoveErrors finds and where focus goes;
        /// InstallmentPaid only keys errors, and All makes RemoveErrors clear the whole list.
        /// </summary>
        public enum Fields
        {
            HolderName,
            PlanNo,
            Doc,
            PlanMode,
            Premium,
            Fup,
            CalculationDate,
            InstallmentPaid,
            All
        }

        #region Private Members

        private IPlanFactory _planFactory;

        /// <summary>
        /// Holds the parsed values that the change handlers build up from the text fields;
        /// Initialize replaces it, and DoSummary and the installment checks read from it.
        /// </summary>
        private PolicyDetail _policyDetail;

        /// <summary>
        /// The token is kept in a field because an MvvmCross messenger subscription lasts only as
        /// long as its token is referenced.
        /// </summary>
        private MvxSubscriptionToken _mvxMessageTokenPlanSelected;

        private IMvxNavigationService _navigationService;

        private IMvxJsonConverter _jsonConverter;

        private bool _isBusy;

        private string _focussedName;

        private string _holderName;

        // Plan No
        public string _planNo;

        // Plan Name
        private string _planName;

        // DOC
        private string _doc;

        // Mode
        private ModeRecord _mode;

        private ObservableCollection<ModeRecord> _modes = new ObservableCollection<ModeRecord>();

        // Premium
        private string _premium;

        // FUP
        private string _fup;

        // Calculation Date
        private string _calculationDate;

        private string _installmentsPending;

        private string _installmentsPaid;
        #endregion

        #region Constructor

        public LateFeeCalculatorViewModel(IPlanFactory planFactory, IMvxJsonConverter jsonConverter, IMvxNavigationService navigationService)
        {
            _planFactory = planFactory;
            _jsonConverter = jsonConverter;

            _navigationService = navigationService;

            // Each PlanSelectedMessage sets PlanNo from the selected plan and reloads its modes.
            _mvxMessageTokenPlanSelected = Messenger.Subscribe<PlanSelectedMessage>((msg) =>
            {
                PlanMessageReceived(msg);
            });
            // Sets the calculation date to today before any input arrives.
            Initialize();
        }

        #endregion

        #region Public Properties

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        // Focussed Name
        public string FocussedName
        {
            get { return _focussedName; }
            set { _focussedName = value; RaisePropertyChanged(() => FocussedName); }
        }

        // Holder Name
        public string HolderName
        {
            get { return _holderName; }
            set { _holderName = value; RaisePropertyChanged(() => HolderName); }
        }

        // Plan No
        public string PlanNo
        {
            get
            {
                return _planNo;
            }
            set
            {
                // Assigning the same text is ignored, so UpdateValues runs only on a real change,
                // and PolicyDetail is updated before the view is notified of the new value.
                if (_planNo != value)
                {
                    _planNo = value;
                    UpdateValues(Fields.PlanNo);
                    RaisePropertyChanged(() => PlanNo);
                }
            }
        }

        // Plan Name
        public string PlanName
        {
            get
            {
                // Null and empty both come back as empty text, so bindings never see null.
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

        // Plan Search
        public ICommand PlanSearchCommand
        {
            get
            {
                // A new command is built on each read; the search view reports its choice back
                // through PlanSelectedMessage, not through a return value.
                return new MvxCommand(() =>
                {
                    _navigationService.Navigate<PlanSearchViewModel, PlanSearchViewModelParam>(null);
                });
            }
        }

        // Doc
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

        // Mode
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

        // Modes
        public ObservableCollection<ModeRecord> Modes
        {
            get
            {
                // UpdateMode, UpdateGeneralMode and Refresh mutate this same collection in place,
                // so the view also updates through the collection's own notifications.
                return _modes ?? new ObservableCollection<ModeRecord>();
            }
            set
            {
                _modes = value;
                RaisePropertyChanged(() => Modes);
            }
        }

        // Premium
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

        // FUP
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

        // Calculation Date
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
                    UpdateValues(Fields.CalculationDate);
                    RaisePropertyChanged(() => CalculationDate);
                }
            }
        }

        /// <summary>
        /// Outside Refresh, only ComputeInstallments sets this, and it writes the same count as
        /// InstallmentsPaid.
        /// </summary>
        public string InstallmentsPending
        {
            get { return _installmentsPending; }
            set
            {
                if (_installmentsPending != value)
                {
                    _installmentsPending = value;
                    RaisePropertyChanged(() => InstallmentsPending);
                }
            }
        }

        /// <summary>
        /// Starts as the computed count and may be lowered by the user; Validate rejects a value
        /// above the computed count, and DoSummary parses it as an integer.
        /// </summary>
        public string InstallmentsPaid
        {
            get { return _installmentsPaid; }
            set
            {
                if (_installmentsPaid != value)
                {
                    _installmentsPaid = value;
                    RaisePropertyChanged(() => InstallmentsPaid);
                }
            }
        }
        #endregion

        #region Public Commands

        // Summary Command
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

        // Do Summary
        public async System.Threading.Tasks.Task DoSummaryAsync()
        {
            // UpdatePolicyDetail only moves focus to HolderName; PolicyDetail itself was filled
            // field by field as each value changed.
            UpdatePolicyDetail();
            Validate();
            // Validate adds errors in the order of its checks, so the message shows the first
            // failed check, e.g. an empty Doc before an empty PlanNo.
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this,
                Errors[0].Property, Errors[0].Message));
            }
            else
            {
                IsBusy = true;
                // DoSummary runs on a task-pool thread while IsBusy stays true, and IsBusy returns
                // to false once it completes.
                await System.Threading.Tasks.Task.Factory.StartNew(() => DoSummary());
                IsBusy = false;
            }
        }

        #endregion

        #region Private Methods

        // DoSummary
        private void DoSummary()
        {
            // Dates, mode and premium come from the parsed PolicyDetail, while holder name, plan
            // number and installments paid are taken from the text properties.
            LateFeeCalculatorRecord summaryObj = new LateFeeCalculatorRecord();
            summaryObj.HolderName = HolderName;
            summaryObj.PlanNo = PlanNo;
            summaryObj.Doc = _policyDetail.Doc;
            summaryObj.Mode = _policyDetail.Mode;
            summaryObj.Premium = _policyDetail.Premium;
            summaryObj.Fup = _policyDetail.Fup;
            summaryObj.CalculationOn = _policyDetail.CalculationOn;
            // Validate has already parsed this same text with int.Parse, so it is known to be a
            // whole number by the time DoSummary runs.
            summaryObj.InstallmentPaid = int.Parse(InstallmentsPaid);


            var summaryJson = _jsonConverter.SerializeObject(summaryObj);
            // The result view model receives the JSON under "summary" and the calculator kind
            // under "type".
            _navigationService.Navigate<CalculatorResultViewModel, Dictionary<string, string>>(new Dictionary<string, string>
            {
                { "summary", summaryJson },
                { "type", CalculatorResultType.LateFee.ToString() }
            });
        }
        // UpdateValues
        private void UpdateValues(Fields valueChanged)
        {
            // Validation runs first so that the field's old errors are cleared and any new one is
            // published, even when the handler below then ignores the value.
            ValidateEnteredValues(valueChanged);

            // Only one handler runs per change; HolderName, InstallmentPaid and All have none and
            // stop after validation.
            if (Fields.Doc == valueChanged)
            {
                DocChange();
                return;
            }
            if (Fields.CalculationDate == valueChanged)
            {
                CalculationDateChange();
                return;
            }
            if (Fields.PlanNo == valueChanged)
            {
                PlanNoChange();
                return;
            }
            if (Fields.PlanMode == valueChanged)
            {
                ModeChange();
                return;
            }
            if (Fields.Premium == valueChanged)
            {
                PremiumChange();
                return;
            }
            if (Fields.Fup == valueChanged)
            {
                FupChange();
                return;
            }
        }

        // Validate
        private bool ValidateEnteredValues(Fields field)
        {
            // Clearing this field's earlier errors first lets a corrected value remove its old
            // message, while errors of other fields stay.
            RemoveErrors(field);

            if (field == Fields.Doc)
            {
                ValidateEnteredDoc();
            }
            if (field == Fields.PlanNo)
            {
                ValidateEnteredPlanNo();
            }
            if (field == Fields.Fup)
            {
                ValidateEnteredFup();
            }
            if (field == Fields.CalculationDate)
            {
                ValidateEnteredCalculationDate();
            }
            // The published message is the first error in the whole list, which can belong to
            // another field that is still invalid.
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this,
                Errors[0].Property, Errors[0].Message));
                return false;
            }
            return (Errors.Count == 0);
        }

        private bool ValidateEnteredPlanNo()
        {
            if (!string.IsNullOrEmpty(_planNo))
            {
                try
                {
                    // A plan number passes exactly when the factory returns without throwing; the
                    // exception's message becomes the error text shown.
                    _planFactory.CreateInstance(_planNo);
                }
                catch (Exception ex)
                {
                    Errors.Add(new ValidationError(ex.Message, Fields.PlanNo.ToString()));
                    return false;
                }
            }
            return true;
        }

        private bool ValidateEnteredDoc()
        {
            DateTime dt;
            // Empty text counts as valid here, because only Validate reports empty dates;
            // Helper.DateParse decides which date texts pass. The FUP and calculation-date checks
            // below follow the same rule.
            if (!string.IsNullOrEmpty(_doc) && !Helper.DateParse(_doc, out dt))
            {
                Errors.Add(new ValidationError("Invalid Doc", Fields.Doc.ToString()));
                return false;
            }

            return true;
        }

        private bool ValidateEnteredFup()
        {
            DateTime dt;
            if (!string.IsNullOrEmpty(_fup) && !Helper.DateParse(_fup, out dt))
            {
                Errors.Add(new ValidationError("Invalid FUP", Fields.Fup.ToString()));
                return false;
            }

            return true;
        }

        private bool ValidateEnteredCalculationDate()
        {
            DateTime dt;
            if (!string.IsNullOrEmpty(_calculationDate) && !Helper.DateParse(_calculationDate, out dt))
            {
                Errors.Add(new ValidationError("Invalid Calculation On", Fields.CalculationDate.ToString()));
                return false;
            }

            return true;
        }
        // DocChange
        private void DocChange()
        {
            // An unparsable date keeps the previous Doc in PolicyDetail, and an empty one only
            // moves focus back to Doc without clearing it. Doc does not trigger
            // ComputeInstallments, even though that method waits for Doc to be set, so the count
            // appears only on the next FUP, date or mode change.
            if (!string.IsNullOrEmpty(_doc))
            {
                DateTime dt;
                if (Helper.DateParse(_doc, out dt))
                {
                    _policyDetail.Doc = dt;
                }
            }
            else
            {
                FocussedName = "Doc";
            }
        }

        // PlanNoChange
        private void PlanNoChange()
        {
            // An empty plan number leaves the plan, name and modes as they were.
            if (!string.IsNullOrEmpty(_planNo))
            {
                try
                {
                    // On success, the plan's name is shown and its own modes are loaded.
                    _policyDetail.Plan = _planFactory.CreateInstance(_planNo);
                    PlanName = _policyDetail.Plan.Name;
                    UpdateMode();
                }
                catch (Exception)
                {
                    // The error that ValidateEnteredPlanNo added has already been published, so
                    // only the list entry is removed, and the generic mode list is offered
                    // instead.
                    RemoveErrors(Fields.PlanNo);
                    PlanName = "";
                    UpdateGeneralMode();
                }
            }
        }

        // Calculation Date Change
        private void CalculationDateChange()
        {
            DateTime dt;
            if (!string.IsNullOrEmpty(_calculationDate))
            {
                // A new calculation date that parses updates PolicyDetail and recomputes
                // installments; an unparsable one keeps the previous date.
                if (Helper.DateParse(_calculationDate, out dt))
                {
                    _policyDetail.CalculationOn = dt;
                    ComputeInstallments();
                }
            }
        }
        // Fup Change
        private void FupChange()
        {
            DateTime dt;
            if (!string.IsNullOrEmpty(_fup))
            {
                if (Helper.DateParse(_fup, out dt))
                {
                    _policyDetail.Fup = dt;
                    ComputeInstallments();
                }
            }
        }

        // Premium Change
        private void PremiumChange()
        {
            decimal premium;
            premium = 0;
            // decimal.TryParse uses the current culture: e.g. "1250.50" sets 1250.50, while "abc"
            // or empty text sets zero. The premium does not affect the installment count.
            if (decimal.TryParse(_premium, out premium))
            {
                _policyDetail.Premium = premium;
            }
            else
            {
                _policyDetail.Premium = decimal.Zero;
            }
        }

        // Mode Change
        private void ModeChange()
        {
            // A null selection, as Refresh assigns, keeps the previous mode in PolicyDetail.
            if (_mode != null)
            {
                _policyDetail.Mode = _mode.Id;
                ComputeInstallments();
            }
        }

        // UpdateMode
        private void UpdateMode()
        {
            if (_policyDetail.Plan != null)
            {
                // The plan lists its allowed modes for PolicyDetail.Ppt.
                IList<Mode> modes = _policyDetail.Plan.Mode(_policyDetail.Ppt);
                _modes.Clear();
                foreach (Mode mode in modes)
                {
                    _modes.Add(new ModeRecord
                    {
                        Id = mode,
                        ModeString = mode.ToString()
                    });
                }
                // The first listed mode becomes PolicyDetail's default, but _mode is left as it
                // was, so PlanMode still reports the earlier selection until the user picks again.
                if (_modes.Count > 0)
                {
                    _policyDetail.Mode = _modes[0].Id;
                }
            }
            else
            {
                _modes.Clear();
            }
            // Raising both makes the view rebind the list and its selection.
            RaisePropertyChanged(() => Modes);
            RaisePropertyChanged(() => PlanMode);
        }

        // Initialize
        public void Initialize()
        {
            // A fresh PolicyDetail drops every previously parsed date, mode, premium and plan.
            _policyDetail = new PolicyDetail();
            _policyDetail.CalculationOn = DateTime.Today;
            // The field is set before the property, so the setter below finds no change and
            // neither runs UpdateValues nor raises a notification.
            _calculationDate = _policyDetail.CalculationOn.ToString(Constants.DATEFORMAT);
            this.CalculationDate = _policyDetail.CalculationOn.ToString(Constants.DATEFORMAT);
        }

        // RemoveErrors
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
            }
            else
            {
                string fieldStr = field.ToString();
                // Walking backwards keeps the indices of unvisited entries valid as RemoveAt
                // shifts later ones down.
                for (int loop = Errors.Count - 1; loop >= 0; loop--)
                {
                    if (Errors[loop].Property == fieldStr)
                    {
                        Errors.RemoveAt(loop);
                    }
                }
            }
        }

        // Plan Message Received
        private void PlanMessageReceived(PlanSelectedMessage msg)
        {
            // If the same plan number is picked again, the setter does nothing, so UpdateValues is
            // called directly; for a new number it runs twice.
            PlanNo = msg.Plan.No;
            UpdateValues(Fields.PlanNo);
        }

        // Compute the No of installments
        private void ComputeInstallments()
        {
            // Dates still at DateTime.MinValue count as unset, so the count appears only after
            // Doc, FUP and calculation date have all parsed.
            if (_policyDetail.Doc != DateTime.MinValue &&
                _policyDetail.Fup != DateTime.MinValue &&
                _policyDetail.CalculationOn != DateTime.MinValue)
            {
                string installments;
                // Doc is checked above but not used; the count comes from the FUP, the calculation
                // date and the mode, and the same text goes into both properties.
                InstallmentsPaid = installments = Helper.Installments(_policyDetail.Fup, _policyDetail.CalculationOn, _policyDetail.Mode).ToString();
                InstallmentsPending = installments;
            }
        }
        public override void Refresh()
        {
            // Each setter below runs UpdateValues with empty text, which adds no errors; the Doc
            // handler moves focus to Doc, which is why focus is set to HolderName afterwards.
            Errors.Clear();
            HolderName = string.Empty;
            Doc = string.Empty;
            PlanNo = string.Empty;
            PlanName = string.Empty;
            _modes.Clear();
            PlanMode = null;
            Premium = string.Empty;
            Fup = string.Empty;
            CalculationDate = string.Empty;
            InstallmentsPaid = string.Empty;
            InstallmentsPending = string.Empty;
            FocussedName = "HolderName";
            // Initialize runs last so that the stored calculation date becomes today rather than
            // the empty text just assigned.
            Initialize();
        }
        public void UpdatePolicyDetail()
        {
            FocussedName = "HolderName";
        }

        // Validate
        public void Validate()
        {
            // Every error is cleared first, so the list afterwards holds only the checks below, in
            // this order.
            RemoveErrors(Fields.All);
            if (string.IsNullOrEmpty(this.Doc))
            {
                this.Errors.Add(new ValidationError("Doc should not be empty", Fields.Doc.ToString()));
            }
            if (string.IsNullOrEmpty(this.PlanNo))
            {
                this.Errors.Add(new ValidationError("Plan No Not Entered", Fields.PlanNo.ToString()));
            }
            if (string.IsNullOrEmpty(this.Premium))
            {
                this.Errors.Add(new ValidationError("Premium should not be empty", Fields.Premium.ToString()));
            }
            if (string.IsNullOrEmpty(this.Fup))
            {
                this.Errors.Add(new ValidationError("Fup should not be empty", Fields.Fup.ToString()));
            }
            if (string.IsNullOrEmpty(this.CalculationDate))
            {
                this.Errors.Add(new ValidationError("Calculation On should not be empty", Fields.CalculationDate.ToString()));
            }
            if (string.IsNullOrEmpty(this.InstallmentsPaid))
            {
                this.Errors.Add(new ValidationError("Installment Paid should not be empty", Fields.InstallmentPaid.ToString()));
            }
            else if (Helper.Installments(_policyDetail.Fup, _policyDetail.CalculationOn, _policyDetail.Mode) < int.Parse(this.InstallmentsPaid))
            {
                this.Errors.Add(new ValidationError("Installment Paid should not be more than Installments Pending", Fields.InstallmentPaid.ToString()));
            }
            // A Helper.Age result above 5 from FUP to calculation date is reported against
            // CalculationDate, so focus goes there.
            if (Helper.Age(false, _policyDetail.Fup, _policyDetail.CalculationOn) > 5)
            {
                this.Errors.Add(new ValidationError("Polic Overdue for more than 5 years", Fields.CalculationDate.ToString()));
            }
            if (Errors.Count > 0)
            {
                // Focus moves to the first failed field, using its Fields name as FocussedName.
                FocussedName = Errors[0].Property;
            }
        }

        // Update General Mode
        private void UpdateGeneralMode()
        {
            // Used when the plan number is not recognised: a fixed list of five modes, with Yly
            // first so it becomes PolicyDetail's default.
            List<Mode> modesList = new List<Mode>();
            modesList.Add(Mode.Yly);
            modesList.Add(Mode.Hly);
            modesList.Add(Mode.Qly);
            modesList.Add(Mode.MlyECS);
            modesList.Add(Mode.Single);
            _modes.Clear();
            foreach (Mode mode in modesList)
            {
                _modes.Add(new ModeRecord
                {
                    Id = mode,
                    ModeString = mode.ToString()
                });
            }
            if (_modes.Count > 0)
            {
                _policyDetail.Mode = _modes[0].Id;
            }
            RaisePropertyChanged(() => Modes);
            RaisePropertyChanged(() => PlanMode);
        }

        #endregion
    }
}
