using Android.App;
using Android.OS;
using Android.Views;
using Google.Android.Material.Snackbar;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    /// <summary>
    /// Shows the result of the calculator named by ResultType in that result's fragment; a result that
    /// could not be made (a null child view model) leaves the page empty. That result's messages (a refused date) show in a
    /// snackbar.
    /// </summary>
    [Activity(Label = "Result")]
    public class CalculatorResultActivity : BaseActivity
    {
        private CalculatorResultViewModel _viewModel;
        private System.Action _share;
        private object _shown;
        private MvxSubscriptionToken _showSnackBar;
        public new CalculatorResultViewModel ViewModel => _viewModel ?? (_viewModel = (CalculatorResultViewModel)base.ViewModel);

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _showSnackBar = Messenger.Subscribe<TextMessage>(message => OnShowSnackBar(message));
        }

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.activity_base_data_entry);
            MvxFragment frag = null;
            switch (ViewModel.ResultType)
            {
                case CalculatorResultType.LateFee:
                    frag = new LateFeeCalculatorResultFragment { ViewModel = ViewModel.LateFeeCalculatorResultViewModel };
                    _share = () => ViewModel.LateFeeCalculatorResultViewModel.DoShare();
                    break;
                case CalculatorResultType.BackDating:
                    frag = new BackDatingCalculatorResultFragment { ViewModel = ViewModel.BackDatingCalculatorResultViewModel };
                    _share = () => ViewModel.BackDatingCalculatorResultViewModel.DoShare();
                    break;
                case CalculatorResultType.VestedBonus:
                    frag = new VestedBonusCalculatorResultFragment { ViewModel = ViewModel.VestedBonusCalculatorResultViewModel };
                    _share = () => ViewModel.VestedBonusCalculatorResultViewModel.DoShare();
                    break;
                case CalculatorResultType.MedicalCalculator:
                    frag = new MedicalCalculatorResultFragment { ViewModel = ViewModel.MedicalCalculatorResultViewModel };
                    _share = () => ViewModel.MedicalCalculatorResultViewModel.DoShare();
                    break;
            }
            if (frag?.ViewModel != null)
            {
                _shown = frag.ViewModel;
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
                MenuId = Resource.Menu.calculator_result_menu;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.action_share)
                return base.OnOptionsItemSelected(item);
            _share();
            return true;
        }

        private void OnShowSnackBar(TextMessage message)
        {
            if (message.Sender == _shown)
                Snackbar.Make(FindViewById(Android.Resource.Id.Content), message.Message, Snackbar.LengthIndefinite).SetAction("Ok", view => { }).Show();
        }
    }
}
