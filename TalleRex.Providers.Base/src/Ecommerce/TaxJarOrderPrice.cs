namespace TalleRex.Providers.Ecommerce
{
	/// <summary>
	/// Represents calculated tax info
	/// </summary>
	public class TaxJarOrderPrice
	{
		/// <summary>
		/// Price of order items (without taxes)
		/// </summary>
		public decimal Amount { get; set; }

		/// <summary>
		/// Calculated tax amount for order items
		/// </summary>
		public decimal TaxAmount { get; set; }

		/// <summary>
		/// Calculated tax rate
		/// </summary>
		public decimal TaxRate { get; set; }

		/// <summary>
		/// Total amount = item price + calculated tax
		/// </summary>
		public decimal TotalAmount
		{
			// Derived on every read, never stored; for example Amount 100.00 plus TaxAmount 8.25
			// gives 108.25.
			get { return Amount + TaxAmount; }
		}

		/// <summary>
		/// Order items
		/// </summary>
		public TaxJarLineItem[] OrderItems { get; set; }
	}
}
