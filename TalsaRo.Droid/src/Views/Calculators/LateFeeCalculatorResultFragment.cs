using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    public class LateFeeCalculatorResultFragment : BindingFragment<LateFeeCalculatorResultViewModel>
    {
        public LateFeeCalculatorResultFragment() : base(Resource.Layout.late_fee_calculator_result) { }
    }
}
