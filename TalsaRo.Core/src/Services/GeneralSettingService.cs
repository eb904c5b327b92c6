/*
 * Reads and writes general settings as JSON text under the GeneralSetting entry of the setting
 * service. Reads deserialize the stored text, and saves serialize the object back into that entry.
 */
using TalsaRo.Core.Entities;
using MvvmCross.Base;

namespace TalsaRo.Core.Services
{
    public class GeneralSettingService : IGeneralSettingService
    {

        public ISettingService _settingService;
        public IMvxJsonConverter _jsonConverter;

        public GeneralSettingService(ISettingService service, IMvxJsonConverter jsonConverter)
        {
            _settingService = service;
            _jsonConverter = jsonConverter;

        }
        public GeneralSetting FindById()
        {
            var s = _settingService.FindById(DataEntryType.GeneralSetting);
            // Blank stored text yields a default-constructed GeneralSetting, which is not saved.
            if (string.IsNullOrWhiteSpace(s))
            {
                return new GeneralSetting();
            }

            return _jsonConverter.DeserializeObject<GeneralSetting>(s);
        }

        public void Save(GeneralSetting setting)
        {
            // A null setting is ignored, so the stored value stays as it was.
            if (setting == null) return;

            var settingValue = _jsonConverter.SerializeObject(setting);

            _settingService.Save(DataEntryType.GeneralSetting, settingValue);
        }
    }
}
