/*
 * Keeps only a mailbox's used size and limit size as byte counts.
 */
namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	public class ExchangeOnlineMailboxUsageLimitOnly
	{
		public string MailboxName { get; set; }

		public long UsageSizeInBytes { get; set; }

		public long LimitSizeInBytes { get; set; }
	}
}
