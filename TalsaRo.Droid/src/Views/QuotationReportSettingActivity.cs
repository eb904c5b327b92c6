/*
 * Shows quotation report settings as two swipeable tabs, Reports and Plans. Both pages are bound
 * to the activity's own QuotationReportSettingViewModel instance, so they share one state.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Google.Android.Material.Snackbar;
using TalsaRo.Core.ViewModels;
using TalsaRo.Core.Helpers;
using Google.Android.Material.Tabs;
using Fragment = AndroidX.Fragment.App.Fragment;
using ViewPager = AndroidX.ViewPager.Widget.ViewPager;
using TalsaRo.Droid.Report;

using MvvmCross.ViewModels;
using MvvmCross.Droid.Support.V4;
using System.Collections.Generic;

namespace TalsaRo.Droid.Views;

[Activity(Label = "Quotation Setting", Theme = "@style/MyTheme")]
public class QuotationReportSettingActivity : BaseActivity
{
    private QuotationReportSettingViewModel _viewModel;
    /// <summary>
    /// Casts the base view model once and caches it. The page list below reads it twice and so
    /// gives both tabs the same object.
    /// </summary>
    public new QuotationReportSettingViewModel ViewModel
    {
        get
        {
            return _viewModel ?? (_viewModel = (QuotationReportSettingViewModel)base.ViewModel);
        }
    }

    protected override void OnCreate(Bundle bundle)
    {
        base.OnCreate(bundle);
        SetContentView(Resource.Layout.activity_quotation_report_setting);

        var fragments = new List<MvxViewPagerFragmentInfo>
        {
            new MvxViewPagerFragmentInfo("Reports", null, typeof(QuotationReportSettingReportListFragment), new MvxViewModelInstanceRequest(ViewModel)),
            new MvxViewPagerFragmentInfo("Plans", null, typeof(QuotationReportSettingPlanListFragment), new MvxViewModelInstanceRequest(ViewModel))
        };

        var viewPager = this.FindViewById<ViewPager>(Resource.Id.viewPager);
        if (viewPager != null)
        {
            // A limit of three pages per side is more than the two tabs need, so both fragments
            // stay alive while switching.
            viewPager.OffscreenPageLimit = 3;
            viewPager.Adapter = new MvxFragmentPagerAdapter(this, SupportFragmentManager, fragments);
        }

        var tabLayout = this.FindViewById<TabLayout>(Resource.Id.tabLayout);
        if (tabLayout != null)
        {
            // Builds one tab per pager page and keeps the tab selection in step with swipes.
            tabLayout.SetupWithViewPager(viewPager);
        }
    }
}
