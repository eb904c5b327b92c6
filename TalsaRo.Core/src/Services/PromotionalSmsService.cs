/*
 * Passes promotional SMS lookups straight through to the repository and adds no logic of its own.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;
using System.Collections.Generic;

namespace TalsaRo.Core.Services
{
    public class PromotionalSmsService : IPromotionalSmsService
    {
        private IPromotionalSmsRepository _repository;

        public PromotionalSmsService(IPromotionalSmsRepository repository)
        {
            _repository = repository;
        }
        public PromotionalSms FindById(int id)
        {
            return _repository.FindById(id);
        }

        /// <summary>
        /// Calls the four-argument repository FindAll with empty strings for its first two
        /// arguments. The overload below instead uses a three-argument form that takes the search
        /// value.
        /// </summary>
        public IList<PromotionalSms> FindAll(int pageIndex, int pageSize)
        {
            return _repository.FindAll(string.Empty, string.Empty, pageIndex, pageSize);
        }

        public IList<PromotionalSms> FindAll(string value, int pageIndex, int pageSize)
        {
            return _repository.FindAll(value, pageIndex, pageSize);
        }
    }
}
