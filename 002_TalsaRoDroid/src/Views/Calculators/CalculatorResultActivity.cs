using Android.App;
using MvvmCross.Droid.Support.V4;
using TalsaRo.Core;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    /// <summary>
    /// Shows the result of the calculator named by ResultType in that result's fragment; a result that
    /// could not be made (a null child view model) leaves the page empty.
    /// </summary>
    [Activity(Label = "Result")]
    public class CalculatorResultActivity : BaseActivity
    {
        private CalculatorResultViewModel _viewModel;
        public new CalculatorResultViewModel ViewModel => _viewModel ?? (_viewModel = (CalculatorResultViewModel)base.ViewModel);

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.activity_base_data_entry);
            MvxFragment frag = null;
            switch (ViewModel.ResultType)
            {
                case CalculatorResultType.LateFee:
                    frag = new LateFeeCalculatorResultFragment { ViewModel = ViewModel.LateFeeCalculatorResultViewModel };
                    break;
                case CalculatorResultType.BackDating:
                    frag = new BackDatingCalculatorResultFragment { ViewModel = ViewModel.BackDatingCalculatorResultViewModel };
                    break;
                case CalculatorResultType.VestedBonus:
                    frag = new VestedBonusCalculatorResultFragment { ViewModel = ViewModel.VestedBonusCalculatorResultViewModel };
                    break;
                case CalculatorResultType.MedicalCalculator:
                    frag = new MedicalCalculatorResultFragment { ViewModel = ViewModel.MedicalCalculatorResultViewModel };
                    break;
            }
            if (frag?.ViewModel != null)
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
        }
    }
}
