/*
 * Looks up a member by id by passing the id straight to the member repository and returning what
 * it finds.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services
{
    public class MemberService : IMemberService
    {

        private IMemberRepository _repository;

        public MemberService(Infrastructure.IUnitOfWork unitOfWork, IMemberRepository repository)
        {

            _repository = repository;

        }

        public Member FindById(object id)
        {
            return _repository.FindById(id);
        }
    }


}
