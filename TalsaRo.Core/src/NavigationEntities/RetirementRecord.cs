/*
 * Wraps one Retirement entity together with a mutable Selected flag.
 */
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.NavigationEntities
{
    public class RetirementRecord
    {
        public bool Selected { get; set; }

        public Retirement Retirement { get; set; }
    }
}
