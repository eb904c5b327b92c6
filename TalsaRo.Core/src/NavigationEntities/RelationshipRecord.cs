/*
 * Pairs a MemberType with display text, and compares instances by MemberType alone.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class RelationshipRecord
    {
        public MemberType Id { get; set; }

        public string RelationshipString { get; set; }

        public override bool Equals(object entity)
        {
            // Null or a non-RelationshipRecord gives false. Two records with the same Id but
            // different RelationshipString compare equal.
            return entity != null && entity is RelationshipRecord && Id.Equals((entity as RelationshipRecord).Id);
        }
    }
}
