/*
 * Hands out next numbers per BookType by delegating to the repository. Temporary and regular
 * numbers come from separate repository methods.
 */
using TalsaRo.Core.Helpers.Enums;
using TalsaRo.Core.Repositories;

namespace TalsaRo.Core.Services

{
    public class IdGeneratorService : IIdGeneratorService
    {

        private IIdGeneratorRepository _repository;

        public IdGeneratorService(IIdGeneratorRepository repository)
        {
            _repository = repository;

        }

        public int NextTempNo(BookType book)
        {
            return _repository.NextTempNo(book);
        }

        public int NextNo(BookType book)
        {
            return _repository.NextNo(book);
        }
    }


}
