/*
 * Reports archived mailbox results as archive rows of name, path, size and creation text, plus
 * mailbox type, result text and SMTP address.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
	public class MailboxArchiveResultMessage : StatementModel 
	{
		[ForeachStatement(Variable = "Archive")]
		public List<ArchiveRecordItem> Archives { get; set; }

		public string MailboxType { get; set; }
		public string ResultInfo { get; set; }
		public string SmtpMailboxAddress { get; set; }

		/// <summary>
		/// Archives starts empty so the template loop sees a list even when there are no archives.
		/// </summary>
		public MailboxArchiveResultMessage()
		{
			Archives = new List<ArchiveRecordItem>();
		}
	}

	public class ArchiveRecordItem
	{
		public string Name { get; set; }
		public string ArchivePath { get; set; }
		public string Size { get; set; }
		public string Created { get; set; }
	}
}
