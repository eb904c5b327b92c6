/*
 * Generic aggregate-root store with lookup by id or key indexer, paged queries built from raw SQL
 * where and order-by fragments, and add and delete.
 */
using TalsaRo.Core.DomainBase;
using System.Collections.Generic;

namespace TalsaRo.Core.Infrastructure.RepositoryFramework
{
	public interface IRepository<T> where T : IAggregateRoot
	{
		T FindById( object id );

		IList<T> FindAll(string whereSql, string orderBySql,  int pageIndex, int pageSize);

		void Add( T entity );

		T this[ object key ] { get; set; }

		void Delete( T entity );
	}
}
