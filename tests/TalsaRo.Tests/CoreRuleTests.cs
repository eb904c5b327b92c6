using static TalsaRo.Core.Helpers.Xirr;

namespace TalsaRo.Tests
{
    public class CoreRuleTests
    {
        [Fact]
        public void XirrFindsTheAnnualRateOfDatedFlowsAndZeroWithoutAReturn()
        {
            var start = new DateTime(2021, 1, 1);
            var flows = new List<CashItem>
            {
                new CashItem { Date = start, Amount = -1000 },
                new CashItem { Date = start.AddDays(365), Amount = -1000 },
                new CashItem { Date = start.AddDays(730), Amount = 2310 }
            };
            Assert.Equal(0.10, Execute(flows), 6);
            Assert.Equal(0.0, Execute(flows.Take(2).ToList()));
        }

        [Fact]
        public void ADefaultContactDisplacesOnlyTheDefaultOfItsOwnTypeAndAnEditReplacesById()
        {
            var client = new ProspectiveClient();
            var home = new ContactDetail { No = "020111", ContactType = ContactType.Telephone, DefaultForContactType = true };
            var office = new ContactDetail { No = "020222", ContactType = ContactType.Telephone };
            var mail = new ContactDetail { No = "a@mail.example", ContactType = ContactType.Email, DefaultForContactType = true };
            client.AddContact(home);
            client.AddContact(office);
            client.AddContact(mail);
            client.AddContact(new ContactDetail(office.Id) { No = "020333", ContactType = ContactType.Telephone, DefaultForContactType = true });
            Assert.Equal(new[] { ("020111", false), ("020333", true), ("a@mail.example", true) },
                client.Contacts.Select(c => (c.No, c.DefaultForContactType)));
        }
    }
}
