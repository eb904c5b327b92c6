using System;
using System.Collections.Generic;
using TalsaRo.Core.DomainBase;

namespace TalsaRo.Core.Entities
{
    /// <summary>
    /// A numbered quotation for one client holding one or more policy details.
    /// </summary>
    public class Quotation : BaseEntity, IAggregateRoot
    {
        public Quotation() : this(null) { }

        public Quotation(object key) : base(key) { }

        public int No { get; set; }
        public DateTime Date { get; set; }
        public decimal IncomeTaxRate { get; set; }
        public Member PolicyMember { get; set; }
        public IList<PolicyDetail> PolicyDetails { get; } = new List<PolicyDetail>();

        /// <summary>
        /// Plan-term list shown in the register, e.g. "814-21, 914-15".
        /// </summary>
        public string DetailHint { get; set; }
    }
}
