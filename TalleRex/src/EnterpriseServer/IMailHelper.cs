/*
 * Declares email sending: several SendMessage overloads of growing detail, body parsing with CSS,
 * attachment protection, adding Excel attachments, and template-based sending for a user.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Common.MailTemplate;

namespace TalleRex.EnterpriseServer
{
    public interface IMailHelper
    {
        /// <summary>
        /// The overloads add, in turn, a bcc, then a MailPriority, then attachments and a label id.
        /// Each one has the same from, to, subject, body, css and isHtml arguments.
        /// </summary>
        int SendMessage(string from, string to, string subject, string body, string css, bool isHtml);
        int SendMessage(string from, string to, string bcc, string subject, string body, string css, bool isHtml);
        string ParseMailBody(string body, string css, bool isHtml);
        /// <summary>
        /// The label id is a string here, while Protect takes a Guid. Callers going from one to the
        /// other need a conversion.
        /// </summary>
        int SendMessage(string from, string to, string bcc, string subject, string body, string css, MailPriority priority, bool isHtml, Attachment[] attachments, string aipLabelId);
        IEnumerable<Attachment> Protect(Attachment[] attachments, string[] recipients, Guid labelId);
        int SendMessage(string from, string to, string bcc, string subject, string body, string css, MailPriority priority, bool isHtml);
        /// <summary>
        /// Appends to the caller's list instead of returning a new one.
        /// </summary>
        void AddExcelAttachment(List<Attachment> attachments, string fileName, byte[] fileData);
        void SendMessageWithAttachedReport(UserInfo user, string mailTemplate, string emailTo, List<Attachment> attachments, TemplateHashtable templateHashtable = null);
        /// <summary>
        /// The template hashtable defaults to null, so callers may omit it. The same holds for
        /// SendMessageWithAttachedReport.
        /// </summary>
        void SendMessageBasedOnTemplate(UserInfo user, string mailTemplate, string emailTo, TemplateHashtable templateHashtable = null);
    }
}
