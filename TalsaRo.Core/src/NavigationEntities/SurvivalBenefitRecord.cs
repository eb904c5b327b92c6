/*
 * Plain holder for one survival benefit entry: year, date, amount and age.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class SurvivalBenefitRecord
    {
        public int Year { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public int Age { get; set; }
    }
}
