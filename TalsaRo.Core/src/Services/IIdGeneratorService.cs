/*
 * Declares numbering per BookType, with NextTempNo giving a temporary number and NextNo the next
 * number.
 */
using TalsaRo.Core.Helpers.Enums;

namespace TalsaRo.Core.Services
{
    public interface IIdGeneratorService
    {
        int NextTempNo(BookType book);
        int NextNo(BookType book);
    }
}
