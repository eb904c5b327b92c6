using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.DTO;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;

namespace TalsaRo.Core.Repositories
{
    /// <summary>
    /// Agencies in the Agency table; entity and row share their column names, so values are
    /// copied by name.
    /// </summary>
    public class AgencyRepository : SqliteBaseRepository<Agency>, IAgencyRepository
    {
        public AgencyRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public override Agency FindById(object key)
        {
            string id = key.ToString();
            return ToAgency(Db.Table<AgencyDto>().Where(x => x.Id == id).FirstOrDefault());
        }

        public Agency FindByPortalId(string value)
        {
            return ToAgency(Db.Table<AgencyDto>().Where(x => x.UserName == value || x.NewPortalUserName == value).FirstOrDefault());
        }

        public Agency FindByName(string name)
        {
            return ToAgency(Db.Table<AgencyDto>().Where(x => x.Name == name).FirstOrDefault());
        }

        public Agency FindByAgencyCode(string agencyCode)
        {
            return ToAgency(Db.Table<AgencyDto>().Where(x => x.AgencyCode == agencyCode).FirstOrDefault());
        }

        public override IList<Agency> FindAll(string whereSql, string orderBySql, int pageIndex, int pageSize)
        {
            string sql = BasicSql();
            if (!string.IsNullOrWhiteSpace(whereSql))
                sql += " Where " + whereSql;
            sql += " Order By " + (string.IsNullOrWhiteSpace(orderBySql) ? "Agency.Name" : orderBySql);
            sql += string.Format(" Limit {0} Offset {1} ", pageSize, pageIndex * pageSize);
            return Db.Query<AgencyDto>(sql).Select(ToAgency).ToList();
        }

        protected override string BasicSql()
        {
            return "Select * From Agency ";
        }

        protected override void PersistNewItem(Agency item)
        {
            Db.Insert(ToDto(item));
        }

        protected override void PersistUpdatedItem(Agency item)
        {
            Db.Update(ToDto(item));
        }

        protected override void PersistDeletedItem(Agency item)
        {
            Db.Delete<AgencyDto>(item.Id.ToString());
        }

        private static Agency ToAgency(AgencyDto dto)
        {
            return dto == null ? null : Copy(dto, new Agency(new Guid(dto.Id)));
        }

        private static AgencyDto ToDto(Agency item)
        {
            var dto = Copy(item, new AgencyDto { Id = item.Id.ToString() });
            dto.ModifiedOn = DateTime.Now;
            return dto;
        }

        private static T Copy<T>(object source, T target)
        {
            foreach (var p in typeof(T).GetProperties().Where(p => p.CanWrite && p.Name != "Id"))
            {
                var s = source.GetType().GetProperty(p.Name);
                if (s != null && s.PropertyType == p.PropertyType)
                    p.SetValue(target, s.GetValue(source));
            }
            return target;
        }
    }
}
