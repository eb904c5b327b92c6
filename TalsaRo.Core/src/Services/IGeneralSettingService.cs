/*
 * FindById takes no key and returns one GeneralSetting, which Save stores back.
 */
using TalsaRo.Core.Entities;


namespace TalsaRo.Core.Services
{
    public interface IGeneralSettingService
    {
        GeneralSetting FindById();
        void Save(GeneralSetting setting);
    }
}
