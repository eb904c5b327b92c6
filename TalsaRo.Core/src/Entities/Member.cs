/*
 * Extends BaseMember with a date of birth, age calculations based on it, a container-resolved
 * validator, and a copy into a MemberRecord for navigation.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;
using System;

namespace TalsaRo.Core.Entities
{
    public class Member : BaseMember
    {
        public Member()
            : this(null)
        {

        }

        public Member(object key)
            : base(key)
        {

        }

        public DateTime Dob { get; set; }

        public IEntityValidator<Member> Validator => Mvx.Resolve<IEntityValidator<Member>>();

        /// <summary>
        /// Hides the base CurrentAge. An unset Dob (DateTime.MinValue) gives 0; otherwise the age
        /// is taken at the current local time.
        /// </summary>
        public new int CurrentAge
        {
            get
            {
                if (this.Dob == System.DateTime.MinValue)
                {
                    return 0;
                }
                return Helper.Age(true, this.Dob, System.DateTime.Now);
            }
        }

        /// <summary>
        /// Follows the same rule as CurrentAge but at a chosen date, so the age at Doc can differ
        /// from today's age.
        /// </summary>
        public int Age(DateTime calculationOn)
        {
            if (System.DateTime.MinValue == this.Dob)
            {
                return 0;
            }
            return Helper.Age(true, this.Dob, calculationOn);
        }

        /// <summary>
        /// Copies the scalar fields, then converts each address and contact through its own
        /// CopyForNavigation, so the record holds record types rather than entities.
        /// </summary>
        public new MemberRecord CopyForNavigation()
        {
            var copyToMemberRecord = new MemberRecord
            {
                Id = this.Id,
                Name = this.Name,
                Title = this.Title,
                PrintName = this.PrintName,
                Gender = this.Gender,
                Dob = this.Dob,
            };
            foreach (var add in this.Addresses)
            {
                copyToMemberRecord.Addresses.Add(add.CopyForNavigation());
            }

            foreach (var con in this.Contacts)
            {
                copyToMemberRecord.Contacts.Add(con.CopyForNavigation());
            }
            return copyToMemberRecord;
        }
    }
}
