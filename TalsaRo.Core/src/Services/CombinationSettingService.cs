/*
 * Stores combination settings as JSON text under the Combination entry of the setting service.
 * Reads deserialize that text, and saves serialize the object back into it.
 */
using TalsaRo.Core.Entities;
using MvvmCross.Base;

namespace TalsaRo.Core.Services
{
    public class CombinationSettingService : ICombinationSettingService
    {

        public ISettingService _settingService;
        public IMvxJsonConverter _jsonConverter;

        public CombinationSettingService(ISettingService service, IMvxJsonConverter jsonConverter)
        {
            _settingService = service;
            _jsonConverter = jsonConverter;

        }
        public CombinationSetting FindById()
        {
            var s = _settingService.FindById(DataEntryType.Combination);
            // With no stored text, a default is returned in which every flag is on except
            // Surrender; this default is not saved.
            if (string.IsNullOrWhiteSpace(s))
            {
                return new CombinationSetting() { MaturityBreakup = true, OtherPremium = true, Surrender = false, Yield = true, PdfCoverPage = true, PdfHighlights = true, PdfPlanDetails = true, PdfSummary = true };
            }
            return _jsonConverter.DeserializeObject<CombinationSetting>(s);
        }

        public void Save(CombinationSetting setting)
        {
            // A null setting is ignored, leaving the stored value unchanged.
            if (setting == null) return;
            var settingValue = _jsonConverter.SerializeObject(setting);
            _settingService.Save(DataEntryType.Combination, settingValue);
        }
    }
}
