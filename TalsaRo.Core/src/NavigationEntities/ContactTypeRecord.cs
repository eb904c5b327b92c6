/*
 * Pairs a ContactType value with its display name for selection lists.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class ContactTypeRecord
    {
        public ContactType Id { get; set; }
        public string Name { get; set; }
    }
}
