using Android.App;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views.Combination
{
    [Activity(Label = "Regular Income")]
    public class RegularIncomeAfter16YearActivity : PolicyListActivity<RegularIncomeAfter16YearViewModel>
    {
        public RegularIncomeAfter16YearActivity() : base(Resource.Layout.regular_income_after16year) { }
    }
}
