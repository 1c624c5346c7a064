/*
 * Defines the setting key names for the TaxJar API token and for the street, city, state, country
 * and zip of the From address.
 */
namespace TalleRex.Providers.Ecommerce.Authorize
{
	public class TaxJarConstants
	{
		public const string TaxJarApiToken = "TaxJarApiToken";
		public const string TaxJarFromStreet = "TaxJarFromStreet";
		public const string TaxJarFromCity = "TaxJarFromCity";
		public const string TaxJarFromState = "TaxJarFromState";
		public const string TaxJarFromCountry = "TaxJarFromCountry";
		public const string TaxJarFromZip = "TaxJarFromZip";
	}
}
