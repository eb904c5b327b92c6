/*
 * Entry form for a regular-income combination driven by one amount. Property setters pass a field
 * key to UpdateValues, and ValidateEnteredValues handles the same keys. The amount handler parses
 * the text and rebuilds the combination's single investment detail row, and the DAB handler copies
 * the flag onto Combination. UpdateViewModel reads a loaded combination back into the fields.
 * DoInit picks the input caption from the plan's BasedOn. DoShowPlan refuses to show the plan
 * while the amount is unparseable or below the plan's minimum premium.
 */
using System.Linq;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using TalsaRo.Core.Helpers.Enums;

namespace TalsaRo.Core.ViewModels
{
    public class RegularIncomeAfter16YearViewModel : CombinationViewModel
    {
        private string _investmentAmount;
        /// <summary>
        /// Default caption, kept until DoInit chooses one; it is also used in the minimum-premium
        /// error text.
        /// </summary>
        private string _inputCaption = $"Investment (Yly)";
        private bool _dabAllowed = true;
        private bool _includeDab = true;

        public RegularIncomeAfter16YearViewModel(IIdGeneratorService idGeneratorService, 
            IProspectiveClientService prospectiveClientService, 
            ICombinationService service, 
            IGeneralSettingService generalSettingService) : base(idGeneratorService, prospectiveClientService, service, generalSettingService)
        {
            
        }

        public string InvestmentAmount
        {
            get => _investmentAmount;
            set
            {
                // Re-setting the same text from a binding does not rerun UpdateValues.
                if (_investmentAmount != value)
                {
                    _investmentAmount = value;
                    UpdateValues(RegularIncomeAfter16YearsFields.InvestmentAmount);
                    RaisePropertyChanged(() => InvestmentAmount);
                }
            }
        }

        public string InputCaption
        {
            get => _inputCaption;
            set
            {
                _inputCaption = value;
                RaisePropertyChanged(() => InputCaption);
            }
        }

        /// <summary>
        /// Sets both the allowed flag and IncludeDab but skips UpdateValues, so
        /// Combination.IncludeDab is not updated by this setter.
        /// </summary>
        public bool DabAllowed
        {
            get => _dabAllowed;
            set
            {
                _dabAllowed = value;
                _includeDab = value;
                RaisePropertyChanged(() => IncludeDab);
            }
        }

        public bool IncludeDab
        {
            get => _includeDab;
            set
            {
                _includeDab = value;
                UpdateValues(RegularIncomeAfter16YearsFields.IncludeDab);
                RaisePropertyChanged(() => IncludeDab);
            }
        }
        
        protected override bool ValidateEnteredValues(CombinationFields field)
        {
            // The three common fields go to the base class; any other key falls through with no
            // action.
            if (field == CombinationFields.No)
            {
                base.ValidateEnteredValues(field);
            }
            else if (field == CombinationFields.CalculationDate)
            {
                base.ValidateEnteredValues(field);
            }
            else if (field == CombinationFields.IncomeTaxRate)
            {
                base.ValidateEnteredValues(field);
            }
            else if (field == RegularIncomeAfter16YearsFields.InvestmentAmount)
            {
                ValidateInvestmentAmount();
            }
            else if (field == RegularIncomeAfter16YearsFields.IncludeDab)
            {
                ValidateIncludeDab();
            }

            // Returns true even when a handler has added an error; problems are reported only
            // through Errors.
            return true;
        }

        public bool ValidateInvestmentAmount()
        {
            // Blank input is not an error; it still rebuilds the detail, and an amount of 0 leaves
            // the detail list empty.
            if (!string.IsNullOrWhiteSpace(_investmentAmount))
            {
                var investmentAmount = default(decimal);

                // The text is checked as a decimal, but UpdateCombinationDetail parses it as a
                // long, so "1500.5" passes here yet produces no detail row.
                if (!decimal.TryParse(_investmentAmount, out investmentAmount))
                {
                    this.Errors.Add(new ValidationError("Enter correct Investment Amount", RegularIncomeAfter16YearsFields.InvestmentAmount.ToString()));
                    return false;
                }

                UpdateCombinationDetail();
            }
            else
            {
                UpdateCombinationDetail();
            }

            return true;
        }

        private bool ValidateIncludeDab()
        {
            Combination.IncludeDab = _includeDab;

            return true;
        }

        public override void Refresh()
        {
            base.Refresh();

            // Set through the property so UpdateValues pushes true onto the combination.
            IncludeDab = true;
        }

        private void UpdateCombinationDetail()
        {
            if (Combination != null && Combination.Holder != null)
            {
                // Age is taken at the combination's Doc date.
                var age = Combination.Holder.Member.Age(Combination.Doc);
                // The row spans MinTerm yearly payments inclusive, e.g. age 30 and MinTerm 16 give
                // EndAge 30 + 16 - 1 = 45.
                var endAge = age + Combination.CombinationPlan.MinTerm() - 1;
                long investmentAmount = 0;
                // A failed parse leaves 0, which the check below treats as no amount.
                long.TryParse(_investmentAmount, out investmentAmount);

                // Cleared first, so at most one detail row exists, and rejected input leaves none.
                Combination.CombinationDetails.Clear();
                // A row is added only when the holder is at least the plan's minimum entry age and
                // the amount is positive.
                if (age >= Combination.CombinationPlan.MinEntryAge && endAge > 0 && investmentAmount > 0)
                {
                    Combination.CombinationDetails.Add(new CombinationDetail()
                    {
                        PolicyMember = Combination.Holder.Member,
                        BenefitType = CombinationBenefitType.Investment,
                        StartAge = age,
                        EndAge = endAge,
                        PaymentType = PaymentType.Recurring,
                        Amount = investmentAmount
                    });
                }
            }
        }

        public override void UpdateViewModel()
        {
            base.UpdateViewModel();

            // Only the first detail row is read back, matching the single row this form builds.
            var cd = Combination.CombinationDetails.FirstOrDefault();
            if (cd != null)
            {
                // Backing fields are set directly, so loading neither reruns UpdateValues nor
                // raises notifications.
                _investmentAmount = cd.Amount.ToString();
            }

            // Read back outside the detail check, so it is loaded even when the combination has no
            // detail row.
            _includeDab = Combination.IncludeDab;
        }

        public override void ChangeFocusToDefault()
        {
            // Sets the focus key to the default field.
            FocussedName = "No";
        }

        protected override void DoShowPlan()
        {
            // Empty or non-numeric input is reported as an error instead of showing the plan.
            var inputValue = default(decimal);
            if (!decimal.TryParse(_investmentAmount, out inputValue))
            {
                this.Errors.Add(new ValidationError("Enter correct Investment Amount", RegularIncomeAfter16YearsFields.InvestmentAmount.ToString()));
                return;
            }

            var minPremium = default(decimal);
            // Any exception from MinPremium is swallowed and leaves minPremium at 0, so the
            // minimum check passes and the plan is shown.
            try
            {
                minPremium = Combination.CombinationPlan.MinPremium(Combination);
            }
            catch
            {
            }

            // For example, an input of 20000 against a minimum of 24000 adds "Min Investment (Yly)
            // : 24000" under the key "Amount".
            if (minPremium > inputValue)
            {
                this.Errors.Add(new ValidationError(string.Format($"Min {_inputCaption} : {minPremium}"), "Amount"));
            }
            else
            {
                base.DoShowPlan();
            }
        }

        protected override void DoInit(string id)
        {
            base.DoInit(id);

            // A BasedOn value not listed keeps the previous caption.
            switch (Combination.CombinationPlan.BasedOn)
            {
                case CombinationBasedOn.Amt:
                    InputCaption = $"Amt You want to Receive (Yly)";
                    break;
                case CombinationBasedOn.Sa:
                    InputCaption = "Risk Cover Required";
                    break;
                case CombinationBasedOn.InvestmentMly:
                    InputCaption = $"Investment (Mly)";
                    break;
                case CombinationBasedOn.InvestmentYly:
                    InputCaption = $"Investment (Yly)";
                    break;
                case CombinationBasedOn.InvestmentSingle:
                    InputCaption = $"Investment (Single)";
                    break;
            }
        }
    }
}
