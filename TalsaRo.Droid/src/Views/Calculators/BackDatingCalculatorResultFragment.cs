using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    public class BackDatingCalculatorResultFragment : BindingFragment<BackDatingCalculatorResultViewModel>
    {
        public BackDatingCalculatorResultFragment() : base(Resource.Layout.back_dating_calculator_result) { }
    }
}
