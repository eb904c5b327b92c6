using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    public class BackDatingCalculatorResultFragment : MvxFragment
    {
        public new BackDatingCalculatorResultViewModel ViewModel
        {
            get { return (BackDatingCalculatorResultViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.back_dating_calculator_result, null);
        }
    }
}
