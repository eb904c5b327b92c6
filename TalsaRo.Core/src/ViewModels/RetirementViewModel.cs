/*
 * Entry form for a retirement-pension combination with start age, end age, amount, inflation rate,
 * a DAB flag and a minimum-policy switch. Property setters pass a field key to UpdateValues, and
 * ValidateEnteredValues handles the same keys. The handlers parse the text, add ValidationErrors,
 * rebuild the single retirement detail row, and copy inflation, DAB and the min-policy flag onto
 * Combination. Pension ages are checked against the plan's terms, counted from Combination.Age.
 * Turning on ProposeMinPolicy resets EndAge to the longest term and forces inflation to 0, and
 * UpdateMember reapplies this after the member changes.
 */
using System;
using System.Linq;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using MvvmCross.Commands;
using TalsaRo.Core.Helpers.Enums;

namespace TalsaRo.Core.ViewModels
{
    public class RetirementViewModel : CombinationViewModel
    {
        private bool _proposeMinPolicy;
        private bool _showInflation;
        private string _startAge;
        private string _endAge;
        private string _amount;
        /// <summary>
        /// The default of 4 reaches the combination through Refresh, which runs
        /// ValidateInflationRate.
        /// </summary>
        private string _inflationRate = "4";
        private bool _includeDab = true;

        public RetirementViewModel(IIdGeneratorService idGeneratorService,
            IProspectiveClientService prospectiveClientService,
            ICombinationService service,
            IGeneralSettingService generalSettingService) : base(idGeneratorService, prospectiveClientService, service, generalSettingService)
        {
            
        }

        /// <summary>
        /// There is no equality check, so every set reruns the min-policy logic and resets EndAge.
        /// </summary>
        public bool ProposeMinPolicy
        {
            get => _proposeMinPolicy;
            set
            {
                _proposeMinPolicy = value;
                UpdateValues(RetirementFields.ProposeMinPolicy);
                RaisePropertyChanged(() => ProposeMinPolicy);
            }
        }

        /// <summary>
        /// Only raises a notification; the min-policy handler drives it.
        /// </summary>
        public bool ShowInflation
        {
            get { return _showInflation; }
            set
            {
                _showInflation = value;
                RaisePropertyChanged(() => ShowInflation);
            }
        }

        public string StartAge
        {
            get => _startAge;
            set
            {
                // The equality check keeps programmatic resets of EndAge from rerunning validation
                // when the text is unchanged.
                if (_startAge != value)
                {
                    _startAge = value;
                    UpdateValues(RetirementFields.StartAge);
                    RaisePropertyChanged(() => StartAge);
                }
            }
        }

        public string EndAge
        {
            get => _endAge;
            set
            {
                if (_endAge != value)
                {
                    _endAge = value;
                    UpdateValues(RetirementFields.EndAge);
                    RaisePropertyChanged(() => EndAge);
                }
            }
        }

        public string Amount
        {
            get => _amount;
            set
            {
                if (_amount != value)
                {
                    _amount = value;
                    UpdateValues(RetirementFields.Amount);
                    RaisePropertyChanged(() => Amount);
                }
            }
        }

        public string InflationRate
        {
            get => _inflationRate;
            set
            {
                if (_inflationRate != value)
                {
                    _inflationRate = value;
                    UpdateValues(RetirementFields.Inflation);
                    RaisePropertyChanged(() => InflationRate);
                }
            }
        }

        public bool IncludeDab
        {
            get => _includeDab;
            set
            {
                _includeDab = value;
                UpdateValues(RetirementFields.IncludeDab);
                RaisePropertyChanged(() => IncludeDab);
            }
        }
        
        protected override bool ValidateEnteredValues(CombinationFields field)
        {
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
            else if (field == RetirementFields.ProposeMinPolicy)
            {
                ValidateProposeMinPolicy();
            }
            else if (field == RetirementFields.StartAge)
            {
                ValidateStartAge();
            }
            else if (field == RetirementFields.EndAge)
            {
                ValidateEndAge();
            }
            else if (field == RetirementFields.Amount)
            {
                ValidateAmount();
            }
            else if (field == RetirementFields.Inflation)
            {
                ValidateInflationRate();
            }
            else if (field == RetirementFields.IncludeDab)
            {
                ValidateIncludeDab();
            }

            return true;
        }


        private bool ValidateStartAge()
        {
            // A blank start age is not an error; UpdateCombinationDetail then sees start age 0 and
            // leaves no detail row.
            if (!string.IsNullOrWhiteSpace(_startAge))
            {
                var age = 0;
                if (!int.TryParse(_startAge, out age))
                {
                    this.Errors.Add(new ValidationError("Enter correct Pension Start Age", RetirementFields.StartAge.ToString()));
                    return false;
                }

                // The detail is rebuilt before the term check, so an age outside the allowed terms
                // still gets a row alongside its error.
                UpdateCombinationDetail();

                // For example, Combination.Age 35 and start age 60 give term 25, which must appear
                // in the plan's term list.
                var term = age - Combination.Age;
                var proposedTerms = Combination.CombinationPlan.Term(Combination);
                if (proposedTerms == null || proposedTerms.IndexOf(term) == -1)
                {
                    // Earlier start-age errors are removed first, so repeated edits do not stack
                    // the same message.
                    RemoveErrors(RetirementFields.StartAge);
                    Errors.Add(new ValidationError(string.Format($"Invalid Pension Age. Pension Start Age must be {Combination.Age + Combination.CombinationPlan.MinTerm()}"), RetirementFields.StartAge.ToString()));
                }
                
                // In minimum-policy mode the end age is kept if it already matches current age plus
                // an allowed term, and otherwise is reset to current age plus the longest term.
                if (_proposeMinPolicy && proposedTerms != null && proposedTerms.Count > 0)
                {
                    var updateEndAge = false;
                    var currentEndAge = 0;
                    // An empty term list skips this path.
                    if (int.TryParse(_endAge, out currentEndAge))
                    {
                        // For example, with age 35 and terms {20, 25}, an end age of 60 matches 35
                        // + 25 and is kept, while 58 is replaced by 60.
                        foreach (var proposedTerm in proposedTerms)
                        {
                            if (currentEndAge == Combination.Age + proposedTerm)
                            {
                                updateEndAge = true;
                                break;
                            }
                        }
                    }

                    if (!updateEndAge)
                    {
                        // Set through the property, so a changed value runs end-age validation as
                        // well.
                        EndAge = (Combination.Age + proposedTerms.Max()).ToString();
                    }
                }
            }
            else
            {
                UpdateCombinationDetail();
            }

            return true;
        }

        private bool ValidateEndAge()
        {
            if (!string.IsNullOrWhiteSpace(_endAge))
            {
                var age = 0;
                if (!int.TryParse(_endAge, out age))
                {
                    this.Errors.Add(new ValidationError("Enter correct Pension Upto Age", RetirementFields.EndAge.ToString()));
                    return false;
                }

                UpdateCombinationDetail();

                var term = age - Combination.Age;
                var startAge = 0;
                // An unparseable start age counts as 0, so only the plan's term check applies.
                int.TryParse(_startAge, out startAge);
                // An end age before the start age, or a term the plan rejects, is invalid.
                if (age < startAge || !Combination.CombinationPlan.IsTermValid(Combination, term))
                {
                    var proposedTerms = Combination.CombinationPlan.Term(Combination);
                    int maxTerm = 0, minTerm = 0;
                    RemoveErrors(RetirementFields.EndAge);
                    if (proposedTerms != null && proposedTerms.Count > 0)
                    {
                        maxTerm = proposedTerms.Max();
                        minTerm = proposedTerms.Min();
                        // The lower bound is the greater of age plus the shortest term and the
                        // start age, e.g. age 35, terms 15 to 25 and start 55 give "between 55 -
                        // 60".
                        Errors.Add(new ValidationError(string.Format($"Invalid Pension Upto Age. Pension Upto Age must be between {Math.Max(Combination.Age + minTerm, startAge)} - {Combination.Age + maxTerm}"), RetirementFields.EndAge.ToString()));
                    }
                    else
                    {
                        // With no terms to quote, the message falls back to the plan's entry-age
                        // range.
                        Errors.Add(new ValidationError(string.Format($"Invalid Age. Valid Age must be between {Combination.CombinationPlan.MinEntryAge} - {Combination.CombinationPlan.MaxEntryAge}"), RetirementFields.EndAge.ToString()));
                    }
                }
            }
            else
            {
                UpdateCombinationDetail();
            }

            return true;
        }

        private bool ValidateAmount()
        {
            if (!string.IsNullOrWhiteSpace(_amount))
            {
                var amount = default(decimal);

                // The text is checked as a decimal, but UpdateCombinationDetail parses it as a
                // long, so a fractional amount passes here but produces no row.
                if (!decimal.TryParse(_amount, out amount))
                {
                    this.Errors.Add(new ValidationError("Enter correct Pension Amount", RetirementFields.Amount.ToString()));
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

        private bool ValidateInflationRate()
        {
            if (!string.IsNullOrWhiteSpace(_inflationRate))
            {
                var inflationRate = default(decimal);
                if (!decimal.TryParse(_inflationRate, out inflationRate))
                {
                    this.Errors.Add(new ValidationError("Enter correct Inflation Rate", RetirementFields.Inflation.ToString()));
                    return false;
                }

                Combination.Inflation = inflationRate;
            }
            else
            {
                // A blank rate sets the combination's inflation to 0.
                Combination.Inflation = 0;
            }

            return true;
        }

        private bool ValidateIncludeDab()
        {
            Combination.IncludeDab = _includeDab;

            return true;
        }

        private bool ValidateProposeMinPolicy()
        {
            // The flag is copied first, so the Combination passed to Term already carries the new
            // value.
            Combination.ProposeMinPolicy = _proposeMinPolicy;
            var proposedTerms = Combination.CombinationPlan.Term(Combination);
            var maxTerm = 0;
            if (proposedTerms != null && proposedTerms.Count > 0)
            {
                maxTerm = proposedTerms.Max();
            }
            // This runs whether the switch is turned on or off; with no terms, maxTerm stays 0 and
            // EndAge becomes the current age, e.g. "35".
            EndAge = (Combination.Age + maxTerm).ToString();

            ShowInflation = !_proposeMinPolicy;
            if (_proposeMinPolicy)
            {
                // Set through the property, so the inflation handler also sets
                // Combination.Inflation to 0; turning the switch off does not restore the earlier
                // rate.
                InflationRate = "0";
            }

            return true;
        }

        public override void Refresh()
        {
            base.Refresh();
            // The shown default rate goes into the new combination too.
            ValidateInflationRate();

            // Set through the property so UpdateValues pushes true onto the combination.
            IncludeDab = true;
            FocussedName = "No";
        }

        private void UpdateCombinationDetail()
        {
            // Any failed parse leaves 0, which the check below treats as missing.
            int startAge = 0, endAge = 0;
            long amount = 0;
            int.TryParse(_startAge, out startAge);
            int.TryParse(_endAge, out endAge);
            long.TryParse(_amount, out amount);

            // Cleared first, so the combination has at most one retirement row.
            Combination.CombinationDetails.Clear();
            if (startAge > 0 && endAge > 0 && amount > 0)
            {
                Combination.CombinationDetails.Add(new CombinationDetail()
                {
                    PolicyMember = Combination.Holder.Member,
                    BenefitType = CombinationBenefitType.Retirement,
                    StartAge = startAge,
                    EndAge = endAge,
                    PaymentType = PaymentType.Recurring,
                    Amount = amount
                });
            }
        }

        public override void UpdateViewModel()
        {
            base.UpdateViewModel();

            // Backing fields are set directly, so loading raises no notifications and reruns no
            // validation.
            _proposeMinPolicy = Combination.ProposeMinPolicy;
            var cd = Combination.CombinationDetails.FirstOrDefault();
            if (cd != null)
            {
                _startAge = cd.StartAge.ToString();
                _endAge = cd.EndAge.ToString();
                _amount = cd.Amount.ToString();
                // The inflation text is loaded only when a detail row exists, and it shows 0 in
                // min-policy mode whatever rate is stored.
                _inflationRate = Combination.ProposeMinPolicy ? "0" : Combination.Inflation.ToString();
            }

            _includeDab = Combination.IncludeDab;
        }

        protected override void UpdateMember(Member member)
        {
            base.UpdateMember(member);

            // Rerun after the member changes, so EndAge and the inflation state are recomputed
            // from the plan's terms for the updated combination.
            ValidateProposeMinPolicy();
        }

        public override void ChangeFocusToDefault()
        {
            // Sets the focus key to the default field.
            FocussedName = "No";
        }
    }
}
