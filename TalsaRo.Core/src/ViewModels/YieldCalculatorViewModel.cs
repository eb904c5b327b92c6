/*
 * Backs a yield calculator screen: the user enters a term in years, a start date and a plan mode,
 * and the view model builds a dated schedule in Items with one row per mode period. Setting the
 * term, the start date or the mode re-parses the input and rebuilds the schedule through
 * YearChange. A single row is edited in three steps: ShowDetail loads it into the scratch record
 * _yieldCalculator and the text fields, the setters re-parse that text, and AddToList writes the
 * edits back. DoSummaryAsync validates the schedule and then, on a background task, computes Yield
 * as the XIRR of each row's CashOut minus CashIn.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class YieldCalculatorViewModel : BaseEntryFormViewModel
    {
        #region Members

        /// <summary>
        /// Start date of the schedule, parsed from StartDate; it is the first row's date and the
        /// base for every later row's date.
        /// </summary>
        private DateTime _transactionDate;
        /// <summary>
        /// Term in whole years, parsed from Year; while it is zero, YearChange builds no rows and
        /// Validate blocks the summary.
        /// </summary>
        private int _term;
        private bool _isBusy;
        private string _year;
        private decimal _yield;
        private string _startDate;
        private string _date;
        private string _cashIn;
        private string _cashOut;
        /// <summary>
        /// Scratch copy of the row open in the detail editor; ShowDetail fills it, the Date, CashIn
        /// and CashOut validators update it from text, and AddToList writes it back by matching Id.
        /// </summary>
        private YieldCalculatorRecord _yieldCalculator = new YieldCalculatorRecord();
        private ObservableCollection<YieldCalculatorRecord> _items = new ObservableCollection<YieldCalculatorRecord>();
        /// <summary>
        /// The four selectable plan modes; Id is what Helper.MonthsInMode turns into the spacing
        /// between rows, and ModeString is just the enum name.
        /// </summary>
        private ObservableCollection<ModeRecord> _modes = new ObservableCollection<ModeRecord>()
        {
            new ModeRecord {Id = Mode.Yly,ModeString =Mode.Yly.ToString()},
            new ModeRecord {Id = Mode.Hly,ModeString =Mode.Hly.ToString()},
            new ModeRecord {Id = Mode.Qly,ModeString =Mode.Qly.ToString()},
            new ModeRecord {Id = Mode.Mly,ModeString =Mode.Mly.ToString()}
        };

        #endregion Members

        #region Properties

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Raw term text; the setter validates before raising the change, so a valid number has
        /// already rebuilt the schedule when listeners see the new Year.
        /// </summary>
        public string Year
        {
            get
            {
                return _year;
            }

            set
            {
                _year = value;
                ValidateEnteredValues(Fields.Year);
                RaisePropertyChanged(() => Year);
            }
        }

        public decimal Yield
        {
            get
            {
                return _yield;
            }

            set
            {
                _yield = value;
                RaisePropertyChanged(() => Yield);
            }
        }

        /// <summary>
        /// Raw start date text; a valid date replaces _transactionDate and rebuilds the schedule so
        /// every row is re-dated from it.
        /// </summary>
        public string StartDate
        {
            get
            {
                return _startDate;
            }

            set
            {
                _startDate = value;
                ValidateEnteredValues(Fields.StartDate);
                RaisePropertyChanged(() => StartDate);
            }
        }

        /// <summary>
        /// Date text of the row in the detail editor; it parses into _yieldCalculator.Date, not
        /// into the schedule start.
        /// </summary>
        public string Date
        {
            get
            {
                return _date;
            }

            set
            {
                _date = value;
                ValidateEnteredValues(Fields.Date);
                RaisePropertyChanged(() => Date);
            }
        }

        /// <summary>
        /// CashIn text of the row in the detail editor; empty text resets the scratch amount to
        /// zero instead of keeping the old one.
        /// </summary>
        public string CashIn
        {
            get
            {
                return _cashIn;
            }

            set
            {
                _cashIn = value;
                ValidateEnteredValues(Fields.CashIn);
                RaisePropertyChanged(() => CashIn);
            }
        }

        public string CashOut
        {
            get
            {
                return _cashOut;
            }

            set
            {
                _cashOut = value;
                RaisePropertyChanged(() => CashOut);
            }
        }

        /// <summary>
        /// The getter returns _items, so writes through Items and through _items reach the same
        /// collection unless the setter has swapped it.
        /// </summary>
        public ObservableCollection<YieldCalculatorRecord> Items
        {
            get
            {
                return _items;
            }

            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        private ModeRecord _mode;

        /// <summary>
        /// Assigning the same reference does nothing; a new mode goes through UpdateValues into
        /// YearChange, so the rows are re-spaced and re-counted for the new period length.
        /// </summary>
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
        /// When _modes is null, the getter hands out a fresh empty collection on each call and
        /// never stores it.
        /// </summary>
        public ObservableCollection<ModeRecord> Modes
        {
            get
            {
                return _modes ?? (new ObservableCollection<ModeRecord>());
            }

            set
            {
                _modes = value;
                RaisePropertyChanged(() => Modes);
            }
        }

        private void UpdateValues(Fields valueChanged)
        {
            ValidateEnteredValues(valueChanged);
        }

        /// <summary>
        /// Clears only this field's errors before re-checking it, but then reports the first error
        /// of any field, so an error left on another field still gets published and makes the
        /// result false.
        /// </summary>
        private bool ValidateEnteredValues(Fields field)
        {
            RemoveErrors(field);
            if (field == Fields.Year)
            {
                ValidateEnteredYear();
            }
            if (field == Fields.StartDate)
            {
                ValidateEnteredStartDate();
            }
            if (field == Fields.Date)
            {
                ValidateEnteredDate();
            }
            if (field == Fields.PlanMode)
            {
                YearChange();
            }
            if (field == Fields.CashIn)
            {
                ValidateEnteredCashIn();
            }
            if (field == Fields.CashOut)
            {
                ValidateEnteredCashOut();
            }
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return false;
            }
            return Errors.Count == 0;
        }

        /// <summary>
        /// Empty text returns true and leaves _term unchanged; "abc" adds an error tagged Year; "3"
        /// sets _term to 3 and rebuilds the schedule.
        /// </summary>
        private bool ValidateEnteredYear()
        {
            if (!string.IsNullOrEmpty(_year))
            {
                if (!int.TryParse(_year, out int result))
                {
                    Errors.Add(new ValidationError("Enter Term in numbers only", Fields.Year.ToString()));
                    return false;
                }
                else
                {
                    _term = result;
                    YearChange();
                }
            }
            return true;
        }

        /// <summary>
        /// decimal.TryParse here uses the current culture, so "12.5" is stored as 12.5 only where
        /// the period is the decimal separator.
        /// </summary>
        private bool ValidateEnteredCashIn()
        {
            if (!string.IsNullOrEmpty(_cashIn))
            {
                if (!decimal.TryParse(_cashIn, out decimal result))
                {
                    Errors.Add(new ValidationError("Enter Payment in numbers only", Fields.CashIn.ToString()));
                    return false;
                }
                else
                {
                    _yieldCalculator.CashIn = result;
                }
            }
            else
            {
                _yieldCalculator.CashIn = decimal.Zero;
            }
            return true;
        }

        private bool ValidateEnteredCashOut()
        {
            if (!string.IsNullOrEmpty(_cashOut))
            {
                if (!decimal.TryParse(_cashOut, out decimal result))
                {
                    Errors.Add(new ValidationError("Enter Receipt in numbers only", Fields.CashOut.ToString()));
                    return false;
                }
                else
                {
                    _yieldCalculator.CashOut = result;
                }
            }
            else
            {
                _yieldCalculator.CashOut = decimal.Zero;
            }
            return true;
        }

        /// <summary>
        /// Invalid text adds an error tagged StartDate and leaves _transactionDate and the rows as
        /// they were.
        /// </summary>
        private bool ValidateEnteredStartDate()
        {
            if (!string.IsNullOrEmpty(_startDate))
            {
                if (!Helper.DateParse(_startDate, out DateTime result))
                {
                    Errors.Add(new ValidationError("Invalid Date", Fields.StartDate.ToString()));
                    return false;
                }
                else
                {
                    _transactionDate = result;
                    YearChange();
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike the amount validators, empty text here leaves the previous _yieldCalculator.Date
        /// in place.
        /// </summary>
        private bool ValidateEnteredDate()
        {
            if (!string.IsNullOrEmpty(_date))
            {
                if (!Helper.DateParse(_date, out DateTime result))
                {
                    Errors.Add(new ValidationError("Invalid Date", Fields.Date.ToString()));
                    return false;
                }
                else
                {
                    _yieldCalculator.Date = result;
                }
            }
            return true;
        }

        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
                return;
            }
            // Walks backwards so that RemoveAt does not shift the next error into an index the
            // loop has already passed.
            for (int i = Errors.Count - 1; i >= 0; i--)
            {
                if (Errors[i].Property == field.ToString())
                {
                    Errors.RemoveAt(i);
                }
            }
        }

        private string _focussedName;

        /// <summary>
        /// Holds a Fields name as a string for the view to focus; DoSummaryAsync sets it to the
        /// first error's property, Refresh to StartDate.
        /// </summary>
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

        #endregion Properties

        public override void Refresh()
        {
            Errors.Clear();
            Date = string.Empty;
            CashIn = string.Empty;
            CashOut = string.Empty;
            Yield = decimal.Zero;
            Year = string.Empty;
            StartDate = string.Empty;
            _items.Clear();
            _yieldCalculator.CashIn = decimal.Zero;
            _yieldCalculator.CashOut = decimal.Zero;
            _yieldCalculator.Date = DateTime.MinValue;
            _transactionDate = DateTime.MinValue;
            _term = 0;
            FocussedName = Fields.StartDate.ToString();
        }

        #region Summary

        /// <summary>
        /// Each read builds a new MvxCommand that starts DoSummaryAsync.
        /// </summary>
        public ICommand SummaryCommand
        {
            get { return new MvxCommand(() => DoSummaryAsync()); }
        }

        /// <summary>
        /// Both full-validation errors are tagged Year, so on failure the Year field gets the
        /// focus; otherwise IsBusy stays true until the background computation has finished.
        /// </summary>
        public async Task DoSummaryAsync()
        {
            Validate(false);
            if (Errors.Count > 0)
            {
                FocussedName = Errors[0].Property.ToString();
            }
            else
            {
                IsBusy = true;
                await Task.Factory.StartNew(() => DoSummary());
                IsBusy = false;
            }
        }

        public ICommand ItemSelectCommand
        {
            // Passes the tapped row to ShowDetail to open it in the detail editor.
            get { return new MvxCommand<YieldCalculatorRecord>(x => ShowDetail(x)); }
        }

        /// <summary>
        /// Builds one cash flow per row with amount CashOut minus CashIn, so money paid in is
        /// negative: CashIn 1000 gives -1000, and CashOut 1100 gives +1100. The double from
        /// Xirr.Execute is cast to decimal.
        /// </summary>
        private void DoSummary()
        {
            List<Xirr.CashItem> cashItems = new List<Xirr.CashItem>();
            foreach (YieldCalculatorRecord items in _items)
            {
                cashItems.Add(new Xirr.CashItem() { Date = items.Date, Amount = (double)(items.CashOut - items.CashIn) });
            }
            Yield = (decimal)Xirr.Execute(cashItems);
        }
        /// <summary>
        /// Rebuilds Items for the current term, start date and mode, keeping the amounts of the
        /// rows that already exist. It reads PlanMode.Id, so a mode has to be selected before this
        /// runs.
        /// </summary>
        private void YearChange()
        {
            int stepValue = Helper.MonthsInMode(PlanMode.Id);
            // Integer division: if MonthsInMode returns 3, a 2-year term gives 24 / 3 = 8 steps;
            // if it returns 5, a 1-year term gives 12 / 5 = 2.
            int steps = (_term * 12) / stepValue;
            DateTime stepDate = _transactionDate;
            decimal cashIn = decimal.Zero, cashOut = decimal.Zero;
            if (_term > 0)
            {
                // The inclusive bound yields steps + 1 rows, from the start date up to the end of
                // the term, e.g. 9 rows for 8 steps.
                for (int i = 0; i <= steps; i++)
                {
                    YieldCalculatorRecord item = new YieldCalculatorRecord() { Id = i + 1, Date = stepDate };
                    // Rows beyond the old list reuse the last existing row's amounts, or zero if
                    // the list was empty, so new rows carry the previous values forward.
                    if (i < _items.Count)
                    {
                        cashIn = _items[i].CashIn;
                        cashOut = _items[i].CashOut;
                    }
                    item.CashIn = cashIn;
                    item.CashOut = cashOut;
                    // Existing positions are replaced rather than edited, so the collection raises
                    // a replace notification and the view redraws the new date.
                    if (i < _items.Count)
                    {
                        Items[i] = item;
                    }
                    else
                    {
                        Items.Add(item);
                    }
                    stepDate = stepDate.AddMonths(stepValue);
                }
            }
            // Trims rows beyond steps + 1: with 9 rows and 4 steps, i runs from 9 down to 6 and
            // removes indexes 8 to 5, leaving 5. With a zero term, no rows are rebuilt but the
            // list is still cut to one row.
            if (steps < Items.Count)
            {
                for (int i = _items.Count; i > steps + 1; i--)
                {
                    Items.RemoveAt(i - 1);
                }
            }
        }

        /// <summary>
        /// Re-dates the existing rows from _transactionDate at the mode spacing without changing
        /// their count or amounts; it edits each record's Date in place, so no collection replace
        /// notification is raised.
        /// </summary>
        private void StartDateChange()
        {
            DateTime stepDate = _transactionDate;
            int stepValue = Helper.MonthsInMode(PlanMode.Id);
            foreach (var item in Items)
            {
                item.Date = stepDate;
                stepDate = stepDate.AddMonths(stepValue);
            }
        }

        /// <summary>
        /// Fills the scratch record first, then sets the text fields, whose setters re-parse the
        /// text back into the same record; the date goes through Constants.DATEFORMAT and then
        /// Helper.DateParse.
        /// </summary>
        private void ShowDetail(YieldCalculatorRecord yieldCalculatorRecord)
        {
            _yieldCalculator.CashIn = yieldCalculatorRecord.CashIn;
            _yieldCalculator.CashOut = yieldCalculatorRecord.CashOut;
            _yieldCalculator.Date = yieldCalculatorRecord.Date;
            _yieldCalculator.Id = yieldCalculatorRecord.Id;
            CashIn = yieldCalculatorRecord.CashIn.ToString();
            CashOut = yieldCalculatorRecord.CashOut.ToString();
            Date = yieldCalculatorRecord.Date.ToString(Constants.DATEFORMAT);
            Messenger.Publish(new ShowDetailMessage(this));
        }

        /// <summary>
        /// Replaces the row whose Id matches the scratch record, then copies its amounts, but not
        /// its date, to every later row except the last. With 5 rows and Id 2 edited, index 1 is
        /// replaced, indexes 2 and 3 get the same CashIn and CashOut, and index 4 keeps its values.
        /// If no Id matches, nothing changes.
        /// </summary>
        public void AddToList()
        {
            bool markVisit = false;
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].Id == _yieldCalculator.Id)
                {
                    Items[i] = new YieldCalculatorRecord { Id = _items[i].Id, Date = _yieldCalculator.Date, CashIn = _yieldCalculator.CashIn, CashOut = _yieldCalculator.CashOut };
                    markVisit = true;
                }
                else
                {
                    // Once markVisit is set it stays true, so every following row is overwritten
                    // until the loop stops before the final one.
                    if (markVisit && i < _items.Count - 1)
                    {
                        Items[i] = new YieldCalculatorRecord { Id = _items[i].Id, Date = (Items[i].Date), CashIn = _yieldCalculator.CashIn, CashOut = _yieldCalculator.CashOut };
                    }
                }
            }
        }

        /// <summary>
        /// Clears all errors first and publishes nothing. The detail-only mode re-parses the three
        /// editor fields; the full mode checks the term and the row count.
        /// </summary>
        public void Validate(bool detailOnly)
        {
            RemoveErrors(Fields.All);
            if (detailOnly)
            {
                ValidateEnteredDate();
                ValidateEnteredCashIn();
                ValidateEnteredCashOut();
                return;
            }
            if (_term == 0)
            {
                Errors.Add(new ValidationError("Invalid Years", Fields.Year.ToString()));
            }
            // A yield needs at least two dated cash flows; with a term set, this means the term
            // must span at least one full mode period.
            if (Items.Count < 2)
            {
                Errors.Add(new ValidationError("Enter Valid Start Date, Cash In, Cash Out", Fields.Year.ToString()));
            }
        }
        #endregion Summary

        /// <summary>
        /// The ToString names serve as the Property of validation errors and as focus names; All is
        /// only used to clear every error at once.
        /// </summary>
        private enum Fields
        {
            Year,
            StartDate,
            Date,
            CashIn,
            CashOut,
            PlanMode,
            All
        }
    }
}
