/*
 * Extends a mailbox rule with account, identity and priority. IsFromTemplate is true for any
 * non-zero MailboxRuleID, so the default 0 reads as false.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	[AutoDataContract]
	public class ExchangeOnlineMailboxRuleInstance : ExchangeOnlineMailboxRule
	{
		public bool IsFromTemplate
		{
			get
			{
				return this.MailboxRuleID != 0;
			}
		}

		public string AccountName { get; set; }

		public string Identity { get; set; }

		public int Priority { get; set; }
	}
}
