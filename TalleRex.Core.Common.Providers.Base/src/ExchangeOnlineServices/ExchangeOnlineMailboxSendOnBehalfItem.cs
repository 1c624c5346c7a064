/*
 * Holds one send-on-behalf entry as a single User string.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	[AutoDataContract]
	public class ExchangeOnlineMailboxSendOnBehalfItem
	{
		public string User { get; set; }
	}
}
