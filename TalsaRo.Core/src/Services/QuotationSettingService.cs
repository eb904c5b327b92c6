/*
 * Keeps the quotation display and PDF options as JSON under DataEntryType.Quotation. It returns
 * built-in defaults when nothing is stored and writes the serialised setting back on Save.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;
using TalsaRo.Core.Services;
using MvvmCross.Base;
using Newtonsoft.Json;
using MvvmCross;

namespace TalsaRo.Core.Services
{
    public class QuotationSettingService: IQuotationSettingService
    {
        public ISettingService _settingService;
        public IMvxJsonConverter _jsonConverter;
        
        public QuotationSettingService(ISettingService service, IMvxJsonConverter jsonConverter)
        {
            _settingService = service;
            _jsonConverter = jsonConverter;
        }

        /// <summary>
        /// The defaults used when nothing is stored turn every section and PDF part on, except
        /// Commission and EarlyDeathBenefit, which start off.
        /// </summary>
        public QuotationSetting FindById()
        {
            string value = _settingService.FindById(DataEntryType.Quotation);
            if (string.IsNullOrWhiteSpace(value))
            {
                return new QuotationSetting
                {
                    MaturityBreakup = true,
                    Medical = true,
                    OtherPremium = true,
                    Surrender = true,
                    Yield = true, 
                    Commission = false,
                    PdfCoverPage = true,
                    PdfHighlights = true,
                    PdfPlanDetails = true,
                    PdfSummary = true,
                    EarlyDeathBenefit = false,
                    PdfCashFlow = true, 
                    PdfPrintGraph = true,
                    JeevanUmangPaidupFeature = true
                };
            }
            return _jsonConverter.DeserializeObject<QuotationSetting>(value);
        }

        public void Save(QuotationSetting setting)
        {
            // A null setting is ignored, and the stored value stays as it was.
            if (setting != null)
            {
                var result = _jsonConverter.SerializeObject(setting);
                _settingService.Save(DataEntryType.Quotation, result);
            }
        }
    }
}
