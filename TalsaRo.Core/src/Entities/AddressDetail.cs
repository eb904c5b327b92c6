/*
 * Holds one address of a member with selection and default flags, picks an image name from the
 * default flag, and copies itself into an AddressDetailRecord for navigation.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.NavigationEntities;
using MvvmCross;

namespace TalsaRo.Core.Entities
{
    public class AddressDetail : BaseEntity
    {
        public AddressDetail()
            : this(null)
        {

        }
        public AddressDetail(object key)
            : base(key)
        {

        }

        public bool Selection { get; set; }

        public string Address { get; set; }

        public string Area { get; set; }
        public bool DefaultAddress { get; set; }

        /// <summary>
        /// Resolved from the MvvmCross container on every read and not cached, so the registered
        /// IEntityValidator&lt;AddressDetail&gt; decides which rules run.
        /// </summary>
        public IEntityValidator<AddressDetail> Validator => Mvx.Resolve<IEntityValidator<AddressDetail>>();

        public string DefaultImageFileName
        {
            get
            {
                if (!this.DefaultAddress)
                {
                    return Constants.NONDEFAULT_FILE_NAME;
                }
                return Constants.DEFAULT_FILE_NAME;
            }
        }

        /// <summary>
        /// Copies every stored property, Id included, into a new record on each call.
        /// </summary>
        public AddressDetailRecord CopyForNavigation()
        {
            return new AddressDetailRecord
            {
                Id = this.Id,
                Selection = this.Selection,
                Address = this.Address,
                Area = this.Area,
                DefaultAddress = this.DefaultAddress
            };
        }
    }
}
