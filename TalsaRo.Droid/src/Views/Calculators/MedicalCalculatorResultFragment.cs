using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    public class MedicalCalculatorResultFragment : BindingFragment<MedicalCalculatorResultViewModel>
    {
        public MedicalCalculatorResultFragment() : base(Resource.Layout.medical_calculator_result) { }
    }
}
