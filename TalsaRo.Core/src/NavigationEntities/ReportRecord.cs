/*
 * Pairs an integer Id and name with a Selected flag.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class ReportRecord
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool Selected { get; set; }
    }
}
