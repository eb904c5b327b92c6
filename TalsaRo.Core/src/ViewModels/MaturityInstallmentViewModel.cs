/*
 * Turns a maturity amount and a number of years, both typed as text, into yearly and half-yearly
 * installment amounts. Each setter validates its text at once and stores the parsed number in
 * _maturityAmount or _installment, zeroing it when the text is empty or invalid, then publishes
 * the first error. SummaryCommand checks only those stored numbers and moves focus to the first
 * failing field. Otherwise it computes both installments with
 * MaturityInstallment.InstallmentAmount on a background task.
 */
using System.Linq;
using System.Windows.Input;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.ViewModels;
using MvvmCross.Commands;

namespace TalsaRo.Core.ViewModels
{
    public class MaturityInstallmentViewModel : BaseEntryFormViewModel
    {
        #region Enums

        /// <summary>
        /// The names serve as error Property keys and FocussedName values; All only tells
        /// RemoveErrors to clear everything.
        /// </summary>
        private enum Fields { Amount, Year, All };

        #endregion
        #region Private Members

        /// <summary>
        /// Zero means no usable amount; Validate tests this value, not the Amount text.
        /// </summary>
        private decimal _maturityAmount;

        /// <summary>
        /// Holds a year from 2 to 10, or 0 when Year is empty or rejected.
        /// </summary>
        private int _installment;

        private bool _isBusy;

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

        private string _amount;
        public string Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                // There is no change check, so every assignment, even of the same text,
                // revalidates and refreshes _maturityAmount.
                _amount = value;
                ValidateEnteredValues(Fields.Amount);
                RaisePropertyChanged(() => Amount);
            }
        }

        private string _year;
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

        private decimal _ylyInstallment;
        public decimal YlyInstallment
        {
            get
            {
                return _ylyInstallment;
            }
            set
            {
                _ylyInstallment = value;
                RaisePropertyChanged(() => YlyInstallment);
            }
        }

        private decimal _hlyInstallment;
        public decimal HlyInstallment
        {
            get
            {
                return _hlyInstallment;
            }
            set
            {
                _hlyInstallment = value;
                RaisePropertyChanged(() => HlyInstallment);
            }
        }

        private void UpdateValues(Fields valueChanged)
        {
        ValidateEnteredValues(valueChanged);
        }

        // Validate
        private bool ValidateEnteredValues(Fields field)
        {
            // Only this field's old errors are removed; the published message is the first error
            // left in the list, which may belong to the other field.
            RemoveErrors(field);
            if (field == Fields.Amount)
            {
                ValidateEnteredAmount();
            }
            if (field == Fields.Year)
            {
                ValidateEnteredYear();
            }
            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this,
                Errors[0].Property, Errors[0].Message));
                return false;
            }
            return (Errors.Count == 0);
        }

        // Amount
        private bool ValidateEnteredAmount()
        {
            if (!string.IsNullOrEmpty(_amount))
            {
                decimal amount;
                // Example: "50000" stores 50000, and "abc" stores zero and adds an error; "-100"
                // parses and is kept, because Validate only rejects zero.
                if (!decimal.TryParse(_amount, out amount))
                {
                    _maturityAmount = decimal.Zero;
                    Errors.Add(new ValidationError("Enter Amount in numbers only", Fields.Amount.ToString()));
                    return false;
                }
                else
                {
                    // Only parsed input sets _maturityAmount; invalid text clears it.
                    _maturityAmount = amount;
                }
            }
            else
            {
                _maturityAmount = decimal.Zero;
            }
            return true;
        }

        // Year
        private bool ValidateEnteredYear()
        {
            if (!string.IsNullOrEmpty(_year))
            {
                int premium;
                if (!int.TryParse(_year, out premium))
                {
                    _installment = 0;
                    Errors.Add(new ValidationError("Enter Year in numbers only", Fields.Year.ToString()));
                    return false;
                }
                else
                {
                    // Example: "1" and "11" are rejected and zero _installment, while "2" through
                    // "10" are accepted.
                    if (premium <= 1 || premium >= 11)
                    {
                        _installment = 0;
                        Errors.Add(new ValidationError("Year must be between 2-10", Fields.Year.ToString()));
                        return false;
                    }
                    else
                    {
                        // A year in range replaces _installment; other and empty years clear it.
                        _installment = premium;
                    }
                }
            }
            else
            {
                _installment = 0;
            }
            return true;
        }

        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
            }
            else
            {
                // Iterating from the end lets RemoveAt run without skipping the entry after a
                // removed one.
                for (int loop = Errors.Count - 1; loop >= 0; loop--)
                {
                    if (Errors[loop].Property == field.ToString())
                    {
                        Errors.RemoveAt(loop);
                    }
                }
            }
        }

        #endregion

        #region Focus Name

        private string _focussedName;
        public string FocussedName
        {
            get { return _focussedName; }
            set { _focussedName = value; RaisePropertyChanged(() => FocussedName); }
        }

        #endregion


        #region Public Methods

        public override void Refresh()
        {
            // Assigning empty text runs validation, which zeroes both stored numbers and adds no
            // errors.
            Errors.Clear();
            Amount = string.Empty;
            Year = string.Empty;
            HlyInstallment = decimal.Zero;
            YlyInstallment = decimal.Zero;
            _maturityAmount = decimal.Zero;
            // Zeroing here makes Validate fail until a new amount and year are entered.
            _installment = 0;
            FocussedName = Fields.Amount.ToString();
        }

        #region Commands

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
            // Unlike field validation, a failed summary publishes no message; it only moves focus
            // to the first failing field, Amount before Year.
            FocussedName = Fields.Amount.ToString();
            Validate();
            if (Errors.Count > 0)
            {
                FocussedName = Errors[0].Property.ToString();
            }
            else
            {
                IsBusy = true;
                await System.Threading.Tasks.Task.Factory.StartNew(() => DoSummary());
                IsBusy = false;
            }
        }
        #endregion

        #region Calculation
        // Validate
        private void Validate()
        {
            // Invalid text has already zeroed the stored numbers, so e.g. Amount "abc" leaves zero
            // and fails the first check here.
            RemoveErrors(Fields.All);
            if (_maturityAmount == decimal.Zero)
            {
                Errors.Add(new ValidationError("Invalid Maturity Amount", Fields.Amount.ToString()));
            }
            // An empty or rejected year is stored as 0 and fails here.
            if (_installment <= 1)
            {
                Errors.Add(new ValidationError("Invalid Years. Valid Range 2 - 10", Fields.Year.ToString()));
            }
        }

        // OnSummaryCommandExecute
        private void DoSummary()
        {
            // Runs on a task-pool thread, and each setter raises its change notification from that
            // thread.
            YlyInstallment = MaturityInstallment.InstallmentAmount(_maturityAmount, _installment, Core.Mode.Yly);
            HlyInstallment = MaturityInstallment.InstallmentAmount(_maturityAmount, _installment, Core.Mode.Hly);
        }
        #endregion
        #endregion
    }
}
