/*
 * Holds mailbox usage figures as strings, including sizes and dates, so callers must parse them
 * before doing any arithmetic.
 */
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Runspace.Getters;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	[AutoDataContract]
	public class ExchangeOnlineMailboxUsage
	{
		[PsObjectProperty(null)]
		public string WhenCreated { get; set; }

		[PsObjectProperty(null)]
		public string WhenChanged { get; set; }

		[PsObjectProperty(null)]
		public string LitigationHoldDuration { get; set; }

		[PsObjectProperty(null)]
		public string MaxReceiveSize { get; set; }

		[PsObjectProperty(null)]
		public string MaxSendSize { get; set; }

		/// <summary>
		/// Tied to the source TotalItemSize through a getter type and stored as text.
		/// </summary>
		[PsObjectProperty("TotalItemSize", GetterType = typeof(PsObjectToStringPropertyGetter))]
		public string StorageUsageSize { get; set; }

		public string MailboxName { get; set; }
	}
}
