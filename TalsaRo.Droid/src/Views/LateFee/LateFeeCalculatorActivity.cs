/*
 * Runs the late-fee screen. It shows a progress overlay while the view model is busy, moves focus
 * to whichever input the view model names, opens a date picker from three image buttons, and sends
 * menu taps to calculate or refresh. Each picker click first parses the matching view-model date
 * string into _date, falling back to today. It also records in _dateDialogType which field the
 * picker serves. OnCreateDialog builds the picker from _date, and the shared OnDateSet handler
 * writes the chosen date back to that field as a formatted string, so both fields must be set
 * before ShowDialog runs.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TalsaRo.Core;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.ViewModels;
using MvvmCross.Binding.BindingContext;

namespace TalsaRo.Droid.Views.LateFee
{
    [Activity(Label = "Late Fee / Revival",
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class LateFeeCalculatorActivity : BaseActivity, IBaseDataEntry
    {
        /// <summary>
        /// Overlay whose Visible property follows the view model's IsBusy through the binding set
        /// up in OnViewModelSet.
        /// </summary>
        private BindableProgress _bindableProgress;
        /// <summary>
        /// Dialog ids passed to ShowDialog and matched in OnCreateDialog, one per date field.
        /// </summary>
        private const int DATE_DIALOG_DOC = 0;
        private const int DATE_DIALOG_FUP = 1;
        private const int DATE_DIALOG_CALCULATIONON = 2;
        private const int DATE_PICKER_THEME = 16973939;
        /// <summary>
        /// Seed date for the next picker, written by a click handler just before ShowDialog and
        /// read by OnCreateDialog.
        /// </summary>
        private DateTime _date;
        /// <summary>
        /// Tells the shared OnDateSet handler which view-model property receives the picked date.
        /// </summary>
        private DateDialogType _dateDialogType;
        private LateFeeCalculatorViewModel _viewModel;

        public new LateFeeCalculatorViewModel ViewModel
        {
            get { return _viewModel ?? (LateFeeCalculatorViewModel)base.ViewModel; }
        }

        protected override void OnViewModelSet()
        {
            // The layout must be inflated first, or the FindViewById calls below find no image
            // buttons.
            SetContentView(Resource.Layout.view_edit_lfc);

            _bindableProgress = new BindableProgress(this);
            var set = this.CreateBindingSet<LateFeeCalculatorActivity, LateFeeCalculatorViewModel>();
            set.Bind(_bindableProgress).For(p => p.Visible).To(vm => vm.IsBusy);
            set.Apply();

            //Handle Form Validation
            this.CreateBinding().For(v => v.FocussedName).To<LateFeeCalculatorViewModel>(vm => vm.FocussedName).OneWay().Apply();

            //Datepickers
            var d1 = FindViewById<ImageView>(Resource.Id.imgDoc);
            // A handler is attached only when the layout contains this image, so a layout without
            // it simply has no picker for that field.
            if (d1 != null)
                d1.Click += (sender1, e1) =>
                {
                    // An empty or unparsable Doc string opens the picker on today instead.
                    if (!Helper.DateParse(ViewModel.Doc, out _date )) _date = DateTime.Today;
                    _dateDialogType = DateDialogType.Doc;
                    ShowDialog(DATE_DIALOG_DOC);
                };

            var d2 = FindViewById<ImageView>(Resource.Id.imgFup);
            if (d2 != null)
                d2.Click += (sender1, e1) =>
                {
                    if (!Helper.DateParse(ViewModel.Fup, out _date)) _date = DateTime.Today;
                    _dateDialogType = DateDialogType.Fup;
                    ShowDialog(DATE_DIALOG_FUP);

                };

            var d3 = FindViewById<ImageView>(Resource.Id.imgCalcDt);
            if (d3 != null)
                d3.Click += (sender1, e1) =>
                {
                    if (!Helper.DateParse(ViewModel.CalculationDate, out _date))
                        _date = DateTime.Today;

                    _dateDialogType = DateDialogType.CalculationOn;
                    ShowDialog(DATE_DIALOG_CALCULATIONON);
                };
        }

        private string _focussedName;

        public string FocussedName
        {
            set
            {
                // A null name is ignored, so the previous name and the current focus stay as they
                // are.
                if (value != null)
                {
                    _focussedName = value;

                    var ctlName = MapFocussedNameToControlName(_focussedName);

                    // Looks up the control id by its resource name at runtime; an unrecognised
                    // field maps to an empty name, and the ?. below skips the focus call when no
                    // view is found.
                    var resourceId = Resources.GetIdentifier(ctlName, "id", PackageName);
                    FindViewById(resourceId)?.RequestFocus();
                }
            }
            get { return _focussedName; }
        }

        protected override Dialog OnCreateDialog(int id)
        {
            switch (id)
            {
                case DATE_DIALOG_DOC:
                    // DatePickerDialog counts months from zero while DateTime counts from one, so
                    // a March date (Month 3) is passed as 2.
                    return new DatePickerDialog(this, DATE_PICKER_THEME, OnDateSet, _date.Year, _date.Month - 1, _date.Day);
                case DATE_DIALOG_FUP:
                    return new DatePickerDialog(this, DATE_PICKER_THEME, OnDateSet, _date.Year, _date.Month - 1, _date.Day);
                case DATE_DIALOG_CALCULATIONON:
                    return new DatePickerDialog(this, DATE_PICKER_THEME, OnDateSet, _date.Year, _date.Month - 1, _date.Day);
            }

            // Ids other than the three date dialogs produce no dialog.
            return null;
        }

        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // All three pickers share this handler, so the field is chosen by _dateDialogType, not
            // by the sender.
            switch (_dateDialogType)
            {
                case DateDialogType.Doc:
                    ViewModel.Doc = e.Date.ToString(Constants.DATEFORMAT);
                    break;
                case DateDialogType.Fup:
                    ViewModel.Fup = e.Date.ToString(Constants.DATEFORMAT);
                    break;
                case DateDialogType.CalculationOn:
                    ViewModel.CalculationDate = e.Date.ToString(Constants.DATEFORMAT);
                    break;
            }
        }

        /// <summary>
        /// Compares the name against each Fields member's enum name in turn; a name that matches
        /// none yields an empty string.
        /// </summary>
        private string MapFocussedNameToControlName(string value)
        {
            if (value == LateFeeCalculatorViewModel.Fields.HolderName.ToString())
            {
                return "edtHolderName";

            }
            else if (value == LateFeeCalculatorViewModel.Fields.Doc.ToString())
            {
                return "edtDoc";
            }
            else if (value == LateFeeCalculatorViewModel.Fields.PlanNo.ToString())
            {
                return "edtPlan";
            }
            else if (value == LateFeeCalculatorViewModel.Fields.PlanMode.ToString())
            {
                return "spinner";
            }
            else if (value == LateFeeCalculatorViewModel.Fields.Premium.ToString())
            {
                return "edtPremium";
            }
            else if (value == LateFeeCalculatorViewModel.Fields.Fup.ToString())
            {
                return "edtFUP";
            }
            else if (value == LateFeeCalculatorViewModel.Fields.CalculationDate.ToString())
            {
                return "edtCalcDt";
            }
            else if (value == LateFeeCalculatorViewModel.Fields.InstallmentPaid.ToString())
            {
                return "edtInstallmentPaid";
            }
            return "";

        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_lfc, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // DoSummaryAsync is started but not awaited, so the handler returns true at once
                // while the summary still runs.
                case Resource.Id.action_calc:
                    ViewModel.DoSummaryAsync();
                    return true;

                case Resource.Id.action_refresh:
                    ViewModel.Refresh();
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public void Save()
        {
        }

        /// <summary>
        /// Values line up with the three dialog ids, though the two are set and checked separately.
        /// </summary>
        private enum DateDialogType
        {
            Doc = 0,
            Fup = 1,
            CalculationOn = 2
        }
    }
}
