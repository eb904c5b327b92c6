/*
 * Reads PromotionalSms entries by int id or as pages; the second FindAll overload also filters by
 * a value string.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IPromotionalSmsService
    {
        PromotionalSms FindById(int id);
        IList<PromotionalSms> FindAll(int pageIndex, int pageSize);
        IList<PromotionalSms> FindAll(string value, int pageIndex, int pageSize);
    }
}
