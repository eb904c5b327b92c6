/*
 * Shows a dialog without a title bar for copying selected policy rows in a quotation. Its close
 * button asks the host activity to save, and QuotationActivity.Save then copies the rows and
 * dismisses this dialog.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    public class QuotationCopyPolicyFragment : MvxDialogFragment
    {
        private QuotationViewModel _viewModel => (QuotationViewModel)ViewModel;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.f_input_quotation_copypolicy, null);

            //Close
            var btnClose = view.FindViewById<Button>(Resource.Id.btnClose);
            // Named Calculate, but it only forwards to the host activity's Save.
            if (btnClose != null)
                btnClose.Click+=(b,e)=> Calculate();

            return view;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // Removes the title bar, so the dialog shows only the inflated layout.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            return dialog;
        }

        private void Calculate()
        {
            // If the host does not implement IBaseDataEntry, nothing happens and the dialog stays
            // open.
            if (Activity is IBaseDataEntry)
                ((IBaseDataEntry)Activity).Save(); //Save and Close the dialog
        }
    }
}
