/*
 * Mutable holder pairing an int Term with an Age.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class TermPpt
    {
        public int Term { get; set; }
        public int Age { get; set; }
    }
}
