using TalsaRo.Core.Helpers;

namespace TalsaRo.Core.Repositories
{
    /// <summary>
    /// Numbers for book entries; temporary numbers come from a separate sequence.
    /// </summary>
    public interface IIdGeneratorRepository
    {
        int NextNo(Enums.BookType bookType);

        int NextTempNo(Enums.BookType bookType);
    }
}
