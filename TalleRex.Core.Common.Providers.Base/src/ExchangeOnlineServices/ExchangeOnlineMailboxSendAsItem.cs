/*
 * Holds one send-as entry as a single Trustee string.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	[AutoDataContract]
	public class ExchangeOnlineMailboxSendAsItem
	{
		public string Trustee { get; set; }
	}
}
