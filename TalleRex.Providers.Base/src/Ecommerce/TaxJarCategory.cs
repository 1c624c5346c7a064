/*
 * Describes a tax category by name, product tax code and description.
 */
namespace TalleRex.Providers.Ecommerce
{
	public class TaxJarCategory
	{
		public string Name { get; set; }
		public string ProductTaxCode { get; set; }
		public string Description { get; set; }
	}
}
