/*
 * Keeps the premium-due filter settings as a JSON string under DataEntryType.PremiumDueSetting.
 * FindById deserialises that string, or returns defaults when nothing is stored, and Save
 * serialises a setting back through the setting service.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;
using TalsaRo.Core.Services;
using MvvmCross.Base;
using Newtonsoft.Json;
using MvvmCross;

namespace TalsaRo.Core.Services
{
    public class PremiumDueSettingService: IPremiumDueSettingService
    {
        /// <summary>
        /// Public fields holding the dependencies given to the constructor.
        /// </summary>
        public ISettingService _settingService;
        public IMvxJsonConverter _jsonConverter;

        public PremiumDueSettingService(ISettingService service, IMvxJsonConverter jsonConverter)
        {
            _settingService = service;
            _jsonConverter = jsonConverter;
        }

        /// <summary>
        /// With no stored text, the defaults switch on Yly, Hly, Qly, Mly, MlyEcs and SSS and
        /// switch off MoreThan5Years and ShowAll. Once a value has been saved, it replaces these
        /// defaults completely.
        /// </summary>
        public PremiumDueSetting FindById()
        {
            string value = _settingService.FindById(DataEntryType.PremiumDueSetting);
            if (string.IsNullOrWhiteSpace(value))
            {
                return new PremiumDueSetting
                {
                    MoreThan5Years = false,
                    Yly = true,
                    Hly = true, 
                    Qly = true,
                    Mly = true,
                    MlyEcs = true,
                    SSS = true,
                    ShowAll = false
                };
            }

            return _jsonConverter.DeserializeObject<PremiumDueSetting>(value);
        }

        public void Save(PremiumDueSetting setting)
        {
            // A null setting is ignored, so the stored value stays as it was.
            if (setting != null)
            {
                var result = _jsonConverter.SerializeObject(setting);
                _settingService.Save(DataEntryType.PremiumDueSetting, result);
            }
        }
    }
}
