using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    public class MedicalCalculatorResultFragment : MvxFragment
    {
        public new MedicalCalculatorResultViewModel ViewModel
        {
            get { return (MedicalCalculatorResultViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.medical_calculator_result, null);
        }
    }
}
