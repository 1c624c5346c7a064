/*
 * Data model deriving from StatementModel for a password-changed notice. It carries user settings,
 * a mail priority, the affected account and the sending owner.
 */
using System.Net.Mail;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
	public class PeerPasswordChangedLetter : StatementModel
	{
		[IgnoreStatement]
		public UserSettings Settings { get; set; }

		/// <summary>
		/// Uses the System.Net.Mail priority enum, whose default when unset is Normal.
		/// </summary>
		[IgnoreStatement]
		public MailPriority Priority { get; set; }

        // Account that has password changed
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        // Sender
        [IgnoreStatement]
        public UserInfo Owner { get; set; }
    }
}
