/*
 * Pairs a Member and MedicalType with a decimal Suc value, stored as given.
 */
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.NavigationEntities
{
    public class SucRecord
    {
        public Member Member { get; set; }
        
        public MedicalType MedicalType { get; set; }
        
        public decimal Suc { get; set; }
    }
}
