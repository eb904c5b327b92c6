/*
 * Holds a policy number with a system id and registration key.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class PolicyStatusRecord
    {
        public string PolicyNo { get; set; }
        public string SystemId { get; set; }
        public string RegistrationKey { get; set; }
    }
}
