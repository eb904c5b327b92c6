using System.Collections.Generic;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.DomainBase
{
    /// <summary>
    /// A person: name, title, print name, gender, addresses and contacts.
    /// </summary>
    public abstract class BaseMember : BaseEntity, IAggregateRoot
    {
        protected BaseMember(object key) : base(key)
        {
            Addresses = new List<AddressDetail>();
            Contacts = new List<ContactDetail>();
        }

        public string Name { get; set; }

        public string Title { get; set; }

        public string PrintName { get; set; }

        public Gender Gender { get; set; }

        public IList<AddressDetail> Addresses { get; set; }

        public IList<ContactDetail> Contacts { get; set; }
    }
}
