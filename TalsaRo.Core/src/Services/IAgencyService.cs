/*
 * Agency service layer: single lookups by key, name, agency code or portal id, and a default
 * agency for data download. It also offers paged listings of all, in-use or column-prefix-matched
 * agencies, plus save and bulk delete.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Services
{
    public interface IAgencyService
    {
        Agency FindById(object key);

        Agency FindByName(string name);

        Agency FindByAgencyCode(string agencyCode);

        Agency FindByPortalId(string portalId);

        Agency DefaultAgencyForDataDownload();

        IList<Agency> FindAll(int pageIndex, int pageSize);

        IList<Agency> FindInUse(int pageIndex, int pageSize);

        IList<Agency> FindAllStartingWith(string column, string value, int pageIndex, int pageSize);

        void Save(Agency agency);

        void Delete(IList<Agency> items);
    }
}
