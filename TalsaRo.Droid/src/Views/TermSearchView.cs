/*
 * An activity shows a term search screen by hosting FragmentTermSearch inside content_frame. The
 * fragment shares the activity's TermSearchViewModel.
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
    /// Declaring Orientation and ScreenSize keeps the activity alive across rotation instead of
    /// recreating it and its fragment.
    /// </summary>
    [Activity(Label = "Search",
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class TermSearchView : BaseActivity
    {
        TermSearchViewModel termSearchViewModel;
        FragmentTermSearch termSearchFragment;

        protected override void OnViewModelSet()
        {
            termSearchViewModel = (TermSearchViewModel)ViewModel;

            SetContentView(Resource.Layout.activity_base_data_entry);

            termSearchFragment = new FragmentTermSearch();
            // Assigned before the transaction so the fragment's binding inflation uses this
            // ViewModel.
            termSearchFragment.ViewModel = ViewModel;

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, termSearchFragment).Commit();
        }
    }
}
