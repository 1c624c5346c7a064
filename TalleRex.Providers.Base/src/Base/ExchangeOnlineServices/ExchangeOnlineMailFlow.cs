using System.Collections.Generic;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
	/// <summary>
	/// Sender restrictions for a recipient; the account lists come from the accept and reject
	/// sender properties named in the attributes.
	/// </summary>
	[AutoDataContract]
	public class ExchangeOnlineMailFlow
	{
		[PsObjectProperty(null)]
		public bool RequireSenderAuthenticationEnabled { get; set; }

		[PsObjectPropertyName("AcceptMessagesOnlyFromSendersOrMembers")]
		public List<ExchangeOnlineAccount> AcceptAccounts { get; set; }

		[PsObjectPropertyName("RejectMessagesFromSendersOrMembers")]
		public List<ExchangeOnlineAccount> RejectAccounts { get; set; }
	}
}
