/*
 * Declares an empty MvvmCross view model, the navigation target for the backup screen's fragment
 * command, with no state.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.Database;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.ViewModels;

namespace TalsaRo.Core.ViewModels
{
    public class BackupFragmentViewModel : MvxViewModel
    {
        public BackupFragmentViewModel()
        {
        }
    }
}
