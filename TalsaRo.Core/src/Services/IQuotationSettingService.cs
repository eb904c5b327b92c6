/*
 * FindById takes no key and returns one QuotationSetting, which Save stores back.
 */
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IQuotationSettingService
    {
        QuotationSetting FindById();
        void Save(QuotationSetting setting);
    }
}
