/*
 * Holds a status code and name with an image URL to show.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class PolicyStatusResultRecord
    {
        public string ImageUrl { get; set; }
        public string StatusCode { get; set; }
        public string StatusName { get; set; }
    }
}
