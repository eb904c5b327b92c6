/*
 * Holds a compact policy record, mostly plain settable fields. It derives two read-only values
 * from them: FormattedFup, the due-date text for the policy, and Incomplete, whether required data
 * is missing. The validator is fetched from the MvvmCross container on first use and cached. Copy
 * builds a full PolicyDetail from these fields and creates the plan through IPlanFactory from
 * PlanNo.
 */
using System;
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using MvvmCross;

namespace TalsaRo.Core
{
    public class MiniPolicy : BaseEntity, IAggregateRoot
    {
        /// <summary>
        /// Chains to the id constructor with null, leaving the id to BaseEntity.
        /// </summary>
        public MiniPolicy():this(null)
        {
        }

        public MiniPolicy(object id):base(id)
        {
        }

        public string PolicyNo { get; set; }
        public string Name { get; set; }
        public string FamilyName { get; set; }
        public string PrintName { get; set; }
        public DateTime Dob { get; set; }
        public int Age { get; set; }
        public DateTime Doc { get; set; }
        public string PlanNo { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        public Mode Mode { get; set; }
        public long Sa { get; set; }
        public decimal Premium { get; set; }
        public DateTime Fup { get; set; }
        public PolicyStatus PolicyStatus { get; set; }
        public int LoanAmount { get; set; }
        public int PaidupAmount { get; set; }
        public int VestedBonus { get; set; }
        public int SurrenderAmount { get; set; }

        private IEntityValidator<MiniPolicy> _validator;
        /// <summary>
        /// Resolved from Mvx on first access and cached in _validator, so an
        /// IEntityValidator&lt;MiniPolicy&gt; must be registered before then.
        /// </summary>
        public IEntityValidator<MiniPolicy> Validator => _validator ?? (_validator = Mvx.Resolve<IEntityValidator<MiniPolicy>>());

        /// <summary>
        /// Read-only alias for Mode.
        /// </summary>
        public Mode PlanMode => this.Mode;
        public string Agency { get; set; }
        public string Branch { get; set; }
        public bool IsService { get; set; }
        public bool InUse { get; set; }
        public string Add1 { get; set; }
        public string Add2 { get; set; }
        public string Add3 { get; set; }
        public string Zip { get; set; }

        /// <summary>
        /// Empty for Claimed, FullyPaidup, Matured, MaturedPaidup and Surrendered, and when Fup is
        /// unset. It is also empty once Fup reaches Doc plus Ppt years, e.g. Ppt 15 with Fup 15
        /// years after Doc. Otherwise it is Fup formatted with Constants.DATEFORMAT.
        /// </summary>
        public string FormattedFup
        {
            get
            {
                if (this.PolicyStatus == PolicyStatus.Claimed || this.PolicyStatus == PolicyStatus.FullyPaidup || this.PolicyStatus == PolicyStatus.Matured || this.PolicyStatus == PolicyStatus.MaturedPaidup || this.PolicyStatus == PolicyStatus.Surrendered)
                {
                    return string.Empty;
                }
                else if (Ppt > 0 && Doc > DateTime.MinValue && Fup > DateTime.MinValue)
                {
                    if (Doc.AddYears(Ppt) <= Fup)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return Fup.ToString(Constants.DATEFORMAT);
                    }
                }
                else if (Fup == DateTime.MinValue)
                {
                    return string.Empty;
                }
                else
                {
                    return Fup.ToString(Constants.DATEFORMAT);
                }                
            }
        }

        /// <summary>
        /// True unless PolicyNo, Name and PlanNo are non-empty, Doc and Premium are set, Ppt is
        /// nonzero, Mode is not None, and Mode is Single or Fup is set. Such a record still counts
        /// as incomplete when Fup is unset and the status is Inforce, Lapsed, Paidup or
        /// ExtendedClaimConcession, which can happen only in Single mode.
        /// </summary>
        public bool Incomplete
        {
            get
            {
                if (!string.IsNullOrEmpty(this.PolicyNo) && !string.IsNullOrEmpty(this.Name) && this.Doc != DateTime.MinValue && !string.IsNullOrEmpty(this.PlanNo) && this.Ppt != 0 && this.Mode != Mode.None && this.Premium != decimal.Zero)
                {
                    if ((this.Mode == Mode.Single || this.Fup != DateTime.MinValue))
                    {
                        return (this.PolicyStatus == PolicyStatus.Inforce || this.PolicyStatus == PolicyStatus.Lapsed || this.PolicyStatus == PolicyStatus.Paidup || this.PolicyStatus == PolicyStatus.ExtendedClaimConcession) && Fup == DateTime.MinValue;
                    }
                }
                return true;
            }
        }

        public PolicyDetail Copy()
        {
            // The plan is resolved from PlanNo on every call; the holder gets Gender.Male and
            // CalculationOn is set to today, while Age, status, amounts and addresses are not
            // carried over.
            IPlan plan = Mvx.IoCProvider.Resolve<IPlanFactory>().CreateInstance(PlanNo);
            return new PolicyDetail(Id)
            {
                Holder = new Member() { Name = Name, Gender = Gender.Male, Dob = Dob, PrintName = PrintName },
                Doc = Doc,
                Plan = plan,
                Term = Term,
                Ppt = Ppt,
                Mode = this.Mode,
                Sa = Sa,
                Premium = Premium,
                Fup = Fup,
                CalculationOn = DateTime.Today
            };
        }
    }
}
