/*
 * Describes a transaction: the payment profile id, transaction type, amount and purchase order
 * number.
 */
using System;

namespace TalleRex.Providers.Ecommerce
{
	public class Transaction
	{
		public String PaymentProfileId { get; set; }
		public TransactionType TransactionType { get; set; }
		public Decimal Amount { get; set; }
		public String PoNumber { get; set; }
	}
}
