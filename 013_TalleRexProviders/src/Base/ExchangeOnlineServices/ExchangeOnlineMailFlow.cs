// Taken from 026 (026_TalleRexCoreCommonProvidersBase/src/ExchangeOnlineServices/ExchangeOnlineMailFlow.cs), the older copy of these contracts, under the namespace its callers here use.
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
