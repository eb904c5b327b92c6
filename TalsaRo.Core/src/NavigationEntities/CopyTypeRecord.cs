/*
 * Pairs a CopyType value with its display name for selection lists.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class CopyTypeRecord
    {
        public CopyType Id { get; set; }
        public string Name { get; set; }
    }
}
