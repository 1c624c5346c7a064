/*
 * Pairs a message classification's Identity with its DisplayName, both as plain strings.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	[AutoDataContract]
	public class ExchangeOnlineMailboxRuleMessageClassification
	{
		public string Identity { get; set; }

		public string DisplayName { get; set; }
	}
}
