/*
 * Data model deriving from StatementModel for a two-factor code message that carries settings, a
 * mail priority, the code text and the user.
 */
using System.Net.Mail;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
	public class PeerTwoFactorCodeLetter : StatementModel
	{
		[IgnoreStatement]
		public UserSettings Settings { get; set; }

		[IgnoreStatement]
		public MailPriority Priority { get; set; }

		/// <summary>
		/// Held as a string, so leading zeros in a code survive.
		/// </summary>
		public string TwoFactorCode { get; set; }

		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }
	}
}
