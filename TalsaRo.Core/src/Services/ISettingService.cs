/*
 * Stores one settings string per DataEntryType, which FindById reads and Save writes.
 */
namespace TalsaRo.Core.Services
{
    public interface ISettingService
    {
        string FindById(DataEntryType id);
        void Save(DataEntryType id, string settings);
    }
}
