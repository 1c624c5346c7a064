/*
 * Serializable mail template item that carries an HTML flag and a statement model for a letter.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	[Serializable]
	public class Letter : MailTemplateItem
	{
		public bool isHtml { get; set; }

		public StatementModel Model { get; set; }

		private List<Attachment> Attachments { get; set; }
	}
}
