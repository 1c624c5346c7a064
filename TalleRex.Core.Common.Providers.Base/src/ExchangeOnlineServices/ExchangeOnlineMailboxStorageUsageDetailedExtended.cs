/*
 * Adds an AccountId integer, defaulting to 0, to detailed mailbox storage usage.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	[AutoDataContract]
	public class ExchangeOnlineMailboxStorageUsageDetailedExtended : ExchangeOnlineMailboxStorageUsageDetailed
	{
		public int AccountId { get; set; }
	}
}
