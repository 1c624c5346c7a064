/*
 * Describes one order line: id, quantity, product tax code, unit price and description.
 */
namespace TalleRex.Providers.Ecommerce
{
	public class TaxJarLineItem
	{
		public int Id { get; set; }
		public int Quantity { get; set; }
		public string ProductTaxCode { get; set; }
		public decimal UnitPrice { get; set; }

		public string Description { get; set; }
	}
}
