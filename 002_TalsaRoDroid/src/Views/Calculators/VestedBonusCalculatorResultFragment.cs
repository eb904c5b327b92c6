using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    public class VestedBonusCalculatorResultFragment : MvxFragment
    {
        public new VestedBonusCalculatorResultViewModel ViewModel
        {
            get { return (VestedBonusCalculatorResultViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.vested_bonus_calculator_result, null);
        }
    }
}
