namespace TalsaRo.Core.ViewModels
{
    /// <summary>
    /// Shows the installed version and build date; the view fills AppVersionWithDate.
    /// </summary>
    public class VersionHistoryViewModel : BaseViewModel
    {
        string _appVersionWithDate;
        public string AppVersionWithDate
        {
            get { return _appVersionWithDate; }
            set { _appVersionWithDate = value; RaisePropertyChanged(() => AppVersionWithDate); }
        }
    }
}
