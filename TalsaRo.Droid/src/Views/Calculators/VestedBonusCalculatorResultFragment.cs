using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    public class VestedBonusCalculatorResultFragment : BindingFragment<VestedBonusCalculatorResultViewModel>
    {
        public VestedBonusCalculatorResultFragment() : base(Resource.Layout.vested_bonus_calculator_result) { }
    }
}
