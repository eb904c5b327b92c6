/*
 * A dialog that collects PDF mail and destination details bound to the report view model. Once its
 * Save button passes validation, it hands saving back to the hosting activity.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.App;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using TalsaRo.Core.ViewModels;
using System;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Droid.Views;

public class QuotationReportPdfSettingFragment : MvxDialogFragment
{
    private IReportViewModel _viewModel;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);
        var view = this.BindingInflate(Resource.Layout.fragment_quotation_report_pdf_setting, null);
        // This is the view model the activity assigned before Show. It is cast to IReportViewModel
        // so the click handler can read the email and destination fields.
        _viewModel = (IReportViewModel)ViewModel;

        var save = view.FindViewById<Button>(Resource.Id.btSave);
        if (save != null)
            save.Click += SaveClick;

        return view;
    }

    public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        var dialog = base.OnCreateDialog(savedInstanceState);

        // Removes the dialog's title bar so only the inflated layout shows.
        dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);

        return dialog;
    }

    /// <summary>
    /// Validation runs in two stages. In email mode the address must be non-blank and pass
    /// Helper.IsEmailValid. Then directory and file name must both be non-blank. Each failure shows
    /// a toast and blocks saving; for example, a valid address with a blank file name gives the
    /// directory or file name error.
    /// </summary>
    private void SaveClick(object sender, EventArgs eventArgs)
    {
        var fileDone = false;

        if (_viewModel.EnableEmail)
        {
            if (string.IsNullOrWhiteSpace(_viewModel.EmailId))
            {
                Toast.MakeText(Activity, "Enter Email Id", ToastLength.Long).Show();
            }
            else if (!Helper.IsEmailValid(_viewModel.EmailId))
            {
                Toast.MakeText(Activity, "Invalid Email Id", ToastLength.Long).Show();
            }
            else
            {
                fileDone = true;
            }
        }
        else
        {
            fileDone = true;
        }

        if (fileDone)
        {
            if (string.IsNullOrWhiteSpace(_viewModel.DestinationDirectory) ||
                string.IsNullOrWhiteSpace(_viewModel.DestinationFileName))
            {
                Toast.MakeText(Activity, "Invalid Directory or File Name", ToastLength.Long).Show();

                fileDone = false;
            }
            else
            {
                fileDone = true;
            }
        }

        // Saving is left to the activity, and nothing happens unless it implements IBaseDataEntry.
        if (fileDone && Activity is IBaseDataEntry)
            ((IBaseDataEntry)Activity).Save();
    }
}
