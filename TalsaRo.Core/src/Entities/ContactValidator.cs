/*
 * Registers one rule that fails when No is null, empty or whitespace, reported as "Empty Id / No"
 * against the Contact field.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using System;

namespace TalsaRo.Core.Entities
{
    public class ContactValidator : EntityValidatorBase<ContactDetail>
    {
        public ContactValidator()
        {
            AddValidation("NotNullAndEmpty", new ValidationRule<ContactDetail>(new Specification<ContactDetail>(x => !String.IsNullOrWhiteSpace(x.No)), "Empty Id / No", "Contact"));
        }
    }

}
