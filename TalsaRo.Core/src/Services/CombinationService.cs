/*
 * Passes Combination queries and changes through to the repository. Save and Delete commit the
 * unit of work once each call. FindAllOfClient builds a where clause for one member id and fetches
 * every match in a single page.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services
{
    public class CombinationService : ICombinationService
    {
        private IUnitOfWork _unitOfWork;
        private ICombinationRepository _repository;

        public CombinationService(IUnitOfWork unitOfWork, ICombinationRepository repository)
        {
            _unitOfWork = unitOfWork;
            _repository = repository;
        }

        public Combination FindById(object id)
        {
            return _repository.FindById(id);
        }

        public virtual IList<Combination> FindAllStartingWith(string whereSql, string orderBySql,
                                                                                    int pageIndex, int pageSize)
        {
            return _repository.FindAll(whereSql, orderBySql, pageIndex, pageSize);
        }

        public virtual IList<Combination> FindAllOfClient(object prospectiveClientId)
        {
            // The id is turned into text first; a blank or whitespace id returns null rather than
            // an empty list.
            var id = prospectiveClientId.ToString();
            if (!string.IsNullOrWhiteSpace(id))
            {
                // Single quotes in the id are doubled so the value stays inside the quoted literal
                // of the where clause.
                var whereSql = string.Format(" Combination.MemberId == '{0}' ", id.Replace("'", "''"));

                // Page 0 with size int.MaxValue asks for all matching rows at once, with no
                // ordering text.
                return _repository.FindAll(whereSql, string.Empty, 0, int.MaxValue);
            }

            return null;
        }

        public PolicyDetail FindPolicyDetailById(object id)
        {
            return _repository.FindPolicyDetailById(id);
        }

        public void Save(Combination entity)
        {
            // The repository indexer keyed by the entity's Id takes the entity before the unit of
            // work is committed.
            _repository[entity.Id] = entity;
            _unitOfWork.Commit();
        }

        public void Delete(IList<Combination> items)
        {
            // Commit is called once after the loop, not once per item.
            foreach (var item in items)
                _repository.Delete(item);
            _unitOfWork.Commit();
        }

        public Combination FindByDetailId(object id)
        {
            return _repository.FindByDetailId(id);
        }
    }
}
