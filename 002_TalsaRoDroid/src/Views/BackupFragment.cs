using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// The dialog that BackupViewModel.ShowBackupFragment opens over the backup screen; its view model has nothing to show.
    /// </summary>
    public class BackupFragment : MvxDialogFragment
    {
        public new BackupFragmentViewModel ViewModel
        {
            get { return (BackupFragmentViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.backup_fragment, null);
        }
    }
}
