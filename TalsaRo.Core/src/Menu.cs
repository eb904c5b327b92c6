/*
 * Holds display data for one menu entry, with Selected set to false on construction; ParentId and
 * SortOrder are only stored values, with no ordering or nesting logic here.
 */
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Helpers;

namespace TalsaRo.Core
{
    public class Menu
    {
        public Menu()
        {
            Selected = false;
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public bool Selected { get; set; }
        public string LargeImage { get; set; }
        public string SmallImage { get; set; }
        public int ParentId { get; set; }
        public int SortOrder { get; set; }
    }
}
