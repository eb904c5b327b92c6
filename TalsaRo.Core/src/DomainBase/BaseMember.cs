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

        private string _name;
        private string _title;

        /// <summary>Setting the name or the title rebuilds the print name ("Title Name").</summary>
        public string Name { get => _name; set { _name = value; PrintName = $"{Title} {value}".Trim(); } }

        public string Title { get => _title; set { _title = value; PrintName = $"{value} {Name}".Trim(); } }

        public string PrintName { get; set; }

        public Gender Gender { get; set; }

        public IList<AddressDetail> Addresses { get; set; }

        public IList<ContactDetail> Contacts { get; set; }
    }
}
