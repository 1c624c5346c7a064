/*
 * Settings for composing one mail message: sender, Bcc, subject, body, HTML flag and
 * System.Net.Mail priority.
 */
using System.Net.Mail;

using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer
{
	public class MailTemplate
	{
		public string From { get; set; }
		public string Bcc { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
		public bool IsHtml { get; set; }
		public MailPriority Priority { get; set; }
	}
}
