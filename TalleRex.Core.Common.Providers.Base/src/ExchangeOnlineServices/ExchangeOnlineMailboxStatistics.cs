/*
 * Holds mailbox statistics. LastLogonTime, ItemCount and StorageLimitStatus carry PsObjectProperty
 * attributes, while MailboxName has none.
 */
using System;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Runspace.Getters;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	[AutoDataContract]
	public class ExchangeOnlineMailboxStatistics
	{
		[PsObjectProperty(null)]
		public DateTime LastLogonTime { get; set; }

		[PsObjectProperty(null)]
		public long ItemCount { get; set; }

		[PsObjectProperty(null)]
		public string StorageLimitStatus { get; set; }

		public string MailboxName { get; set; }
	}
}
