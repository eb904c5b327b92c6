/*
 * Reuses CombinationService with the same unit of work and repository and overrides only the paged
 * search.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services
{
    public class CombinationSmsService : CombinationService, ICombinationSmsService
    {
        /// <summary>
        /// Declared with new to hide the base field; the constructor sets it to the same repository
        /// instance that is passed to the base constructor.
        /// </summary>
        private new ICombinationRepository _repository;

        public CombinationSmsService(IUnitOfWork unitOfWork, ICombinationRepository repository)
            : base(unitOfWork, repository)
        {
            _repository = repository;
        }

        public override IList<Combination> FindAllStartingWith(string whereSql, string orderBySql, int pageIndex, int pageSize)
        {
            return _repository.FindAll(whereSql, orderBySql, pageIndex, pageSize);
        }
    }



}
