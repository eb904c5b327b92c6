/*
 * Holds one address for a policy, with policy number, address id and Pin as nullable integers.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class PortalPolicyInfoResponseAddressDto
    {
        public int? PolicyNo { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public int? AddressId { get; set; }
        public int? Pin { get; set; }
    }
}
