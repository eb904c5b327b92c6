/*
 * Reads, saves and deletes prospective clients through the repository and commits changes through
 * the unit of work. Deleting a client also removes the combinations and quotations whose MemberId
 * matches its Id. One commit runs after the whole batch has been processed.
 */
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;
using System.Collections.Generic;
using MvvmCross;

namespace TalsaRo.Core.Services
{

    public class ProspectiveClientService : IProspectiveClientService
    {
        private IProspectiveClientRepository _repository;
        private IUnitOfWork _unitOfWork;
        public ProspectiveClientService(IProspectiveClientRepository repository, IUnitOfWork unitOfWork)
        {
            _repository = repository;
            _unitOfWork = unitOfWork;
        }

        public ProspectiveClient FindById(object key)
        {
            return _repository.FindById(key);
        }

        public ProspectiveClient FindByName(string name)
        {
            return _repository.FindByName(name);
        }

        public IList<ProspectiveClient> FindAll(int pageIndex, int pageSize)
        {
            return _repository.FindAll(string.Empty, string.Empty, pageIndex, pageSize);
        }

        /// <summary>
        /// whereSql and orderBySql go to the repository exactly as given, together with the paging
        /// values.
        /// </summary>
        public IList<ProspectiveClient> FindAllStartingWith(string whereSql, string orderBySql, int pageIndex, int pageSize)
        { 
            return _repository.FindAll(whereSql, orderBySql, pageIndex, pageSize);
        }
        
         /// <summary>
         /// Stores the client under its Id through the repository indexer, then commits the unit of
         /// work straight away.
         /// </summary>
         public void Save(ProspectiveClient prospectiveClient)
        {
            _repository[prospectiveClient.Id] = prospectiveClient;
            _unitOfWork.Commit();
        }

        /// <summary>
        /// For each client, dependent rows are deleted first, combinations and then quotations, and
        /// the client last. All deletions share the single Commit after the loop.
        /// </summary>
        public void Delete(IList<ProspectiveClient> items)
        {
            // Both related repositories are resolved from the MvvmCross container when this method
            // runs, not injected through the constructor.
            var quotationRepository = Mvx.Resolve<IQuotationRepository>() ;
            var combinationRepository = Mvx.Resolve<ICombinationRepository>();

            foreach(ProspectiveClient client in items)
            {
                string id = client.Id.ToString();

                // The Id string is quoted inside a where fragment: Id 42 gives "
                // Combination.MemberId = '42'". Page 0 with a page size of int.MaxValue fetches
                // every match.
                string whereClauseComboRepository = $" Combination.MemberId = '{id}'"; 
                var comboCollections = combinationRepository.FindAll(whereClauseComboRepository, string.Empty, 0, int.MaxValue);

                foreach (Combination combo in comboCollections)
                {
                    combinationRepository.Delete(combo);
                }

                //clean up quotation 
                string whereClause = $" Quotation.MemberId = '{id}'";
                var quotationCollection = quotationRepository.FindAll(whereClause, string.Empty, 0, int.MaxValue);
                foreach(Quotation quotation in quotationCollection)
                {
                    quotationRepository.Delete(quotation); 
                }
                
                 // The client itself is removed only after its combinations and quotations.
                 _repository.Delete(client);
            }

            _unitOfWork.Commit();
        }
    }
}
