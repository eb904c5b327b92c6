/*
 * Wraps one PromotionalSms entity together with a mutable Selected flag.
 */
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.NavigationEntities
{
    public class PromotionalSmsRecord
    {
        public PromotionalSms PromotionalSms { get; set; }

        public bool Selected { get; set; }
    }
}
