using Android.App;
using Android.Content;
using Google.Android.Material.Snackbar;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;
using TalsaRo.Droid.Views.DataImport;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Agency")]
    public class AgencyActivity : BaseActivity
    {
        private AgencyViewModel _viewModel;
        private MvxSubscriptionToken _loginToken;
        private MvxSubscriptionToken _showSnackBar;
        public new AgencyViewModel ViewModel => _viewModel ?? (_viewModel = (AgencyViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.agency);
            // The MPIN set-up's login goes to LoginActivity; its token then sets the MPIN.
            _loginToken = Messenger.Subscribe<PerformLoginMessage>(msg =>
            {
                if (msg.Sender != ViewModel)
                    return;
                var intent = new Intent(this, typeof(LoginActivity));
                intent.PutExtra("LoginId", msg.LoginId);
                intent.PutExtra("Password", msg.Password);
                StartActivityForResult(intent, 1);
            });
            // The view model's messages (the MPIN set-up's result) show in a snackbar.
            _showSnackBar = Messenger.Subscribe<TextMessage>(msg =>
            {
                if (msg.Sender == ViewModel)
                    Snackbar.Make(FindViewById(Android.Resource.Id.Content), msg.Message, Snackbar.LengthIndefinite).SetAction("Ok", view => { }).Show();
            });
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode != 1)
                return;
            if (resultCode == Result.Ok)
                _ = ViewModel.SetupMPinAsync(data.GetStringExtra("AccessToken"));
            else
                ViewModel.Errors.Add(new ValidationError(data?.GetStringExtra("Message") ?? "Unknown Error", "Mpin"));
        }
    }
}
