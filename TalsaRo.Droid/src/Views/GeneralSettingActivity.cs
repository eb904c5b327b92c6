/*
 * A settings activity hosts a one-page ViewPager whose fragment shares the activity's
 * GeneralSettingViewModel. It also receives the directory chosen in FileSelectorActivity and
 * writes it back to that ViewModel.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.ViewModels;
using Google.Android.Material.Tabs;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
	[Activity(Label = "Settings")]
	public class GeneralSettingActivity : BaseActivity, IBaseDataEntry
	{
		public new GeneralSettingViewModel ViewModel
		{
			// Casts the base ViewModel on first access and caches it.
			get { return _viewModel ?? (_viewModel = (GeneralSettingViewModel)base.ViewModel); }
		}

		GeneralSettingViewModel _viewModel;

        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.activity_connect_calculator);

			// MvxViewModelInstanceRequest hands the fragment this exact ViewModel instance, so a
			// directory set in OnActivityResult is visible to the fragment.
			var tabs = new List<MvxViewPagerFragmentInfo>
			{
				new MvxViewPagerFragmentInfo("General", null, typeof(FragmentGeneralSetting), new MvxViewModelInstanceRequest(ViewModel))
			};

			ViewPager viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
			if (viewPager != null)
			{
				// Keeps up to three pages on each side of the current one alive; with a single
				// tab, this has no effect yet.
				viewPager.OffscreenPageLimit = 3;

				var adapter = new MvxFragmentPagerAdapter(this, SupportFragmentManager, tabs);
				viewPager.Adapter = adapter;
			}

			TabLayout tabLayout = FindViewById<TabLayout>(Resource.Id.tab_layout);

			if (tabLayout != null)
			{
				// Builds the tabs from the adapter's pages, here one tab titled "General".
				tabLayout.SetupWithViewPager(viewPager);
			}
		}

		public void Save()
		{
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Cancelled or failed picks leave DestinationDirectory unchanged.
			if (resultCode != Result.Ok)
			{
				return;
			}

			// requestCode isn't checked, so any Ok result from a child activity sets
			// DestinationDirectory from its "Directory" extra.
			ViewModel.DestinationDirectory = data.GetStringExtra("Directory");
		}
	}
}
