/*
 * A dialog where the user picks a destination directory for a report and confirms it. The upload
 * icon opens FileSelectorActivity, starting from the view model's current DestinationDirectory.
 * The save button refuses a blank directory with a toast. Otherwise it hands control to the
 * hosting activity's Save, so the activity decides whether the dialog closes. The bound view model
 * must implement IReportViewModel, because OnCreateView casts it.
 */
using System;
using Android.Content;
using Android.Widget;
using AndroidX.Core.Content;
using TalsaRo.Core;
using TalsaRo.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace TalsaRo.Droid.Views
{
    public class PathFragment : MvxDialogFragment
    {
        IReportViewModel _viewModel;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.PathDialogLayout, null);

            // This cast throws if the bound view model does not implement IReportViewModel. Both
            // click handlers below read this field.
            _viewModel = (IReportViewModel)ViewModel;

            var imgButton = view.FindViewById<ImageView>(Resource.Id.imgUploadButton);

            if (imgButton != null)
            {
                imgButton.Click += (b, e) =>
                {
                    Intent intent = new Intent(Activity, typeof(FileSelectorActivity));
                    intent.PutExtra("Directory", _viewModel.DestinationDirectory);
                    StartActivityForResult(intent, 0);
                };
            }

            var btnsave = view.FindViewById<Button>(Resource.Id.btnSave);

            if (btnsave != null)
                btnsave.Click += SaveClick;

            return view;
        }

        public override Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState)
        {
            Android.App.Dialog dialog = base.OnCreateDialog(savedInstanceState);
            // The window feature must be requested before the dialog's content is added, which is
            // why it happens here and not in OnCreateView.
            dialog.RequestWindowFeature((int)Android.Views.WindowFeatures.NoTitle);

            return dialog;
        }

        void SaveClick(object sender, EventArgs eventArgs)
        {
            bool result = false;

            // A value such as "   " counts as missing, the same as null or empty.
            if (string.IsNullOrWhiteSpace(_viewModel.DestinationDirectory))
            {
                Toast.MakeText(Activity, "Invalid Directory or File Name", ToastLength.Long).Show();

                result = false;
            }
            else
            {
                result = true;
            }

            if (result)
                if (Activity is IBaseDataEntry)
                {
                    var baseActivity = Activity as IBaseDataEntry;
                    baseActivity.Save();
                }
        }
    }
}
