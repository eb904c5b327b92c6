/*
 * Stores and fetches settings as raw strings keyed by DataEntryType, passing each call straight to
 * the setting repository. Typed services such as PolicyStatusSettingService turn their objects
 * into JSON before calling it.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services
{
    public class SettingService : ISettingService
    {
        private ISettingRepository _repository;

        public SettingService(ISettingRepository repository)
        {
            _repository = repository;
        }
        public string FindById(DataEntryType id)
        {
            return _repository.FindById(id);
        }

        public void Save(DataEntryType id, string settings)
        {
            _repository.Save(id, settings);
        }
    }
}
