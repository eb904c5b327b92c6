using System.Linq;
using TalsaRo.Core.Helpers;
using Xunit;

namespace TalsaRo.Tests
{
    public class PlanRuleTests
    {
        [Fact]
        public void WholeLifeTermsRunFromEightyLessAgeToHundredLessAgeWithinEntryAges()
        {
            Assert.Equal(Enumerable.Range(50, 21), Term.WholeLife(30, 18, 65));
            Assert.Equal(Enumerable.Range(40, 11), Term.WholeLife(50, 18, 65));
            Assert.Empty(Term.WholeLife(70, 18, 65));
        }
    }
}
