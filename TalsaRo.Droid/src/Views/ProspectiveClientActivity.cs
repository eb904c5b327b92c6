/*
 * Builds the tabbed editor for a prospective client, with main, address and contact pages in a
 * view pager. All three fragments are created from the same view model instance, so edits on any
 * tab change one shared object.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Prospective Client")]
    public class ProspectiveClientActivity : BaseActivity, IBaseDataEntry
    {
        private ProspectiveClientViewModel _viewModel;

        /// <summary>
        /// Casts the base view model once and caches it, so later calls return the same instance.
        /// </summary>
        public new ProspectiveClientViewModel ViewModel => _viewModel ?? (_viewModel = (ProspectiveClientViewModel)base.ViewModel);
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.a_prospective_client);
            // The MvxViewModelInstanceRequest passes this existing instance to each page instead
            // of creating a new view model.
            var fragmentItems = new List<MvxViewPagerFragmentInfo>()
            {
                new MvxViewPagerFragmentInfo("Main", null, typeof(FragmentProspectiveClient), new MvxViewModelInstanceRequest(this.ViewModel)),
                new MvxViewPagerFragmentInfo("Addresses", null, typeof(AddressListFragment), new MvxViewModelInstanceRequest(this.ViewModel)),
                new MvxViewPagerFragmentInfo("Contacts", null, typeof(ContactListFragment), new MvxViewModelInstanceRequest(this.ViewModel)),
            };
            var viewPager = FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewpager);
            if (viewPager != null)
            {
                // Keeps every page alive off screen (three here), so switching tabs does not
                // rebuild pages or their bindings.
                viewPager.OffscreenPageLimit = fragmentItems.Count;
                viewPager.Adapter = new MvxFragmentPagerAdapter(this, SupportFragmentManager, fragmentItems);
            }

            var tabLayout = FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.tabLayout);
            // The tabs take their titles from the pager's fragment titles: Main, Addresses and
            // Contacts.
            if (tabLayout != null)
                tabLayout.SetupWithViewPager(viewPager);
        }
      
        public void Save()
        {
        }
    }
}
