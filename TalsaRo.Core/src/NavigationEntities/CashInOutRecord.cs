/*
 * Holds one dated cash movement: the premium paid out and the return received.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class CashInOutRecord
    {
        public DateTime Date { get; set; }
        public decimal Premium { get; set; }
        public long Return { get; set; }
    }
}
