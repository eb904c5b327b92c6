/*
 * Holds one doctor found by a search: name, address lines, city, SALimit and MECode strings, plus
 * a Selected flag for list choice.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class DoctorSearchRecord
    {
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string SALimit { get; set; }
        public string MECode { get; set; }
        public bool Selected { get; set; }
    }
}
