/*
 * Hands out the next number, or next temporary number, for a BookType.
 */
using TalsaRo.Core.Helpers.Enums;

namespace TalsaRo.Core.Repositories
{
    public interface IIdGeneratorRepository
    {
        int NextNo(BookType bookType);

        int NextTempNo(BookType bookType);
    }
}
