/*
 * Carries the policy number for a policy status request.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class PolicyStatusInputDto
    {
        public string PolicyNo { get; set; }
    }
}
