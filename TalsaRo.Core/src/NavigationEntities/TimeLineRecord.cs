/*
 * Mutable holder of one Age with a whole-number Amount, stored as a long.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class TimeLineRecord
    {
        public int Age { get; set; }
        public long Amount { get; set; }
    }
}
