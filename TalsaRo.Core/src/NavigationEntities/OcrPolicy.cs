/*
 * Holds policy fields as a flat record: policy number, holder and print names, age, Doc, Sa, plan,
 * term, Ppt, premium, Fup and branch.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class OcrPolicy
    {
        public string PolicyNo { get; set; }
        public string HolderName { get; set; }
        public string PrintName { get; set; }
        public int Age { get; set; }
        public DateTime Doc { get; set; }
        public long Sa { get; set; }
        public string PlanNo { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        /// <summary>
        /// Mode stays raw text here, unlike the Mode enum used by other records.
        /// </summary>
        public string Mode { get; set; }
        public decimal Premium { get; set; }
        public DateTime Fup { get; set; }
        public string Branch { get; set; }
    }
}
