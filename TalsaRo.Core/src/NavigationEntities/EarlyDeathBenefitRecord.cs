/*
 * Holds one dated row of an early death benefit table, giving the age and the premium paid and
 * return for each of three scenarios side by side.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class EarlyDeathBenefitRecord
    {
        public DateTime Date { get; set; }
        public int Age { get; set; }
        public long Scenario1Premium { get; set; }
        public long Scenario1Return { get; set; }
        public long Scenario2Premium { get; set; }
        public long Scenario2Return { get; set; }
        public long Scenario3Premium { get; set; }
        public long Scenario3Return { get; set; }
    }
}
