/*
 * Holds one policy brought in from the portal with holder, plan, payment, address, fund and bonus,
 * nominee and contact details, plus a selection flag. Incomplete reports whether any of its key
 * fields are missing.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class PortalDataImportPolicyRecord
    {
        public string PolicyNo { get; set; }
        public string HolderName { get; set; }
        public string PrintName { get; set; }
        public DateTime Dob { get; set; }
        public int Age { get; set; }
        public DateTime Doc { get; set; }
        public long Sa { get; set; }
        public string PlanNo { get; set; }
        public string PlanName { get; set; }
        public int Term { get; set; }
        public int Ppt { get; set; }
        public Mode Mode { get; set; }
        public decimal Premium { get; set; }
        public DateTime Fup { get; set; }
        public string Branch { get; set; }
        public string Agency { get; set; }
        public PolicyStatus Status { get; set; }
        public bool Selected { get; set; }
        public long SurrenderValue { get; set; }
        public long LoanValue { get; set; }
        public string Add1 { get; set; }
        public string Add2 { get; set; }
        public string Add3 { get; set; }
        public string Zip { get; set; }

        /// <summary>
        /// FundType is plain text here, not the FundType enum used by PolicyDetailRecord.
        /// </summary>
        public string FundType { get; set; }
        public decimal NoOfUnits { get; set; }
        public decimal Bonus { get; set; }
        public decimal InterimBonus { get; set; }
        public decimal Fab { get; set; }
        public decimal Ga { get; set; }
        public decimal La { get; set; }

        public string Nominee { get; set; }
        public int NomineeAge { get; set; }
        public string NomineeRelationship { get; set; }
        public decimal NomineeShare { get; set; }

        public DateTime LastPayment { get; set; }
        public DateTime MaturityDate { get; set; }
        public string StatusShortDesc { get; set; }

        public string EmailId { get; set; }
        public string MobileNo { get; set; }


        /// <summary>
        /// Read-only alias that always returns Mode.
        /// </summary>
        public Mode PlanMode { get { return Mode; } }
        /// <summary>
        /// True when PolicyNo, HolderName or PlanNo is null or empty, Doc is DateTime.MinValue, Ppt
        /// or Premium is zero, or Mode is its default value.
        /// </summary>
        public bool Incomplete
        {
            get
            {
                // Fup is required only when Mode is not Single; for example, a Single mode record
                // with an unset Fup still counts as complete if the rest is filled.
                return string.IsNullOrEmpty(PolicyNo) || string.IsNullOrEmpty(HolderName) || Doc == DateTime.MinValue.Date ||
                    string.IsNullOrEmpty(PlanNo) || Ppt == 0 || Mode == default(Mode) || Premium == Decimal.Zero ||
                    (Mode != Mode.Single && Fup == DateTime.MinValue.Date);
            }
        }
    }
}
