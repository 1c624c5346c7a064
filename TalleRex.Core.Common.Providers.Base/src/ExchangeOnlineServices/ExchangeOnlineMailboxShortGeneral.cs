/*
 * Carries a mailbox's short general details: name parts, display name, alias and the
 * HideFromAdressBook flag, which defaults to false.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
	[AutoDataContract]
	public class ExchangeOnlineMailboxShortGeneral
	{
		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string Initials { get; set; }

		public string DisplayName { get; set; }

		public string Alias { get; set; }

		public bool HideFromAdressBook { get; set; }
	}
}
