// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/ExchangeOnlineServices/ExchangeOnlineMailboxStorageUsageDetailedExtended.cs), under the namespace its callers here use.
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
	/// <summary>
	/// Adds the account id to the detailed usage figures.
	/// </summary>
	[AutoDataContract]
	public class ExchangeOnlineMailboxStorageUsageDetailedExtended : ExchangeOnlineMailboxStorageUsageDetailed
	{
		public int AccountId { get; set; }
	}
}
