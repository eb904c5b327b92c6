/*
 * Factor yields a decimal looked up by an int id, a term and a year.
 */
namespace TalsaRo.Core.Services
{
    public interface ISurrenderGsvService
    {
        decimal Factor(int id, int term, int year);
    }
}
