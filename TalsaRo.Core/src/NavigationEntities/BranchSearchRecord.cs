/*
 * Holds one branch found by a search: its address lines, city, state, zip and branch number, plus
 * a Selected flag for list choice.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class BranchSearchRecord
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string BranchNo { get; set; }
        public bool Selected { get; set; }
    }
}
