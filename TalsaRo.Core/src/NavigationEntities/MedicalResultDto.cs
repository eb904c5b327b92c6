/*
 * Bundles a member's medical result: medical type, Suc value and the general and special report
 * lists.
 */
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class MedicalResultDto
    {
        public Entities.Member Member { get; set; }
        public MedicalType MedicalType { get; set; }
        public decimal Suc { get; set; }
        public List<MedicalReport> General { get; set; }
        public List<MedicalReport> Special { get; set; }
    }
}
