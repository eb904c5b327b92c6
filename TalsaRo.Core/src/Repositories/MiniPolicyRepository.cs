/*
 * Maps MiniPolicy entities to and from MiniPolicyDto rows in a SQLite MiniPolicy table, and
 * answers the lookups, counts and paged lists built on that table. Reads go either through
 * Db.Table LINQ queries or through SQL text that starts from BasicSql and has caller-supplied
 * filter and order fragments appended. Every row read comes back as an entity through
 * ConvertToMiniPolicy. The overridden Persist methods flatten an entity back into a DTO; inserts
 * and updates also stamp ModifiedOn and rebuild the tab-separated SearchContent column.
 * UpdateSearchContent ties both sides together by reading every row and writing it back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Infrastructure.RepositoryFramework;
using TalsaRo.Core.NavigationEntities;
using TalsaRo.Core.Services;
using TalsaRo.Core.DTO;

namespace TalsaRo.Core.Repositories
{
    public class MiniPolicyRepository : SqliteBaseRepository<MiniPolicy>, IMiniPolicyRepository
    {
        IIdGeneratorService _idGeneratorService;

        public MiniPolicyRepository(IUnitOfWork unitOfWork, IIdGeneratorService idGeneratorService)
           : base(unitOfWork)
        {
            _idGeneratorService = idGeneratorService;
        }

        /// <summary>
        /// Matches the Id column against id.ToString(). A Guid id gives the same text the Persist
        /// methods store from item.Id.ToString(), so ids round-trip. A null id throws at ToString,
        /// and when no row matches the result is null through ConvertToMiniPolicy.
        /// </summary>
        public override MiniPolicy FindById(object id)
        {
            string key = id.ToString();

            var dto = (from x in Db.Table<MiniPolicyDto>()
                       where x.Id == key
                       select x).FirstOrDefault();

            return ConvertToMiniPolicy(dto);
        }

        /// <summary>
        /// Takes the first row whose PolicyNo equals policyno, so if several rows share a number,
        /// the one SQLite returns first wins. The result is null when none match.
        /// </summary>
        public MiniPolicy FindByPolicyNo(string policyno)
        {
            var dto = (from x in Db.Table<MiniPolicyDto>()
                       where x.PolicyNo == policyno
                       select x).FirstOrDefault();

            return ConvertToMiniPolicy(dto);
        }

        /// <summary>
        /// Builds one SQL string from BasicSql, the optional filter, an order and LIMIT/OFFSET
        /// paging, then maps every returned row through ConvertToMiniPolicy. whereSql and
        /// orderBySql are raw SQL fragments inserted unchanged, so they must be valid against the
        /// MiniPolicy columns.
        /// </summary>
        public override IList<MiniPolicy> FindAll(string whereSql, string orderBySql, int pageIndex, int pageSize)
        {
            string sql = BasicSql();

            string whereClause = " Where ";

            // BasicSql contains no " Where ", so a filter opens a new Where clause here; if the
            // base text held one, the filter would be joined with And instead.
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
                // The default order puts the latest Doc first and breaks ties by PolicyNo, both
                // descending.
                sql += " Order By MiniPolicy.Doc Desc, MiniPolicy.PolicyNo Desc ";
            }
            else
            {
                sql += " Order By " + orderBySql + " ";
            }

            // pageIndex is zero-based: pageIndex 2 with pageSize 20 gives Limit 20 Offset 40,
            // which is rows 41 to 60. UpdateSearchContent passes 0 and int.MaxValue, giving Limit
            // 2147483647 Offset 0, which is every row.
            sql += string.Format(" Limit {0} Offset {1} ", pageSize, pageIndex * pageSize);

            var list = new List<MiniPolicy>();

            foreach (var dto in Db.Query<MiniPolicyDto>(sql).ToList())
            {
                list.Add(ConvertToMiniPolicy(dto));
            }

            return list;
        }

        /// <summary>
        /// Column list used by FindAll; Db.Query fills the MiniPolicyDto property matching each
        /// selected column. SearchContent is not selected, so DTOs read here carry no search text,
        /// and PersistUpdatedItem recomputes it from the entity.
        /// </summary>
        protected override string BasicSql()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Select MiniPolicy.Id, MiniPolicy.PolicyNo, MiniPolicy.Name, MiniPolicy.FamilyName, ");
            stringBuilder.AppendLine("       MiniPolicy.PrintName, MiniPolicy.Dob, MiniPolicy.Age, MiniPolicy.Doc, MiniPolicy.PlanNo, ");
            stringBuilder.AppendLine("       MiniPolicy.Term, MiniPolicy.Ppt, MiniPolicy.Mode, MiniPolicy.Sa, MiniPolicy.Premium, ");
            stringBuilder.AppendLine("       MiniPolicy.Fup, MiniPolicy.LoanAmount, MiniPolicy.PaidupAmount, MiniPolicy.VestedBonus, ");
            stringBuilder.AppendLine("       MiniPolicy.Agency, MiniPolicy.Branch, MiniPolicy.Incomplete, MiniPolicy.IsService, MiniPolicy.InUse, ");
            stringBuilder.AppendLine("       MiniPolicy.Add1, MiniPolicy.Add2, MiniPolicy.Add3, MiniPolicy.Zip, ");
            stringBuilder.AppendLine("       MiniPolicy.VestedBonus, MiniPolicy.SurrenderAmount, MiniPolicy.ModifiedOn, MiniPolicy.PolicyStatus ");
            stringBuilder.AppendLine("  From MiniPolicy ");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns one page of distinct, non-null family names in ascending order, each wrapped in
        /// a StringRecord.
        /// </summary>
        public IList<StringRecord> FindAllFamilies(string whereSql, int pageIndex, int pageSize)
        {
            string sql = "select distinct FamilyName From MiniPolicy where MiniPolicy.FamilyName is not null ";

            string whereClause = " Where ";
            // The base query already holds " where " in lower case, and the case-insensitive
            // IndexOf finds it. A caller filter is therefore joined with " And " and stays
            // combined with the not-null test.
            if (sql.IndexOf(whereClause, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                whereClause = " And ";
            }

            if (!string.IsNullOrWhiteSpace(whereSql))
            {
                sql += whereClause + " " + whereSql;
            }

            sql += "  Order By MiniPolicy.FamilyName ";
            // Uses the same zero-based paging as FindAll: pageIndex 0 with pageSize 50 gives Limit
            // 50 Offset 0.
            sql += string.Format("Limit {0} Offset {1} ", pageSize, pageIndex * pageSize);

            var list = new List<StringRecord>();

            foreach (var dto in Db.Query<FamilyDto>(sql).ToList())
            {
                list.Add(new StringRecord(dto.FamilyName));
            }

            return list;
        }

        /// <summary>
        /// Single-column row shape for Db.Query, filled from the selected FamilyName column.
        /// </summary>
        public class FamilyDto
        {
            public string FamilyName { get; set; }
        }

        /// <summary>
        /// Inserts a row built from every entity field, Incomplete included. ModifiedOn is set to
        /// the local clock and SearchContent is computed from the entity, so a new row is
        /// searchable at once.
        /// </summary>
        protected override void PersistNewItem(MiniPolicy item)
        {
            var dto = new MiniPolicyDto
            {
                Id = item.Id.ToString(),
                PolicyNo = item.PolicyNo,
                Name = item.Name,
                FamilyName = item.FamilyName,
                PrintName = item.PrintName,
                Dob = item.Dob,
                Age = item.Age,
                Doc = item.Doc,
                PlanNo = item.PlanNo,
                Term = item.Term,
                Ppt = item.Ppt,
                Mode = (int)item.Mode,
                Sa = item.Sa,
                Premium = item.Premium,
                Fup = item.Fup,
                PolicyStatus = (int)item.PolicyStatus,
                LoanAmount = item.LoanAmount,
                PaidupAmount = item.PaidupAmount,
                VestedBonus = item.VestedBonus,
                SurrenderAmount = item.SurrenderAmount,
                Agency = item.Agency,
                Branch = item.Branch,
                Add1 = item.Add1,
                Add2 = item.Add2,
                Add3 = item.Add3,
                Zip = item.Zip,
				Incomplete = item.Incomplete,
                IsService = item.IsService,
                InUse = item.InUse,
                SearchContent = SearchContent(item),
                ModifiedOn = DateTime.Now
            };

            Db.Insert(dto);
        }

        /// <summary>
        /// Rebuilds the whole row from the entity rather than patching columns. Every stored field,
        /// including ModifiedOn and SearchContent, is overwritten with current values.
        /// </summary>
        protected override void PersistUpdatedItem(MiniPolicy item)
        {
            var dto = new MiniPolicyDto
            {
                Id = item.Id.ToString(),
                PolicyNo = item.PolicyNo,
                Name = item.Name,
                FamilyName = item.FamilyName,
                PrintName = item.PrintName,
                Dob = item.Dob,
                Age = item.Age,
                Doc = item.Doc,
                PlanNo = item.PlanNo, 
                Term = item.Term,
                Ppt = item.Ppt,
                Mode = (int)item.Mode,
                Sa = item.Sa,
                Premium = item.Premium,
                Fup = item.Fup,
                PolicyStatus = (int)item.PolicyStatus,
                LoanAmount = item.LoanAmount,
                PaidupAmount = item.PaidupAmount,
                VestedBonus = item.VestedBonus,
                SurrenderAmount = item.SurrenderAmount,
                Branch = item.Branch,
                Agency = item.Agency,
				Incomplete = item.Incomplete,
                IsService = item.IsService,
                InUse = item.InUse,
                Add1 = item.Add1,
                Add2 = item.Add2,
                Add3 = item.Add3,
                Zip = item.Zip,
                ModifiedOn = DateTime.Now,
                SearchContent = SearchContent(item)
            };

            Db.Update(dto);
        }

        /// <summary>
        /// Builds a DTO from the entity only to hand it to Db.Delete.
        /// </summary>
        protected override void PersistDeletedItem(MiniPolicy item)
        {
            var dto = new MiniPolicyDto
            {
                Id = item.Id.ToString(),
                PolicyNo = item.PolicyNo,
                Name = item.Name,
                FamilyName = item.FamilyName,
                PrintName = item.PrintName,
                Dob = item.Dob,
                Age = item.Age,
                Doc = item.Doc,
                PlanNo = item.PlanNo,
                Term = item.Term,
                Ppt = item.Ppt,
                Mode = (int)item.Mode,
                Sa = item.Sa,
                Premium = item.Premium,
                Fup = item.Fup,
                PolicyStatus = (int)item.PolicyStatus,
                LoanAmount = item.LoanAmount,
                PaidupAmount = item.PaidupAmount,
                VestedBonus = item.VestedBonus,
                SurrenderAmount = item.SurrenderAmount,
                Agency = item.Agency,
                Branch = item.Branch,
                IsService = item.IsService,
                InUse = item.InUse,
                Add1 = item.Add1,
                Add2 = item.Add2,
                Add3 = item.Add3,
                Zip = item.Zip,
                ModifiedOn = DateTime.Now
            };

            Db.Delete(dto);
        }

        /// <summary>
        /// When incomplete is true, only rows flagged Incomplete are removed, one Delete per row.
        /// When it is false, the whole MiniPolicy table is emptied in one call.
        /// </summary>
        public void DeleteAll(bool incomplete)
        {
            if (incomplete)
            {
                // ToList finishes reading the query before the loop, so no row is deleted while
                // the query is still being enumerated.
                foreach (var item in Db.Table<MiniPolicyDto>().Where(x => x.Incomplete == true).ToList())
                {
                    Db.Delete(item);
                }
            }
            else
            {
                Db.DeleteAll<MiniPolicyDto>();
            }
        }

        /// <summary>
        /// Counts rows matching the optional raw filter, or the whole table when the filter is
        /// blank. No paging is applied, so with the same whereSql this gives the total behind
        /// FindAll's pages.
        /// </summary>
        public int TotalPolicies(string whereSql)
        {
            string sql = "Select count(*) from MiniPolicy ";

            if (!string.IsNullOrWhiteSpace(whereSql))
            {
                sql += " Where " + whereSql;
            }

            return Db.ExecuteScalar<int>(sql);
        }

        public int TotalIncompletePolicies(string whereSql)
        {
            string sql = "Select count(*) from MiniPolicy Where MiniPolicy.Incomplete = 1";
            if (!string.IsNullOrWhiteSpace(whereSql))
            {
                // The caller filter is appended after " and " without brackets, so a filter
                // containing OR must bracket itself to stay limited to incomplete rows.
                sql += " and " + whereSql;
            }

            return Db.ExecuteScalar<int>(sql);
        }

        /// <summary>
        /// Returns null for a null row. Incomplete is not copied: the entity works it out from the
        /// fields mapped here.
        /// </summary>
        private MiniPolicy ConvertToMiniPolicy(MiniPolicyDto q)
        {
            MiniPolicy item = null;

            if (q != null)
            {
                // new Guid throws FormatException when the stored Id is not Guid text, and
                // ArgumentNullException when it is null.
                item = new MiniPolicy(new Guid(q.Id));
                item.PolicyNo = q.PolicyNo;
                item.Name = q.Name;
                item.FamilyName = q.FamilyName;
                item.PrintName = q.PrintName;
                item.Dob = q.Dob;
                item.Age = q.Age;
                item.Doc = q.Doc;
                item.PlanNo = q.PlanNo;
                item.Term = q.Term;
                item.Ppt = q.Ppt;
                // The enum casts restore the stored integers without checking that they are
                // defined members; the Persist methods store them with the reverse (int) cast.
                item.Mode = (Mode)q.Mode;
                item.Sa = q.Sa;
                item.Premium = q.Premium;
                item.Fup = q.Fup;
                item.PolicyStatus = (PolicyStatus)q.PolicyStatus;
                item.LoanAmount = q.LoanAmount;
                item.PaidupAmount = q.PaidupAmount;
                item.VestedBonus = q.VestedBonus;
                item.SurrenderAmount = q.SurrenderAmount;
                item.Agency = q.Agency;
                item.Branch = q.Branch;
                item.IsService = q.IsService;
                item.Add1 = q.Add1;
                item.Add2 = q.Add2;
                item.Add3 = q.Add3;
                item.Zip = q.Zip;
                item.InUse = q.InUse;
            }

            return item;
        }

        /// <summary>
        /// Joins twelve fields with tabs in a fixed order. Doc is formatted with
        /// Constants.DATEFORMAT and Mode gives its enum member name. Null strings concatenate as
        /// empty text, so there are always eleven tabs and each field keeps its position.
        /// </summary>
        private string SearchContent(MiniPolicy item)
        {
            return item.PolicyNo + "\t"
                + item.Doc.ToString(Constants.DATEFORMAT) + "\t"
                + item.Name + "\t"
                + item.FamilyName + "\t"
                + item.PlanNo + "\t"
                + item.Term.ToString() + "\t"
                + item.Ppt.ToString() + "\t"
                + item.Mode.ToString() + "\t"
                + item.Sa.ToString() + "\t"
                + item.Premium.ToString() + "\t"
                + item.Agency + "\t"
                + item.Branch;
        }

        /// <summary>
        /// Rewrites every row through PersistUpdatedItem so that SearchContent is rebuilt from the
        /// current fields; as a side effect, each row's ModifiedOn becomes now.
        /// </summary>
        public void UpdateSearchContent()
        {
            var list = FindAll(string.Empty, string.Empty, 0, int.MaxValue);

            foreach (var item in list)
            {
                // Each row is rebuilt from the entity read by FindAll, whose Incomplete is worked
                // out again from the same fields, so the stored flag stays as it was.
                PersistUpdatedItem(item);
            }
        }

        /// <summary>
        /// Loads the whole table into memory, then keeps rows whose birthday, moved into the
        /// current year, falls between startDate and endDate inclusive.
        /// </summary>
        public IList<MiniPolicy> BirthdayList(DateTime startDate, DateTime endDate)
        {
            var list = new List<MiniPolicy>();

            // AddYears(Today.Year - Dob.Year) moves the birth date to the same day this year:
            // someone born 40 years before the current year gets 40 years added. A 29 February
            // birthday lands on 28 February in a non-leap year. The comparison uses midnight of
            // each birthday. Results are sorted by full date of birth, so the oldest person comes
            // first, not the nearest birthday.
            foreach (var dto in Db.Table<MiniPolicyDto>().ToList().Where(x => x.Dob.Date.AddYears(DateTime.Today.Year - x.Dob.Year) >= startDate && x.Dob.Date.AddYears(DateTime.Today.Year - x.Dob.Year) <= endDate).OrderBy(x => x.Dob))
            {
                list.Add(ConvertToMiniPolicy(dto));
            }

            return list;
        }

        /// <summary>
        /// Returns every distinct non-null Agency value in ascending order, with no paging.
        /// </summary>
        public IList<StringRecord> AgencyList()
        {
            var sql = "select distinct Agency From MiniPolicy where MiniPolicy.Agency is not null Order by MiniPolicy.Agency";

            var list = new List<StringRecord>();

            foreach (var dto in Db.Query<AgencyDto>(sql).ToList())
            {
                list.Add(new StringRecord(dto.Agency));
            }

            return list;
        }

        /// <summary>
        /// Row shape for the Agency query, filled from the selected column.
        /// </summary>
        public class AgencyDto
        {
            public string Agency { get; set; }
        }
    }
}
