/*
 * Holds one medical report text under a heading.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class MedicalReportRecord
    {
        public string Heading { get; set; }
        public string Report { get; set; }
    }
}
