using System;
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// A promotional text for one combination and the view model that designs that combination.
    /// </summary>
    public class PromotionalSms : BaseEntity, IAggregateRoot
    {
        public PromotionalSms() : this(null) { }

        public PromotionalSms(object key) : base(key) { }

        public string Name { get; set; }
        public string Sms { get; set; }
        public CombinationType CombinationId { get; set; }
        public Type ViewModelType { get; set; }
    }
}
