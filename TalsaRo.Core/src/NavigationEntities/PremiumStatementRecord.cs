/*
 * Carries a policy number with identifier, key and date strings. Date stays unparsed text.
 */
namespace TalsaRo.Core.NavigationEntities
{
    public class PremiumStatementRecord
    {
        public string PolicyNo { get; set; }
        
        public string SystemId { get; set; }
        
        public string RegistrationKey { get; set; }
        
        public string Date { get; set; }
    }
}
