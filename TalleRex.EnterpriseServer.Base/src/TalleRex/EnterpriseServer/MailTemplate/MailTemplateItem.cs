/*
 * Serializable settings for one mail template: name and enable flags, subject, sender and
 * recipients, HTML, text and SMS bodies, priority, a day count and an AipLabelId, plus NoChanges
 * variants of the HTML and text bodies. It holds values only.
 */
using System;
using System.Web;
using TalleRex.Templates;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	[Serializable]
	public class MailTemplateItem
	{
		public string Name { get; set; }
		public bool Enable { get; set; }

		public string Subject { get; set; }
		public string From { get; set; }
		public string To { get; set; }
		public string CC { get; set; }
		public string HtmlBody { get; set; }
		public string TextBody { get; set; }
		public string SmsBody { get; set; }
		public System.Net.Mail.MailPriority Priority { get; set; }
		public int NoitificationDays { get; set; }
		public bool ResellerEnable { get; set; }

        public string NoChangesHtmlBody { get; set; }
        public string NoChangesTextBody { get; set; }
        public string AipLabelId { get; set; }
    }
}
