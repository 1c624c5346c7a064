/*
 * A plain record of one tax category: its name, product tax code and description.
 */
namespace TalleRex.Core.Common.Providers.Base.Ecommerce
{
    public class TaxJarCategory
    {
        public string Name { get; set; }

        public string ProductTaxCode { get; set; }

        public string Description { get; set; }
    }
}
