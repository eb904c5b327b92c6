/*
 * Finds, saves and deletes quotations through the repository, committing through the unit of work
 * after each save and after each batch delete. It also looks up a quotation by detail id and
 * fetches the policy detail for an id.
 */
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;
using System.Collections.Generic;

namespace TalsaRo.Core.Services
{
    public class QuotationService : IQuotationService
    {
        private IUnitOfWork _unitOfWork;
        private IQuotationRepository _repository;

        public  QuotationService(IUnitOfWork unitOfWork, IQuotationRepository repository)
        {
            _unitOfWork = unitOfWork;
            _repository = repository;
        }

        public Quotation FindById(object id)
        {
            return _repository.FindById(id);
        }

        public Quotation FindByDetailId(object id)
        {
            return _repository.FindByDetailId(id);
        }

        public IList<Quotation> FindAll(int pageIndex, int pageSize)
        {
            return _repository.FindAll(string.Empty, string.Empty, pageIndex, pageSize);
        }

        /// <summary>
        /// The where and order-by text goes to the repository as given.
        /// </summary>
        public IList<Quotation> FindAllStartingWith(string whereSql, string orderBySql, int pageIndex, int pageSize)
        {
            return _repository.FindAll(whereSql, orderBySql, pageIndex, pageSize);
        }

        /// <summary>
        /// Builds a where fragment from the id's string form to fetch all quotations of one client.
        /// A blank id returns null rather than an empty list, so callers have to check for null.
        /// </summary>
        public IList<Quotation> FindAllOfClient(object prospectiveClientId)
        {
            string id = prospectiveClientId.ToString();
            if(!string.IsNullOrWhiteSpace(id))
            {
                string condition = $" Quotation.MemberId == '{id}' ";
                return _repository.FindAll(condition, string.Empty, 0, int.MaxValue);
            }

            return null;
        }
         
        /// <summary>
        /// Stores the quotation under its Id through the repository indexer and commits at once.
        /// </summary>
        public void Save(Quotation quotation)
        {
            _repository[quotation.Id]=quotation;
            _unitOfWork.Commit();
        }

        public PolicyDetail FindPolicyDetailById(object id)
        {
            return _repository.FindPolicyDetailById(id);
        }

        /// <summary>
        /// Each item is deleted in turn, then one Commit covers the whole list.
        /// </summary>
        public void Delete(IList<Quotation> items)
        {
            foreach(Quotation item in items)
            {
                _repository.Delete(item);
            }

            _unitOfWork.Commit();
        }
    }
 }
