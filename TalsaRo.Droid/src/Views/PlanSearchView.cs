/*
 * An activity shows a plan search screen by hosting FragmentPlanSearch inside content_frame. The
 * fragment shares the activity's PlanSearchViewModel.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using MvvmCross.Droid.Support.V7.AppCompat;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// With Orientation and ScreenSize declared, the activity handles rotation itself rather than
    /// being recreated, so the fragment isn't rebuilt on rotation.
    /// </summary>
    [Activity(Label = "Premium Calculator",
            ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PlanSearchView : BaseActivity
    {
        PlanSearchViewModel planSearchViewModel;
        FragmentPlanSearch planSearchFragment;

        protected override void OnViewModelSet()
        {
            planSearchViewModel = (PlanSearchViewModel)ViewModel;

            SetContentView(Resource.Layout.activity_base_data_entry);

            planSearchFragment = new FragmentPlanSearch();
            // The fragment must get the ViewModel before the transaction so its BindingInflate
            // binds to it.
            planSearchFragment.ViewModel = ViewModel;

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, planSearchFragment).Commit();
        }
    }
}
