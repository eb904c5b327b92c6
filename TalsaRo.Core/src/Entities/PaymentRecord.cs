/*
 * Pairs a payment date with its decimal amount as a plain settable record.
 */
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Entities.Specifications;
using TalsaRo.Core.Exceptions;
using System;

namespace TalsaRo.Core.Entities
{
	public class PaymentRecord
	{
		public DateTime Date { get; set; }
		public decimal Amount { get; set; }
	}
}
