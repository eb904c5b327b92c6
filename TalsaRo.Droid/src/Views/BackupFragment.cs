using TalsaRo.Core.ViewModels;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// The dialog that BackupViewModel.ShowBackupFragment opens over the backup screen; its view model has nothing to show.
    /// </summary>
    public class BackupFragment : BindingDialogFragment<BackupFragmentViewModel>
    {
        public BackupFragment() : base(Resource.Layout.backup_fragment) { }
    }
}
