/*
 * Holds a member's name, title, print name, gender, Dob and their address and contact lists, with
 * identity resting on Id.
 */
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class MemberRecord
    {
        /// <summary>
        /// Starts both lists empty so entries can be added without null checks.
        /// </summary>
        public MemberRecord()
        {
            Addresses = new List<AddressDetailRecord>();
            Contacts = new List<ContactDetailRecord>();
        }
        public object Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string PrintName { get; set; }
        public Gender Gender { get; set; }
        public IList<AddressDetailRecord> Addresses { get; set; }
        public IList<ContactDetailRecord> Contacts { get; set; }
        public DateTime Dob { get; set; }
        /// <summary>
        /// Equal when the other is a MemberRecord with an equal Id; this record's Id must be
        /// non-null.
        /// </summary>
        public override bool Equals(object entity)
        {
            return entity != null && entity is MemberRecord && Id.Equals((entity as MemberRecord).Id);
        }
    }
}
