/*
 * Android screen for a ready reckoner that inflates its layout, wires a list, a button and a reset
 * image, and binds a progress indicator and a focus name to ReadyReckonerViewModel. The list
 * button hides the keyboard and calls Save, which focuses the Sa field before asking the view
 * model to generate its report. When the view model pushes a FocussedName, the setter turns it
 * into a layout id name and focuses that view. Scrolling near the list end runs the load-more
 * command, and the reset image opens a date picker that writes Dob back.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using TalsaRo.Core.ViewModels;
using System;
using Android.Views;
using Android.Runtime;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using TalsaRo.Core;
using TalsaRo.Core.Helpers;
using Plugin.CurrentActivity;
using Android.Util;
using Xamarin.Essentials;
using Android.Views.InputMethods;
using System.Collections.Generic;
using MvvmCross;
using TalsaRo.Core.Services;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Ready Reckoner")]
    public class ReadyReckonerActivity : BaseActivity, IBaseDataEntry, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Dialog id shared by ShowDialog and OnCreateDialog; only the match between the two
        /// matters.
        /// </summary>
        private const int DATE_DIALOG_HOLDERDOB = 0;

        ReadyReckonerViewModel _viewModel;
        /// <summary>
        /// Casts the base view model once and keeps it, so later reads return the cached instance.
        /// </summary>
        public new ReadyReckonerViewModel ViewModel => _viewModel ?? (_viewModel =
            (ReadyReckonerViewModel)base.ViewModel);

        BindableProgress _bindableProgress;

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.ReadyReckonerView);

            var searchView = FindViewById<MvxListView>(Resource.Id.listreadyreckoner);
            searchView.SetOnScrollListener(this);

            var saView = FindViewById<EditText>(Resource.Id.edtSa);

            var btnReadyReckonerList = FindViewById<Button>(Resource.Id.btnGetList);
            btnReadyReckonerList.Click += (b, e) =>
            {
                var inputManager = (InputMethodManager)GetSystemService(InputMethodService);
                inputManager.HideSoftInputFromWindow(saView.WindowToken, HideSoftInputFlags.ImplicitOnly);
                Save();
            };

            var btnReset = FindViewById<ImageView>(Resource.Id.btnReset);
            // The reset control may be absent from the layout, so the handler is attached only
            // when it is found.
            if (btnReset != null)
                btnReset.Click += (b, e) =>
                {
                    ShowDialog(DATE_DIALOG_HOLDERDOB);
                };

            _bindableProgress = new BindableProgress(this);
            var set = this.CreateBindingSet<ReadyReckonerActivity, ReadyReckonerViewModel>();
            // IsBusy from the view model drives whether the progress indicator is shown.
            set.Bind(_bindableProgress).For(p => p.Visible).To(vm => vm.IsBusy);
            set.Apply();

            // Binds by the string name FocussedName, which must match the property below; OneWay
            // lets only the view model push values into this activity.
            var bindingFromNameToForm = this.CreateBinding()
                .For("FocussedName")
                .To<ReadyReckonerViewModel>(vm => vm.FocussedName)
                .OneWay();
            bindingFromNameToForm.Apply();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var inflater = MenuInflater;
            inflater.Inflate(Resource.Menu.ReadyReckonerMenu, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_share:
                    // Report generation is started without awaiting it, and true marks the item as
                    // handled.
                    ViewModel.GenerateReportAsync();
                    return true;
                case Resource.Id.refresh:
                    Refresh();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        private void Refresh()
        {
            ViewModel.Refresh();
        }

        string _focussedName;
        public string FocussedName
        {
            get { return _focussedName; }
            set
            {
                // A null value is ignored, so the previous name and focus stay as they are.
                if (value != null)
                {
                    _focussedName = value;
                    var controlName = MapFocussedNameToControlName(_focussedName);
                    // Unknown names map to an empty string and find no resource, and the
                    // null-conditional then skips the focus request.
                    var elementName = this.Resources.GetIdentifier(controlName, "id", PackageName);
                    this.FindViewById(elementName)?.RequestFocus();
                }
            }
        }

        private string MapFocussedNameToControlName(string value)
        {
            // Accepts both the property name and the alias "Plan"; for example "HolderAge" maps to
            // "edtHolderAge".
            if (value == nameof(ViewModel.PlanNo) || value == "Plan")
                return "edtPlan";

            if (value == nameof(ViewModel.PlanName))
                return "edtPlanName";

            if (value == nameof(ViewModel.HolderAge))
                return "edtHolderAge";

            if (value == nameof(ViewModel.Sa))
                return "edtSa";

            if (value == "List")
                return "listreadyreckoner";

            return "";
        }

        public void Save()
        {
            // Moves focus to the Sa field, then starts report generation without awaiting it.
            var focussedView = FindViewById<EditText>(Resource.Id.edtSa);

            focussedView?.RequestFocus();

            ViewModel.GenerateReportAsync();
        }

        protected override Dialog OnCreateDialog(int id)
        {
            if (id == DATE_DIALOG_HOLDERDOB)
            {
                DateTime current;
                Helper.DateParse(_viewModel.Dob, out current);

                // DatePickerDialog expects a zero-based month, so a Dob in March (3) is passed as
                // 2.
                return new DatePickerDialog(this, 16973939, OnDateSet, current.Year, current.Month - 1, current.Day);
            }

            return null;
        }

        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // The picked date is stored as a string formatted with Constants.DATEFORMAT.
            ViewModel.Dob = e.Date.ToString(Constants.DATEFORMAT);
        }

        private readonly object Lock = new object();
        /// <summary>
        /// The lock keeps concurrent scroll callbacks from running the load-more check at the same
        /// time.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            lock (Lock)
            {
                // Pages load once the last visible row is within four of the end, e.g. first 10
                // plus 6 visible against a total of 20 gives 16 >= 16; CanLoadMore and IsBusy stop
                // repeat requests while a page is loading.
                if (ViewModel == null)
                    return;

                // Pagination logic
                if ((firstVisibleItem + visibleItemCount) >= (totalItemCount - 4)
                    && ViewModel.CanLoadMore && !ViewModel.IsBusy)
                {
                    ViewModel.LoadMoreCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Left empty; it exists only to satisfy the scroll listener interface.
        /// </summary>
        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
        }
    }
}
