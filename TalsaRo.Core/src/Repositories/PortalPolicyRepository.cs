/*
 * Stores PortalPolicy entities in a SQLite PortalPolicy table through PortalPolicyDto rows. It
 * offers lookup by id or policy number, paged listing, and bulk deletion by agency or of the whole
 * table. Reads map each row back with ConvertToPortalPolicy, while insert, update and delete all
 * go through ConvertToDto, so the three write paths carry the same full set of fields. FindAll
 * assembles SQL text from BasicSql plus caller-supplied filter and order fragments and pages it
 * with LIMIT and OFFSET.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Infrastructure.RepositoryFramework;
using TalsaRo.Core.NavigationEntities;

namespace TalsaRo.Core.Repositories
{
    public class PortalPolicyRepository : SqliteBaseRepository<PortalPolicy>, IPortalPolicyRepository
    {
        public PortalPolicyRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Matches the Id column against key.ToString(); a Guid key gives the same text
        /// ConvertToDto stores from Id.ToString(). A null key throws at ToString, and no match
        /// returns null.
        /// </summary>
        public override PortalPolicy FindById(object key)
        {
            string keyValue = key.ToString();

            var portalPolicyDto = (from x in Db.Table<PortalPolicyDto>()
                                   where x.Id == keyValue
                                   select x).FirstOrDefault();
            return ConvertToPortalPolicy(portalPolicyDto);
        }

        /// <summary>
        /// Returns the first row whose PolicyNo equals policyNo, or null when none does.
        /// </summary>
        public PortalPolicy FindByPolicyNo(string policyNo)
        {
            var portalPolicyDto = (from x in Db.Table<PortalPolicyDto>()
                                   where x.PolicyNo == policyNo
                                   select x).FirstOrDefault();
            return ConvertToPortalPolicy(portalPolicyDto);
        }

        /// <summary>
        /// Appends the raw whereSql and orderBySql text unchanged to BasicSql and maps each
        /// returned row through ConvertToPortalPolicy.
        /// </summary>
        public override IList<PortalPolicy> FindAll(string whereSql, string orderBySql, int pageIndex, int pageSize)
        {
            string sql = BasicSql();

            string whereClause = " Where ";

            // BasicSql has no " Where ", so a filter starts a new Where clause here.
            if (sql.IndexOf(whereClause, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                whereClause = " And ";
            }

            if (!string.IsNullOrWhiteSpace(whereSql))
            {
                sql += whereClause + " " + whereSql;
            }

            if (string.IsNullOrWhiteSpace(orderBySql))
            {
                // The default order groups rows by AgencyCode, then PolicyNo, both ascending.
                sql += "  Order By PortalPolicy.AgencyCode, PortalPolicy.PolicyNo ";
            }
            else
            {
                sql += " Order By " + orderBySql + " ";
            }

            // pageIndex is zero-based: pageIndex 3 with pageSize 25 gives Limit 25 Offset 75.
            sql += string.Format(" Limit {0} Offset {1} ", pageSize, pageIndex * pageSize);

            var list = new List<PortalPolicy>();

            foreach (var dto in Db.Query<PortalPolicyDto>(sql).ToList())
            {
                list.Add(ConvertToPortalPolicy(dto));
            }

            return list;
        }

        /// <summary>
        /// Removes every row whose AgencyCode equals agencyCode, one Delete per row. ToList
        /// finishes the query before any row goes. A code with no rows deletes nothing.
        /// </summary>
        public void DeleteAllPolicyOfAgency(string agencyCode)
        {
            var list = Db.Table<PortalPolicyDto>().Where(x => x.AgencyCode == agencyCode).ToList();
            if (list != null)
            {
                foreach (var dto in list)
                {
                    Db.Delete(dto);
                }
            }
        }
        public void DeleteAll()
        {
            // Empties the PortalPolicy table in one call, whatever the agency.
            Db.DeleteAll<PortalPolicyDto>();
        }

        /// <summary>
        /// Column list for FindAll; each selected column feeds the DTO property that
        /// ConvertToPortalPolicy reads.
        /// </summary>
        protected override string BasicSql()
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.AppendLine("SELECT PortalPolicy.Id, PortalPolicy.PolicyNo, PortalPolicy.Name, PortalPolicy.Age, PortalPolicy.BirthDate, ");
            stringBuilder.AppendLine("       PortalPolicy.Add1, PortalPolicy.Add2, PortalPolicy.Add3, PortalPolicy.DOC, PortalPolicy.PlanNo, ");
            stringBuilder.AppendLine("       PortalPolicy.Term, PortalPolicy.PPT, PortalPolicy.Mode, PortalPolicy.SA, PortalPolicy.Premium, ");
            stringBuilder.AppendLine("       PortalPolicy.FUP, PortalPolicy.Zip, PortalPolicy.AgencyCode, PortalPolicy.Status, PortalPolicy.Bonus, ");
            stringBuilder.AppendLine("       PortalPolicy.InterimBonus, PortalPolicy.GA, PortalPolicy.LA, PortalPolicy.FAB, PortalPolicy.Nominee, ");
            stringBuilder.AppendLine("       PortalPolicy.NomineeAge, PortalPolicy.NomineeRelationship, PortalPolicy.DownloadStageCompleted ");
            stringBuilder.AppendLine("  FROM PortalPolicy ");
            return stringBuilder.ToString();
        }

        protected override void PersistNewItem(PortalPolicy item)
        {
            // Inserts the full DTO built by ConvertToDto.
            var portalPolicyDto = ConvertToDto(item);
            Db.Insert(portalPolicyDto);
        }

        protected override void PersistUpdatedItem(PortalPolicy item)
        {
            // Replaces the stored row with every field of the entity.
            var portalPolicyDto = ConvertToDto(item);
            Db.Update(portalPolicyDto);
        }

        protected override void PersistDeletedItem(PortalPolicy item)
        {
            // Passes the same full DTO used for insert and update to Db.Delete.
            var portalPolicyDto = ConvertToDto(item);
            Db.Delete(portalPolicyDto);
        }

        /// <summary>
        /// Returns null for a null row. Otherwise it copies every column onto a new entity keyed by
        /// the Guid parsed from the Id text, which throws FormatException if that text is not a
        /// Guid. Mode is cast from its stored integer without a range check.
        /// </summary>
        private PortalPolicy ConvertToPortalPolicy(PortalPolicyDto dto)
        {
            PortalPolicy portalPolicy = null;
            if (dto != null)
            {
                portalPolicy = new PortalPolicy(new Guid(dto.Id));
                portalPolicy.PolicyNo = dto.PolicyNo;
                portalPolicy.Name = dto.Name;
                portalPolicy.Age = dto.Age;
                portalPolicy.BirthDate = dto.BirthDate;
                portalPolicy.Add1 = dto.Add1;
                portalPolicy.Add2 = dto.Add2;
                portalPolicy.Add3 = dto.Add3;
                portalPolicy.Doc = dto.Doc;
                portalPolicy.PlanNo = dto.PlanNo;
                portalPolicy.Term = dto.Term;
                portalPolicy.Ppt = dto.Ppt;
                portalPolicy.Mode = (Mode)dto.Mode;
                portalPolicy.Sa = dto.Sa;
                portalPolicy.Premium = dto.Premium;
                portalPolicy.Fup = dto.Fup;
                portalPolicy.Zip = dto.Zip;
                portalPolicy.AgencyCode = dto.AgencyCode;
                portalPolicy.Status = dto.Status;
                portalPolicy.Bonus = dto.Bonus;
                portalPolicy.InterimBonus = dto.InterimBonus;
                portalPolicy.Ga = dto.Ga;
                portalPolicy.La = dto.La;
                portalPolicy.Fab = dto.Fab;
                portalPolicy.Nominee = dto.Nominee;
                portalPolicy.NomineeAge = dto.NomineeAge;
                portalPolicy.NomineeRelationship = dto.NomineeRelationship;
                portalPolicy.DownloadStageCompleted = dto.DownloadStageCompleted;
            }

            return portalPolicy;
        }

        /// <summary>
        /// Inverse of ConvertToPortalPolicy: a null entity gives a null DTO. Otherwise Id becomes
        /// Guid text and Mode its integer value, so reading a row and writing it back leaves the
        /// row unchanged.
        /// </summary>
        private PortalPolicyDto ConvertToDto(PortalPolicy portalPolicy)
        {
            PortalPolicyDto dto = null;
            if (portalPolicy != null)
            {
                dto = new PortalPolicyDto
                {
                    Id = portalPolicy.Id.ToString(),
                    PolicyNo = portalPolicy.PolicyNo,
                    Name = portalPolicy.Name,
                    Age = portalPolicy.Age,
                    BirthDate = portalPolicy.BirthDate,
                    Add1 = portalPolicy.Add1,
                    Add2 = portalPolicy.Add2,
                    Add3 = portalPolicy.Add3,
                    Doc = portalPolicy.Doc,
                    PlanNo = portalPolicy.PlanNo,
                    Term = portalPolicy.Term,
                    Ppt = portalPolicy.Ppt,
                    Mode = (int)portalPolicy.Mode,
                    Sa = portalPolicy.Sa,
                    Premium = portalPolicy.Premium,
                    Fup = portalPolicy.Fup,
                    Zip = portalPolicy.Zip,
                    AgencyCode = portalPolicy.AgencyCode,
                    Status = portalPolicy.Status,
                    Bonus = portalPolicy.Bonus,
                    InterimBonus = portalPolicy.InterimBonus,
                    Ga = portalPolicy.Ga,
                    La = portalPolicy.La,
                    Fab = portalPolicy.Fab,
                    Nominee = portalPolicy.Nominee,
                    NomineeAge = portalPolicy.NomineeAge,
                    NomineeRelationship = portalPolicy.NomineeRelationship,
                    DownloadStageCompleted = portalPolicy.DownloadStageCompleted
                };
            }

            return dto;
        }
    }
}
