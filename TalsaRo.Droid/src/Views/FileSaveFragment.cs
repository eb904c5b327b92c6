using MvvmCross.Droid.Support.V4;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// The "FileSave" dialog that the certificate screens dismiss when they save; nothing shows it.
    /// </summary>
    public class FileSaveFragment : MvxDialogFragment
    {
    }
}
