using System;
using System.Linq;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// A client or prospect of the agent, with addresses and contacts; one address and one
    /// contact of each type may be the default.
    /// </summary>
    public class ProspectiveClient : Member
    {
        public ProspectiveClient() : this(null) { }

        public ProspectiveClient(object key) : base(key) { }

        public DateTime? WeddingDate { get; set; }

        /// <summary>
        /// Adds the address, or replaces the one with the same Id.
        /// </summary>
        public void AddAddress(AddressDetail address)
        {
            if (address.DefaultAddress)
                foreach (var a in Addresses) a.DefaultAddress = false;
            var i = Addresses.IndexOf(address);
            if (i >= 0) Addresses[i] = address; else Addresses.Add(address);
        }

        public void RemoveAddress(AddressDetail address)
        {
            Addresses.Remove(address);
        }

        /// <summary>
        /// Adds the contact, or replaces the one with the same Id.
        /// </summary>
        public void AddContact(ContactDetail contact)
        {
            if (contact.DefaultForContactType)
                foreach (var c in Contacts.Where(c => c.ContactType == contact.ContactType)) c.DefaultForContactType = false;
            var i = Contacts.IndexOf(contact);
            if (i >= 0) Contacts[i] = contact; else Contacts.Add(contact);
        }

        public void RemoveContact(ContactDetail contact)
        {
            Contacts.Remove(contact);
        }
    }
}
