/*
 * Passes Retirement reads and writes through to the repository. Save commits the unit of work once
 * per call, and Delete commits once after a whole batch of deletes.
 */
using System.Collections.Generic;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services
{
    public class RetirementService : IRetirementService
    {
        private IUnitOfWork _unitOfWork;
        private IRetirementRepository _repository;

        public RetirementService(IUnitOfWork unitOfWork, IRetirementRepository repository)
        {
            _unitOfWork = unitOfWork;
            _repository = repository;
        }

        public Retirement FindById(object id)
        {
            return _repository.FindById(id);
        }

        public IList<Retirement> FindAll(int pageIndex, int pageSize)
        {
            // Empty where and order text request an unfiltered page.
            return _repository.FindAll(string.Empty, string.Empty, pageIndex, pageSize);
        }

        public IList<Retirement> FindAllStartingWith(string whereSql, string orderBySql,
                                                                                    int pageIndex, int pageSize)
        {
            return _repository.FindAll(whereSql, orderBySql, pageIndex, pageSize);
        }

        public void Save(Retirement Retirement)
        {
            // The repository indexer keyed by the record's Id takes the record before the unit of
            // work is committed.
            _repository[Retirement.Id] = Retirement;
            _unitOfWork.Commit();
        }

        public void Delete(IList<Retirement> items)
        {
            // Commit runs once after every item has been passed to Delete.
            foreach (var item in items)
                _repository.Delete(item);
            _unitOfWork.Commit();
        }
    }
}
