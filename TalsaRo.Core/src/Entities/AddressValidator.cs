/*
 * Registers one rule that fails when Address is null, empty or only whitespace, reporting "Empty
 * Address" against the Address field.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;

namespace TalsaRo.Core.Entities
{
    public class AddressValidator : EntityValidatorBase<AddressDetail>
    {
        public AddressValidator()
        {
            AddValidation("AddressNullAndEmpty", new ValidationRule<AddressDetail>(new Specification<AddressDetail>(x => !String.IsNullOrWhiteSpace(x.Address)), "Empty Address", "Address"));
        }
    }
}
