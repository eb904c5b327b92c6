/*
 * Wraps one Quotation entity together with a mutable Selected flag.
 */
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.NavigationEntities
{
    public class QuotationRecord
    {
        public bool Selected { get; set; }

        public Quotation Quotation { get; set; }
    }
}
