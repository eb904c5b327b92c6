/*
 * UnitLinkCalculationRecord holds one dated row of a unit-linked fund calculation, with its
 * opening and closing fund values and the premium, top-up, withdrawal and charge amounts between
 * them. Per-rider charges sit in a list of UnitLinkCalculationRiderRecord, each pairing a RiderId
 * with its Charge.
 */
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.NavigationEntities
{
    public class UnitLinkCalculationRecord
    {
        public DateTime Date { get; set; }
        public decimal Nav { get; set; }
        public decimal OpeningFundValue { get; set; }
        public decimal Premium { get; set; }
        public decimal Topup { get; set; }
        public decimal Withdrawal { get; set; }
        public decimal Ga { get; set; }
        public decimal AllocationRate { get; set; }
        public decimal AllocationCharge { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        public List<UnitLinkCalculationRiderRecord> RiderCharges { get; set; }
        public decimal FmcCharge { get; set; }
        public decimal AdminCharge { get; set; }
        public decimal MortalityRate { get; set; }
        public decimal MortalityCharge { get; set; }
        public decimal SwitchingCharge { get; set; }
        public decimal OtherCharge { get; set; }
        public decimal WithdrawalCharge { get; set; }
        public decimal Gst { get; set; }
        public decimal ClosingFundValue { get; set; }
    }

    public class UnitLinkCalculationRiderRecord
    {
        public int RiderId { get; set; }
        public decimal Charge { get; set; }
    }
}
