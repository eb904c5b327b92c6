/*
 * Maps a CombinationType value to the ICombinationPlan that handles it.
 */
namespace TalsaRo.Core.Entities
{
    public interface ICombinationPlanFactory
    {
        ICombinationPlan CreateInstance(CombinationType id);
    }
}
