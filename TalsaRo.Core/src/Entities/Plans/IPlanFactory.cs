/*
 * Resolves a plan number string to the IPlan for it.
 */
namespace TalsaRo.Core.Entities.Plans
{
    public interface IPlanFactory
    {
        IPlan CreateInstance(string planNo);
    }
}
