/*
 * Carries a policy record with most values nullable, so an absent value stays distinct from zero;
 * the class has no behavior beyond passing the id to BaseEntity.
 */
using System;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using MvvmCross;

namespace TalsaRo.Core
{
    public class PortalPolicy : BaseEntity, IAggregateRoot
    {
        /// <summary>
        /// Chains to the id constructor with a null id.
        /// </summary>
        public PortalPolicy() : this(null)
        {
        }

        public PortalPolicy(object id) : base(id)
        {
        }

        public string PolicyNo { get; set; }
        public string Name { get; set; }
        public int? Age { get; set; }
        public DateTime? BirthDate { get; set; }
        public string Add1 { get; set; }
        public string Add2 { get; set; }
        public string Add3 { get; set; }
        public DateTime? Doc { get; set; }
        public string PlanNo { get; set; }
        public int Term { get; set; }
        public int? Ppt { get; set; }
        public Mode Mode { get; set; }
        public long? Sa { get; set; }
        public decimal? Premium { get; set; }
        public DateTime? Fup { get; set; }
        public string Zip { get; set; }
        public string AgencyCode { get; set; }
        /// <summary>
        /// Status is a nullable int here, not the PolicyStatus enum that MiniPolicy uses.
        /// </summary>
        public int? Status { get; set; }
        public decimal? Bonus { get; set; }
        public decimal? InterimBonus { get; set; }
        public decimal? Ga { get; set; }
        public decimal? La { get; set; }
        public decimal? Fab { get; set; }
        public string Nominee { get; set; }
        public int? NomineeAge { get; set; }
        public string NomineeRelationship { get; set; }

        /// <summary>
        /// Non-nullable, so it starts at 0; this class only stores it.
        /// </summary>
        public int DownloadStageCompleted { get; set; }
    }
}
