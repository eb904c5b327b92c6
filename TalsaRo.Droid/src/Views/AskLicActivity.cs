/*
 * Opens the Ask L.I.C screen and turns a selection made on its view model into a text message.
 * OnViewModelSet caches the view model and loads the layout. OnCreate subscribes to
 * SelectedMessage, and when one comes from AskLicViewModel the activity opens the device's SMS app
 * addressed and pre-filled from that message.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using TalsaRo.Core;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Ask L.I.C")]
    public class AskLicActivity : BaseActivity, IBaseDataEntry
    {
        private MvxSubscriptionToken _mvxMessageTokenShowDetailMessage;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

           // The handler takes every SelectedMessage in the app, so SelectedMessageReceived
           // filters by sender before acting.
           _mvxMessageTokenShowDetailMessage = Messenger.Subscribe<SelectedMessage>(msg => SelectedMessageReceived(msg));
        }

        private AskLicViewModel _viewModel;
        public AskLicViewModel ViewModel
        {
            get { return _viewModel ?? (_viewModel = (AskLicViewModel)base.ViewModel); }
        }

        protected override void OnViewModelSet()
        {
            _viewModel = ViewModel;

            SetContentView(Resource.Layout.asklicview);
        }

        private void SelectedMessageReceived(SelectedMessage msg)
        {
            if (msg.Sender != null && msg.Sender is AskLicViewModel)
            {
                // StringValue becomes the recipient of the smsto: URI, and Tag becomes the message
                // body through the sms_body extra.
                var smsUri = Android.Net.Uri.Parse(string.Format("smsto:{0}", msg.StringValue));
                var smsIntent = new Intent(Intent.ActionSendto, smsUri);
                smsIntent.PutExtra("sms_body", msg.Tag);
                StartActivity(smsIntent);
            }
        }

        public void Save()
        {
        }
    }
}
