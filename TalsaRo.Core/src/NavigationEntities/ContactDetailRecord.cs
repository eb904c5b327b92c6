/*
 * Holds one contact number with its type, a selection flag and whether it is the default for that
 * type.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class ContactDetailRecord
    {
        public object Id { get; set; }
        public bool Selection { get; set; }
        public string No { get; set; }
        public ContactType ContactType { get; set; }
        public bool DefaultForContactType { get; set; }
    }
}
