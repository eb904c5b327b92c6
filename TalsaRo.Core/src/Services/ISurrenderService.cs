/*
 * SurrenderFactor reads a decimal from a named table by term and a decimal, possibly fractional,
 * duration.
 */
namespace TalsaRo.Core.Services
{
    public interface ISurrenderService
    {
        decimal SurrenderFactor(string table, int term, decimal duration);
    }
}
