/*
 * Declares mail sending through SendMessage overloads that add cc, bcc, priority, attachments and
 * an aipProtect argument step by step. It also declares template-based, report and map image
 * sends, attachment helpers and body parsing. Every sender except one returns an int, and several
 * take optional HTML and text footers that default to null.
 */
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate;

namespace TalleRex.EnterpriseServer.Code.Common
{
	public interface IMailHelper
	{
		int SendMessage(string from, string to, string subject, string body, string css, bool isHtml, string htmlFooter = null, string textFooter = null);
		int SendMessage(string from, string to, string cc, string subject, string body, string css, bool isHtml, string htmlFooter = null, string textFooter = null);
		/// <summary>
		/// Takes the body, style and footer arguments the senders take, and returns a string.
		/// </summary>
		string ParseMailBody(string body, string css, bool isHtml, string htmlFooter = null, string textFooter = null);
		int SendMessage(string from, string to, string cc, string subject, string body, string css, MailPriority priority, bool isHtml, Attachment[] attachments,
			string aipProtect, string htmlFooter = null, string textFooter = null);
		int SendMessage(string from, string to, string cc, string bcc, string subject, string body, string css, MailPriority priority, bool isHtml, Attachment[] attachments,
			string aipProtect, string htmlFooter = null, string textFooter = null);
		IEnumerable<Attachment> Protect(Attachment[] attachments, string[] recipients);
		int SendMessage(string from, string to, string cc, string subject, string body, string css, MailPriority priority, bool isHtml);
		/// <summary>
		/// Both helpers take a caller's list, a file name and bytes, and return nothing;
		/// SendMessageWithAttachedReport takes such a list.
		/// </summary>
		void AddExcelAttachment(List<Attachment> attachments, string fileName, byte[] fileData);
		void AddPdfAttachment(List<Attachment> attachments, string fileName, byte[] fileData);
		/// <summary>
		/// The template-based sends take a UserInfo and a mail template name, with an optional
		/// TemplateHashtable that defaults to null.
		/// </summary>
		int SendMessageWithAttachedReport(UserInfo user, string mailTemplate, string emailTo, List<Attachment> attachments, TemplateHashtable templateHashtable = null);
		int SendMessageBasedOnTemplate(UserInfo user, string mailTemplate, string emailTo, TemplateHashtable templateHashtable = null);
		int SendMessageWithMapImageAttachment(string from, string to, string bcc, string subject, string body, string css, MailPriority priority, bool isHtml,
			Attachment mapImageAttachment, string mapImageHtmlTag, string htmlFooter = null, string textFooter = null);
		int SendMessageWithMapImageAttachment(UserInfo user, string mailTemplate, string emailTo, Attachment mapImageAttachment,
			string mapImageHtmlTag, TemplateHashtable templateHashtable = null);
		/// <summary>
		/// This is the only asynchronous sender, and it is tied to a scheduleId.
		/// </summary>
		Task SendMessageWithAttachedReportAndNotificationGroup(int scheduleId, UserInfo user, string mailTemplate, string emailTo, List<Attachment> attachments);
		/// <summary>
		/// A plain-text message with no style sheet or footer (the report tasks' error notices).
		/// </summary>
		int SendMessage(string from, string to, string subject, string body);
	}

	/// <summary>
	/// Values are set explicitly, so reordering the members leaves each numeric value unchanged.
	/// </summary>
	public enum SystemSettingsEmailType
	{
		Smtp = 0,
		OAuth = 1,
		SendGrid = 2,
		EntraAppRegistration = 3
	}
}
