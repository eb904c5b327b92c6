/*
 * Shows the prospective client register in a single content frame and sends the toolbar's add and
 * delete actions to the view model. The layout and fragment are set up once the view model is
 * available, and the fragment gets this activity's view model directly.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Plugin.Messenger;
using TalsaRo.Core.Messages;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Prospective Client List")]
    public class ProspectiveClientRegisterActivity : BaseActivity
    {
        private ProspectiveClientRegisterViewModel _viewModel;
        public new ProspectiveClientRegisterViewModel ViewModel => _viewModel ?? (_viewModel = (ProspectiveClientRegisterViewModel)base.ViewModel);
        
        /// <summary>
        /// The fragment is created here because the view model it is given must already exist.
        /// </summary>
        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.a_register);
            var frag = new FragmentProspectiveClientRegister();
            frag.ViewModel = ViewModel;
            // Replace clears any fragment already in the frame, so the frame holds one register.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_register, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Add and delete pass a null parameter to their commands; any other item goes to the base
        /// class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_add:
                    ViewModel.AddCommand.Execute(null);
                    return true;
                case Resource.Id.menu_delete:
                    ViewModel.DeleteCommand.Execute(null);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
    }
}
