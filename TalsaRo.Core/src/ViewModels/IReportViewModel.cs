/*
 * Holds report output choices: whether to email and to which id, plus the destination directory
 * and file name.
 */
namespace TalsaRo.Core.ViewModels
{
    public interface IReportViewModel
    {
        bool EnableEmail { get; set; }
        string EmailId { get; set; }
        string DestinationDirectory { get; set; }
        string DestinationFileName { get; set; }
    }
}
