using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// Policy entry dialog of the policy register; Save hands over to the activity's Save once the
    /// policy validates.
    /// </summary>
    public class FragmentMiniPolicy : MvxDialogFragment
    {
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.dialog_mini_policy, null);
            var saveButton = view.FindViewById<Button>(Resource.Id.btnSave);
            if (saveButton != null) saveButton.Click += SaveClick;
            return view;
        }

        private void SaveClick(object sender, EventArgs e)
        {
            var viewModel = (MiniPolicyViewModel)ViewModel;
            viewModel.Validate();
            if (viewModel.ErrorCount == 0 && Activity is IBaseDataEntry)
            {
                ((IBaseDataEntry)Activity).Save();
            }
        }
    }
}
