/*
 * Backs a BMI entry form. Each text property's setter parses its input into a private Bmi record
 * and reports the first outstanding error through the messenger. The Unit choice decides whether
 * height comes from centimetres or from feet and inches. The summary command runs Validate on the
 * parsed numbers, and only when no errors remain does DoSummary convert the height to centimetres,
 * compute the BMI and look up a normal range in a fixed chart keyed by age group and gender. The
 * _bmi instance is the state shared by the setters, Validate and DoSummary, and Refresh replaces
 * it to reset the form.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.NavigationEntities;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class BmiCalculatorViewModel : BaseEntryFormViewModel
    {
        /// <summary>
        /// Holds the numeric form state. The text setters write into it only after a successful
        /// parse, so it keeps the last good value when the text is empty or cannot be parsed.
        /// </summary>
        private Bmi _bmi;
        /// <summary>
        /// Standard BMI chart, built once in the constructor; DoSummary searches it by age group
        /// and gender.
        /// </summary>
        private IList<HeightWeightRecord> _lst;
        private bool _isBusy;
        private string _age;
        /// <summary>
        /// Two choices with Feet first. The constructor selects index 0, so a new form starts in
        /// feet and inches.
        /// </summary>
        private ObservableCollection<HeightUnitRecord> _units = new ObservableCollection<HeightUnitRecord>
        {
            new HeightUnitRecord {Id = HeightUnit.Feet, Caption = HeightUnit.Feet.ToString()},
            new HeightUnitRecord {Id = HeightUnit.Centimeter, Caption = HeightUnit.Centimeter.ToString()},
        };
        private HeightUnitRecord _unit;
        private string _cm;
        private string _feet;
        private string _inches;
        private string _weight;
        private decimal _bmiResult;
        private string _standardBmi = string.Empty;
        private string _standardBmiBoys = string.Empty;
        private string _standardBmiGirls = string.Empty;
        private bool _minor;
        private string _focussedName;

        public BmiCalculatorViewModel()
        {
            // _bmi must exist before Unit is assigned, because the Unit setter writes the chosen
            // unit into _bmi.Unit.
            _bmi = new Bmi();
            _lst = StandardChart();
            // _unit starts out null, so this assignment passes the setter's inequality check and
            // copies Feet into _bmi.
            Unit = Units[0];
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

        public string Age
        {
            get { return _age; }
            set
            {
                _age = value;
                // Unlike the height and weight setters, this one has no equality check, so
                // assigning the same text still reparses it and republishes any error.
                UpdateValues(Fields.Age);
                RaisePropertyChanged(() => Age);
            }
        }

        public HeightUnitRecord Unit
        {
            get { return _unit; }
            set
            {
                // Setting the same record again does nothing, so no revalidation or change
                // notification fires.
                if (_unit != value)
                {
                    _unit = value;
                    UpdateValues(Fields.Unit);
                    RaisePropertyChanged(() => Unit);
                    // Raised after UpdateValues has copied the new Id into _bmi.Unit, which is the
                    // value HeightInFeet reads.
                    RaisePropertyChanged(() => HeightInFeet);
                }
            }
        }

        public ObservableCollection<HeightUnitRecord> Units
        {
            // A null backing field yields a new empty collection on each read, and that collection
            // is not stored.
            get { return _units ?? new ObservableCollection<HeightUnitRecord>(); }
            set
            {
                _units = value;
                RaisePropertyChanged(() => Units);
            }
        }

        public string Cm
        {
            get { return _cm; }
            set
            {
                // Only changed text is reparsed. DoSummary relies on this setter to parse its
                // computed centimetre value back into _bmi.Cm.
                if (_cm != value)
                {
                    _cm = value;
                    UpdateValues(Fields.Cm);
                    RaisePropertyChanged(() => Cm);
                }
            }
        }

        public string Feet
        {
            get { return _feet; }
            set
            {
                if (_feet != value)
                {
                    _feet = value;
                    UpdateValues(Fields.Feet);
                    RaisePropertyChanged(() => Feet);
                }
            }
        }

        public string Inches
        {
            get { return _inches; }
            set
            {
                if (_inches != value)
                {
                    _inches = value;
                    UpdateValues(Fields.Inches);
                    RaisePropertyChanged(() => Inches);
                }
            }
        }

        public string Weight
        {
            get { return _weight; }
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    UpdateValues(Fields.Weight);
                    RaisePropertyChanged(() => Weight);
                }
            }
        }

        public decimal BmiResult
        {
            get { return _bmiResult; }
            set
            {
                _bmiResult = value;
                RaisePropertyChanged(() => BmiResult);
            }
        }

        public string StandardBmi
        {
            get { return _standardBmi; }
            set
            {
                _standardBmi = value;
                RaisePropertyChanged(() => StandardBmi);
            }
        }

        public string StandardBmiBoys
        {
            get { return _standardBmiBoys; }
            set
            {
                _standardBmiBoys = value;
                RaisePropertyChanged(() => StandardBmiBoys);
            }
        }

        public string StandardBmiGirls
        {
            get { return _standardBmiGirls; }
            set
            {
                _standardBmiGirls = value;
                RaisePropertyChanged(() => StandardBmiGirls);
            }
        }

        public bool Minor
        {
            get { return _minor; }
            set
            {
                _minor = value;
                RaisePropertyChanged(() => Minor);
            }
        }

        public bool HeightInFeet
        {
            get
            {
                // Reads the parsed unit in _bmi rather than _unit; the two agree once the Unit
                // setter has run.
                return _bmi.Unit == HeightUnit.Feet;
            }
        }

        private void UpdateValues(Fields valueChanged)
        {
            ValidateEnteredValues(valueChanged);
        }

        /// <summary>
        /// Clears the given field's old errors, then runs only that field's parser, so errors of
        /// other fields stay in Errors. If any error is left, the first one is published as an
        /// ApplicationExceptionMessage and false is returned; that error may belong to a different
        /// field. For Unit nothing is parsed, and the selected record's Id is copied into _bmi.
        /// </summary>
        private bool ValidateEnteredValues(Fields field)
        {
            RemoveErrors(field);

            if (field == Fields.Age)
            {
                ValidateAge();
            }

            if (field == Fields.Cm)
            {
                ValidateCm();
            }

            if (field == Fields.Feet)
            {
                ValidateFeet();
            }

            if (field == Fields.Inches)
            {
                ValidateInches();
            }

            if (field == Fields.Weight)
            {
                ValidateWeight();
            }

            if (field == Fields.Unit)
            {
                _bmi.Unit = _unit.Id;
            }

            if (Errors.Count > 0)
            {
                Messenger.Publish(new ApplicationExceptionMessage(this, Errors[0].Property, Errors[0].Message));
                return false;
            }

            return Errors.Count == 0;
        }

        /// <summary>
        /// Empty text is accepted and leaves _bmi.Age unchanged. Text that int.TryParse rejects,
        /// such as "12.5" or "abc", adds an error keyed by the field's name and also leaves the old
        /// value in place. The other parsers follow the same pattern.
        /// </summary>
        private bool ValidateAge()
        {
            if (!string.IsNullOrEmpty(_age))
            {
                int age;
                if (!int.TryParse(_age, out age))
                {
                    Errors.Add(new ValidationError("Invalid Age", Fields.Age.ToString()));
                    return false;
                }

                _bmi.Age = age;
            }

            return true;
        }

        /// <summary>
        /// Parses as decimal, so "170.5" is accepted; decimal.TryParse uses the current culture for
        /// the decimal separator.
        /// </summary>
        private bool ValidateCm()
        {
            if (!string.IsNullOrEmpty(_cm))
            {
                decimal cm;
                if (!decimal.TryParse(_cm, out cm))
                {
                    Errors.Add(new ValidationError("Invalid Height (Cms)", Fields.Cm.ToString()));
                    return false;
                }

                _bmi.Cm = cm;
            }

            return true;
        }

        /// <summary>
        /// Feet and inches parse as whole numbers, so "5.5" is rejected here, while centimetres
        /// accept fractions.
        /// </summary>
        private bool ValidateFeet()
        {
            if (!string.IsNullOrEmpty(_feet))
            {
                int feet;
                if (!int.TryParse(_feet, out feet))
                {
                    Errors.Add(new ValidationError("Invalid Height (Feet)", Fields.Feet.ToString()));
                    return false;
                }

                _bmi.Feet = feet;
            }

            return true;
        }

        private bool ValidateInches()
        {
            if (!string.IsNullOrEmpty(_inches))
            {
                int inches;
                if (!int.TryParse(_inches, out inches))
                {
                    Errors.Add(new ValidationError("Invalid Height (Inches)", Fields.Inches.ToString()));
                    return false;
                }

                _bmi.Inches = inches;
            }

            return true;
        }

        /// <summary>
        /// Weight accepts decimals like Cm; CalculateBmi later divides it by the squared height in
        /// metres.
        /// </summary>
        private bool ValidateWeight()
        {
            if (!string.IsNullOrEmpty(_weight))
            {
                decimal weight;
                if (!decimal.TryParse(_weight, out weight))
                {
                    Errors.Add(new ValidationError("Invalid Weight", Fields.Weight.ToString()));
                    return false;
                }

                _bmi.Weight = weight;
            }

            return true;
        }

        /// <summary>
        /// Fields.All clears everything. Otherwise it removes the errors whose Property text equals
        /// the field's name, walking backwards so that RemoveAt does not shift entries not yet
        /// checked.
        /// </summary>
        private void RemoveErrors(Fields field)
        {
            if (Fields.All == field)
            {
                Errors.Clear();
                return;
            }

            for (int i = Errors.Count - 1; i >= 0; i--)
            {
                if (Errors[i].Property == field.ToString())
                {
                    Errors.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Holds a Fields name as text. Refresh and Validate set it to Age, and DoSummaryAsync sets
        /// it to the first error's property when validation fails.
        /// </summary>
        public string FocussedName
        {
            get { return _focussedName; }
            set
            {
                _focussedName = value;
                this.RaisePropertyChanged(() => this.FocussedName);
            }
        }

        public override void Refresh()
        {
            // Clearing first means the setter calls below find no errors and publish no messages,
            // since empty text never fails to parse.
            Errors.Clear();
            Age = string.Empty;
            Cm = string.Empty;
            Feet = string.Empty;
            Inches = string.Empty;
            Weight = string.Empty;
            // The setters above skip empty strings when parsing, so the old numbers would survive.
            // A fresh Bmi is needed to zero them. Its Unit is copied again from the selected
            // record in _unit.
            _bmi = new Bmi();
            _bmi.Unit = _unit.Id;
            FocussedName = Fields.Age.ToString();
        }

        #region Commands

        public ICommand SummaryCommand
        {
            // Creates a new MvxCommand on every read. The command starts DoSummaryAsync without
            // waiting for the returned task.
            get { return new MvxCommand(() => { DoSummaryAsync(); }); }
        }

        #endregion

        #region Operations

        public async Task DoSummaryAsync()
        {
            // Validation runs on the calling thread. DoSummary is run through
            // Task.Factory.StartNew only when Errors is empty, with IsBusy true while it is
            // awaited.
            Validate(false);

            if (Errors.Count > 0)
            {
                // Errors[0] is the first failure in Validate's order: age, then height, then
                // weight. All height errors are keyed Feet, so focus goes to the Feet field even
                // in centimetre mode.
                FocussedName = Errors[0].Property.ToString();
                return;
            }

            IsBusy = true;

            await Task.Factory.StartNew(() =>
            {
                DoSummary();
            });

            IsBusy = false;
        }
        

        /// <summary>
        /// Expects Validate to have passed. In feet mode it overwrites _bmi.Cm, then publishes the
        /// BMI, the minor flag and the chart ranges through property setters.
        /// </summary>
        void DoSummary()
        {
            // set HeightInCm
            if (_bmi.Unit == HeightUnit.Feet)
            {
                // Total inches times 2.54: 5 ft 7 in gives (60 + 7) * 2.54 = 170.18 cm. In
                // centimetre mode the parsed Cm is used as entered.
                _bmi.Cm = (((_bmi.Feet * 12) + _bmi.Inches) * 2.54M);
            }

            // Writing the text back runs the Cm setter, which shows the converted height and
            // reparses the same number into _bmi.Cm.
            Cm = _bmi.Cm.ToString();

            // calculate Bmi
            BmiResult = CalculateBmi(_bmi.Cm, _bmi.Weight);

            // get AgeGroup
            AgeGroup ageGroup = GetAgeGroup(_bmi.Age);

            // get minor status (true if less than 18 years)
            Minor = (_bmi.Age < 18);

            // set StandardBmi
            decimal min, max;
            min = max = 0;

            // The male row always fills StandardBmi, adults included; for the adult groups the
            // chart's male and female ranges are equal.
            HeightWeightRecord hwr = _lst.Where(x => x.AgeGroup == ageGroup && x.Gender == Gender.Male).FirstOrDefault();
            if (hwr != null)
            {
                min = hwr.Min;
                max = hwr.Max;
                StandardBmi = string.Format("{0} - {1}", min, max);
            }

            // For under-18s both gendered ranges are shown: age 10 gives boys "14.5 - 20.5" and
            // girls "14.5 - 22". For adults, StandardBmiBoys and StandardBmiGirls keep whatever
            // they held before.
            if (_minor)
            {
                StandardBmiBoys = StandardBmi;

                hwr = _lst.Where(x => x.AgeGroup == ageGroup && x.Gender == Gender.Female).FirstOrDefault();
                if (hwr != null)
                {
                    min = hwr.Min;
                    max = hwr.Max;
                    StandardBmiGirls = string.Format("{0} - {1}", min, max);
                }
                else
                    StandardBmiGirls = "Unknown";
            }
        }

        /// <summary>
        /// Clears all errors, including parse errors the setters recorded, then checks only the
        /// parsed numbers in _bmi. A field whose text failed to parse is therefore judged by its
        /// last good value. Age 0 adds two errors because it fails both the zero check and the
        /// four-or-under check; a negative age adds only the second.
        /// </summary>
        public void Validate(bool detailOnly)
        {
            FocussedName = Fields.Age.ToString();
            RemoveErrors(Fields.All);

            if (_bmi.Age == 0)
            {
                Errors.Add(new ValidationError("Invalid Age", Fields.Age.ToString()));
            }
            if (_bmi.Age <= 4)
            {
                Errors.Add(new ValidationError("Age must be more than 4", Fields.Age.ToString()));
            }
            // Fires only when no height is stored in either unit, and the unit-specific check
            // below can then add a second error. Values left over from the other unit count here:
            // in centimetre mode, feet 5 with cm 0 skips this check but fails the next one.
            if (_bmi.Cm == 0 && _bmi.Feet == 0 && _bmi.Inches == 0)
            {
                Errors.Add(new ValidationError("Invalid Height", Fields.Feet.ToString()));
            }

            bool isHeightInCm = (_bmi.Unit == HeightUnit.Centimeter);
            if (isHeightInCm)
            {
                if (_bmi.Cm == 0)
                {
                    Errors.Add(new ValidationError("Please enter Height", Fields.Feet.ToString()));
                }
            }
            else
            {
                if (_bmi.Feet == 0 && _bmi.Inches == 0)
                {
                    Errors.Add(new ValidationError("Please enter Height", Fields.Feet.ToString()));
                }
            }
            if (_bmi.Weight == 0)
            {
                Errors.Add(new ValidationError("Invalid Weight", Fields.Weight.ToString()));
            }
        }

        private decimal CalculateBmi(decimal cm, decimal wt)
        {
            // Weight divided by the squared height in metres, rounded to one decimal with
            // Math.Round's default to-even rounding. For example, 70 kg at 170.18 cm gives 70 /
            // 2.8961 ≈ 24.17, returned as 24.2. A zero cm throws DivideByZeroException.
            decimal bmi = Math.Round(wt / (cm / 100 * (cm / 100)), 1);
            return bmi;
        }

        /// <summary>
        /// Sixteen age groups for each gender, thirty-two rows in all, each holding a Min to Max
        /// range; the groups from 18 up have the same range for both genders. Lookups take the
        /// first match, so a duplicated row would hide the later one.
        /// </summary>
        IList<HeightWeightRecord> StandardChart()
        {
            return new List<HeightWeightRecord>()
            {
                new HeightWeightRecord { AgeGroup = AgeGroup.Upto5, Min = 14, Max = 18, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto6, Min = 14, Max = 18, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto7, Min = 14, Max = 18, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto8, Min = 14, Max = 19, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto9, Min = 14.5M, Max = 19.5M, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto10, Min = 14.5M, Max = 20.5M, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto11, Min = 15, Max = 21.5M, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto12, Min = 15.5M, Max = 22.5M, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto13, Min = 16, Max = 23.5M, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto14, Min = 16.5M, Max = 24.5M, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto15, Min = 17, Max = 25, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto16, Min = 17, Max = 26.5M, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto17, Min = 17, Max = 27, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto34, Min = 17, Max = 28, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto54, Min = 17, Max = 29, Gender = Gender.Male }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Above54, Min = 17, Max = 30, Gender = Gender.Male }

                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto5, Min = 13, Max = 17.5M, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto6, Min = 13, Max = 18, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto7, Min = 13, Max = 18.5M, Gender = Gender.Female }

                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto8, Min = 13.5M, Max = 19, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto9, Min = 13.5M, Max = 21, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto10, Min = 14.5M, Max = 22, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto11, Min = 14.5M, Max = 23, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto12, Min = 15, Max = 24, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto13, Min = 15.5M, Max = 25, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto14, Min = 16, Max = 25.5M, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto15, Min = 16.5M, Max = 26, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto16, Min = 16.5M, Max = 26.5M, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto17, Min = 17, Max = 27, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto34, Min = 17, Max = 28, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Upto54, Min = 17, Max = 29, Gender = Gender.Female }
                , new HeightWeightRecord { AgeGroup = AgeGroup.Above54, Min = 17, Max = 30, Gender = Gender.Female }
            };
        }

        /// <summary>
        /// Ages 5 through 17 each get their own group, and 18 to 34 and 35 to 54 are grouped by
        /// range. Anything else, including ages under 5 and negative ages, falls to Above54; for
        /// example, 40 maps to Upto54. Validate rejects ages of 4 or less before DoSummary calls
        /// this.
        /// </summary>
        AgeGroup GetAgeGroup(int age)
        {
            AgeGroup  ageGroup = AgeGroup.Above54;

            if (age == 5)
                ageGroup = AgeGroup.Upto5;
            else if (age == 6)
                ageGroup = AgeGroup.Upto6;
            else if (age == 7)
                ageGroup = AgeGroup.Upto7;
            else if (age == 8)
                ageGroup = AgeGroup.Upto8;
            else if (age == 9)
                ageGroup = AgeGroup.Upto9;
            else if (age == 10)
                ageGroup = AgeGroup.Upto10;
            else if (age == 11)
                ageGroup = AgeGroup.Upto11;
            else if (age == 12)
                ageGroup = AgeGroup.Upto12;
            else if (age == 13)
                ageGroup = AgeGroup.Upto13;
            else if (age == 14)
                ageGroup = AgeGroup.Upto14;
            else if (age == 15)
                ageGroup = AgeGroup.Upto15;
            else if (age == 16)
                ageGroup = AgeGroup.Upto16;
            else if (age == 17)
                ageGroup = AgeGroup.Upto17;
            else if (age >= 18 && age <= 34)
                ageGroup = AgeGroup.Upto34;
            else if(age >= 35 && age <= 54)
                ageGroup = AgeGroup.Upto54;
            else
                ageGroup = AgeGroup.Above54;

            return ageGroup;
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// The names double as error keys: ValidationError.Property holds the field's ToString()
        /// text, and RemoveErrors and FocussedName compare against that text.
        /// </summary>
        private enum Fields
        {
            Age,
            Unit,
            Cm,
            Feet,
            Inches,
            Weight,

            // end marker
            All
        }

        /// <summary>
        /// Explicit values 0 to 15 in ascending age order; this code compares groups only for
        /// equality.
        /// </summary>
        private enum AgeGroup
        {
            Upto5 = 0,
            Upto6 = 1,
            Upto7 = 2,
            Upto8 = 3,
            Upto9 = 4,
            Upto10 = 5,
            Upto11 = 6,
            Upto12 = 7,
            Upto13 = 8,
            Upto14 = 9,
            Upto15 = 10,
            Upto16 = 11,
            Upto17 = 12,
            Upto34 = 13,
            Upto54 = 14,
            Above54 = 15
        }

        /// <summary>
        /// The parsed numbers behind the form. Unit decides whether Cm or Feet and Inches count as
        /// the height, though Validate's first height check looks at all three.
        /// </summary>
        private class Bmi
        {
            public int Age { get; set; }
            public HeightUnit Unit { get; set; }
            public decimal Cm { get; set; }
            public int Feet { get; set; }
            public int Inches { get; set; }
            public decimal Weight { get; set; }
        }

        /// <summary>
        /// One chart row: the normal BMI range Min to Max for an age group and gender, which
        /// DoSummary formats as "Min - Max".
        /// </summary>
        private class HeightWeightRecord
        {
            public AgeGroup AgeGroup { get; set; }
            public decimal Min { get; set; }
            public decimal Max { get; set; }
            public Gender Gender { get; set; }
        }

        #endregion
    }
}
