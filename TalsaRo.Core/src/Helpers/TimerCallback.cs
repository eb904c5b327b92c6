/*
 * Delegate signature for a timer callback that receives one untyped state object.
 */
namespace TalsaRo.Core.Helpers
{
    delegate void TimerCallback(object state);
}
