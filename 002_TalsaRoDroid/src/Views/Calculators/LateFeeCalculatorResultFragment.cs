using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    public class LateFeeCalculatorResultFragment : MvxFragment
    {
        public new LateFeeCalculatorResultViewModel ViewModel
        {
            get { return (LateFeeCalculatorResultViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.late_fee_calculator_result, null);
        }
    }
}
