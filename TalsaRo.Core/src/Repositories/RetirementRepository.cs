/*
 * Builds a paged list of Retirement items from Combination rows. The rows are limited by the
 * filter fixed in BasicSql and joined to Person and Member for the holder's name, title, print
 * name and date of birth. FindAll splices caller SQL fragments onto that query and maps each
 * CombinationListDto row to a Retirement that holds only header fields, with gender taken from a
 * member-service lookup.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Text;
using TalsaRo.Core.DTO;
using TalsaRo.Core.Helpers.Enums;
using System.Linq;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Plans;

namespace TalsaRo.Core.Repositories
{
	public class RetirementRepository : SqliteBaseRepository<Retirement>, IRetirementRepository
	{
		private IIdGeneratorService _idGeneratorService;
		private IMemberService _memberService;
		private readonly IPlanFactory _planFactory;
		private readonly IRiderService _riderService;

		public RetirementRepository(IUnitOfWork unitOfWork, IIdGeneratorService idGeneratorService, IMemberService memberService, IPlanFactory planFactory, IRiderService riderService)
			: base(unitOfWork)
		{
			_idGeneratorService = idGeneratorService;
			_memberService = memberService;
			_planFactory = planFactory;
			_riderService = riderService;
		}

		public override Retirement FindById(object key)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// BasicSql already contains " Where ", so a caller filter is joined with And. For example,
		/// whereSql "Person.Name Like ?" gives "Where Combination.CombinationId = 1" followed by
		/// "And  Person.Name Like ?".
		/// </summary>
		public override IList<Retirement> FindAll(string whereSql, string orderBySql, int pageIndex, int pageSize)
		{
			string sql = BasicSql();

			//ex: whereSql = "Contrac.Principal.Name Like ?"
			string where = " Where ";
			if (sql.IndexOf(where, StringComparison.OrdinalIgnoreCase) >= 0)
			{
				// If basic sql with where clause already, add AND
				where = " And ";
			}
			if (!string.IsNullOrWhiteSpace(whereSql))
			{
				sql += where + " " + whereSql;
			}

			if (string.IsNullOrWhiteSpace(orderBySql))
			{
				sql += " Order By Combination.ModifiedOn Desc, Combination.No Desc ";
			}
			else
			{
				sql += " Order By " + orderBySql + " ";
			}

			// pageIndex is zero-based, so pageSize 10 with pageIndex 3 gives Limit 10 Offset 30.
			sql += string.Format("Limit {0} Offset {1} ", pageSize, pageIndex * pageSize);

			var result = new List<Retirement>();
			var data = Db.Query<CombinationListDto>(sql).ToList();
			foreach (var dto in data)
			{
				result.Add(new Retirement(new Guid(dto.Id))
				{
					No = dto.No,
					Doc = dto.Date,
					PolicyMember = new Member(new Guid(dto.MemberId))
					{
						Name = dto.Name,
						Title = dto.Title,
						PrintName = dto.PrintName,
						Dob = dto.Dob,
						Gender = _memberService.FindById(dto.MemberId).Gender
					}
				});
			}

			return result;
		}

		/// <summary>
		/// The trailing Where keeps only rows whose CombinationId column equals 1. Any further
		/// filter from FindAll is appended with And.
		/// </summary>
		protected override string BasicSql()
		{
			var builder = new StringBuilder();
			builder.AppendLine("Select Combination.Id, Combination.No, Combination.Date, Combination.MemberId, ");
			builder.AppendLine("       Person.Name, Person.Title, Person.PrintName, Member.Dob ");
			builder.AppendLine("  From Combination ");
			builder.AppendLine("  Join Person On Combination.MemberId = Person.Id ");
			builder.AppendLine("  Join Member On Person.Id = Member.Id ");
			builder.AppendLine(" Where Combination.CombinationId = 1");

			return builder.ToString();
		}

		protected override void PersistNewItem(Retirement item)
		{
			throw new NotImplementedException();
		}

		protected override void PersistUpdatedItem(Retirement item)
		{
		}

		protected override void PersistDeletedItem(Retirement item)
		{
			throw new NotImplementedException();
		}
	}
}
