/*
 * Loads and saves the policy-status settings as one JSON string, stored under
 * DataEntryType.PolicyStatus through the shared setting service.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;
using TalsaRo.Core.Services;
using MvvmCross.Base;
using Newtonsoft.Json;
using MvvmCross;

namespace TalsaRo.Core.Services
{
    public class PolicyStatusSettingService : IPolicyStatusSettingService
    {
        private readonly ISettingService _settingService;
        private readonly IMvxJsonConverter _jsonConverter;

        public PolicyStatusSettingService(ISettingService settingService, IMvxJsonConverter jsonConverter)
        {
            _settingService = settingService;
            _jsonConverter = jsonConverter;
        }

        /// <summary>
        /// When the stored text is missing or blank, returns a setting whose folder and last agency
        /// are empty strings. Otherwise the saved JSON is deserialised and returned.
        /// </summary>
        public PolicyStatusSetting FindById()
        {
            string value = _settingService.FindById(DataEntryType.PolicyStatus);
            if (string.IsNullOrWhiteSpace(value))
            {
                return new PolicyStatusSetting
                {
                    SaveToFolder = string.Empty,
                    LastAgencyUsed = string.Empty,
                };
            }

            return _jsonConverter.DeserializeObject<PolicyStatusSetting>(value);
        }

        public void Save(PolicyStatusSetting setting)
        {
            // A null setting is ignored, so the stored value is left unchanged.
            if (setting != null)
            {
                var result = _jsonConverter.SerializeObject(setting);
                _settingService.Save(DataEntryType.PolicyStatus, result);
            }
        }
    }
}
