using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Calculators
{
    [Activity(Label = "Medical Calculator")]
    public class MedicalCalculatorActivity : PolicyListActivity<MedicalCalculatorViewModel>
    {
        public MedicalCalculatorActivity() : base(Resource.Layout.medical_calculator) { }
    }
}
