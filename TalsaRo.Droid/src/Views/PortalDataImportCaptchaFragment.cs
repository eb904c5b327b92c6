/*
 * Shows a title-less dialog with a captcha image and a text field. On save it publishes the typed
 * answer as a CaptchaMessage through the host activity's messenger, then closes. The image arrives
 * as a base64 PNG, possibly prefixed with a data URI header. That header is stripped, and the rest
 * is decoded into a bitmap and set on the image view. UpdateCaptcha repeats the same decoding to
 * swap in a new image while the dialog is open.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaRo.Core.Messages;
using MvvmCross.Droid.Support.V4;
using System;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Android.Graphics;
using Android.App;
using System.Timers;
using Android.Content;

namespace TalsaRo.Droid.Views
{
    public class PortalDataImportCaptchaFragment : MvxDialogFragment
    {
        EditText _editText;
        ImageView _imageView;
        Button _btnSave;
        string _captchaImage;

        public PortalDataImportCaptchaFragment()
        {
        }

        /// <summary>
        /// Storing the image in Arguments lets an instance rebuilt through the parameterless
        /// constructor still find it in OnCreateView.
        /// </summary>
        public PortalDataImportCaptchaFragment(string captchaImage)
        {
            _captchaImage = captchaImage;
            var args = new Bundle();
            args.PutString("captchaImage", captchaImage);
            Arguments = args;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = this.BindingInflate(Resource.Layout.dataimportcaptcha_fragment, null);

            _btnSave = view.FindViewById<Button>(Resource.Id.btn_save);
            if (_btnSave != null)
            {
                _btnSave.Click += SaveButtonClicked;
            }

            _editText = view.FindViewById<EditText>(Resource.Id.et_captcha);
            _imageView = view.FindViewById<ImageView>(Resource.Id.iv_captcha);
            if (_imageView != null)
            {
                // The field is null when the fragment was recreated through the parameterless
                // constructor, so the bundled copy is used instead.
                _captchaImage = _captchaImage ?? Arguments?.GetString("captchaImage");
                var ImageBytes = Convert.FromBase64String(_captchaImage.Replace("data:image/png;base64,", string.Empty));
                Bitmap imageBimtmap = BitmapFactory.DecodeByteArray(ImageBytes, 0, ImageBytes.Length);
                Activity.RunOnUiThread(() =>
                {
                    _imageView.SetImageBitmap(imageBimtmap);
                });
            }

            return view;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            Dialog dialog = base.OnCreateDialog(savedInstanceState);
            // request a window without the title
            dialog.RequestWindowFeature((int) WindowFeatures.NoTitle);
            return dialog;
        }

        /// <summary>
        /// Has an effect only after OnCreateView has found the image view; before that, or when the
        /// layout lacks it, the call does nothing.
        /// </summary>
        public void UpdateCaptcha(string captchaImage)
        {
            if (_imageView != null)
            {
                var ImageBytes = Convert.FromBase64String(captchaImage.Replace("data:image/png;base64,", string.Empty));
                Bitmap imageBimtmap = BitmapFactory.DecodeByteArray(ImageBytes, 0, ImageBytes.Length);
                Activity.RunOnUiThread(() =>
                {
                    _imageView.SetImageBitmap(imageBimtmap);
                });
            }
        }

        /// <summary>
        /// Requires the host activity to be a BaseActivity, since its Messenger carries the answer;
        /// the text is sent as typed, even when empty.
        /// </summary>
        void SaveButtonClicked(object sender, EventArgs e)
        {
            ((BaseActivity)Activity).Messenger.Publish(new CaptchaMessage(this, _editText.Text));
            this.Dismiss();
        }
    }
}
