/*
 * Defines the setting key names for the API login, transaction key and environment, with separate
 * test-credential keys and a switch for the test environment.
 */
namespace TalleRex.Providers.Ecommerce.Authorize
{
	public class AuthorizeConstants
	{
		public const string ApiLoginID = "ApiLoginID";
		public const string ApiTransactionKey = "ApiTransactionKey";
		public const string Environment = "Environment";
		public const string ApiLoginIDForTest = "ApiLoginIDForTest";
		public const string ApiTransactionKeyForTest = "ApiTransactionKeyForTest";
		public const string UseTestEnvironment = "UseTestEnvironment";

	}
}
