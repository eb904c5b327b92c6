/*
 * Reads a Member by id by combining the Person row with the Member row that shares the same id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.DTO;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;

namespace TalsaRo.Core.Repositories
{
	public class MemberRepository : SqliteBaseRepository<Member>, IMemberRepository
	{
		public MemberRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
		{
		}

		/// <summary>
		/// Returns null when no Person row matches. If the Person row exists but the Member row
		/// does not, Db.Get throws. Gender "M" maps to MALE, and any other value, including null,
		/// maps to FEMALE.
		/// </summary>
		public override Member FindById(object id)
		{
			Member entity = null;

			string key = id.ToString();
			var personDto = Db.Table<PersonDto>().Where(x => x.Id == key).FirstOrDefault();
			if (personDto != null)
			{
				var memberDto = Db.Get<MemberDto>(id);
				entity = new Member(new Guid(personDto.Id))
				{
					Name = personDto.Name,
					Title = personDto.Title,
					PrintName = personDto.PrintName,
					Gender = personDto.Gender == "M" ? Gender.MALE : Gender.FEMALE,
					Dob = memberDto.Dob
				};
			}

			return entity;
		}

		public override IList<Member> FindAll(string whereSql, string orderBySql, int pageIndex, int pageSize)
		{
			throw new NotImplementedException();
		}

		protected override void PersistNewItem(Member item)
		{
			throw new NotImplementedException();
		}

		protected override void PersistUpdatedItem(Member item)
		{
			throw new NotImplementedException();
		}

		protected override void PersistDeletedItem(Member item)
		{
			throw new NotImplementedException();
		}

		protected override string BasicSql()
		{
			throw new NotImplementedException();
		}
	}
}
