/*
 * Reads and saves a settings string keyed by DataEntryType.
 */
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Repositories
{
    public interface ISettingRepository
    {
        string FindById(DataEntryType id);

        void Save(DataEntryType id, string settings);
    }
}
