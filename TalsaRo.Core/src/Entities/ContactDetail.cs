/*
 * Holds one contact value of a member with its ContactType and folds that type into a
 * ContactTypeGroup. The default flag chooses between two image file names. The validator is
 * resolved from the MvvmCross container, and CopyForNavigation turns the entity into a
 * ContactDetailRecord.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;

namespace TalsaRo.Core.Entities
{
    public class ContactDetail : BaseEntity
    {
        public ContactDetail()
            : this(null)
        {

        }

        public ContactDetail(object id)
            : base(id)
        {

        }

        public bool Selection { get; set; }

        public string No { get; set; }

        public ContactType ContactType { get; set; }
                
        public bool DefaultForContactType { get; set; }

        /// <summary>
        /// The three phone types Telephone, ResidencePhone and OfficePhone all map to Call. Email,
        /// Fax, Facebook, Twitter and GooglePlus each map to the group of the same name. Any other
        /// type falls through to Others, so OfficePhone gives Call while a type not listed here
        /// gives Others.
        /// </summary>
        public ContactTypeGroup ContactTypeGroup
        {
            get
            {
                if (this.ContactType == Core.ContactType.Telephone || this.ContactType == Core.ContactType.ResidencePhone || this.ContactType == Core.ContactType.OfficePhone)
                {
                    return ContactTypeGroup.Call;
                }
                else if (this.ContactType == Core.ContactType.Email)
                {
                    return ContactTypeGroup.Email;
                }
                else if (this.ContactType == Core.ContactType.Fax)
                {
                    return ContactTypeGroup.Fax;
                }
                else if (this.ContactType == Core.ContactType.Facebook)
                {
                    return ContactTypeGroup.Facebook;
                }
                else if (this.ContactType == Core.ContactType.Twitter)
                {
                    return ContactTypeGroup.Twitter;
                }
                else if (this.ContactType == Core.ContactType.GooglePlus)
                {
                    return ContactTypeGroup.GooglePlus;
                }                
                return ContactTypeGroup.Others;
            }
        }

        /// <summary>
        /// Resolved from the container on each read and not cached.
        /// </summary>
        public IEntityValidator<ContactDetail> Validator => Mvx.Resolve<IEntityValidator<ContactDetail>>();

        public string DefaultImageFileName
        {
            get
            {
                if (!this.DefaultForContactType)
                {
                    return Constants.NONDEFAULT_FILE_NAME;
                }
                return Constants.DEFAULT_FILE_NAME;
            }
        }

        /// <summary>
        /// Copies only the stored properties, Id included. The derived ContactTypeGroup and
        /// DefaultImageFileName are not fields, so they are not carried over.
        /// </summary>
        public ContactDetailRecord CopyForNavigation()
        {
            return new ContactDetailRecord
            {
                Id = this.Id,
                Selection = this.Selection,
                No = this.No,
                ContactType = this.ContactType,
                DefaultForContactType = DefaultForContactType
            };
        }
    }
}
