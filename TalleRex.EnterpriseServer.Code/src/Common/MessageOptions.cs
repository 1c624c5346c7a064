using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// One message as MailHelper.SendMessage hands it to its senders (SMTP, Microsoft Graph, SendGrid): the addresses as
/// given (comma- or semicolon-separated lists), the body already wrapped, and the SMTP settings it was sent under.
/// </summary>
internal class MessageOptions
{
    public string From { get; set; }
    public string To { get; set; }
    public string Cc { get; set; }
    public string Bcc { get; set; }
    public string Subject { get; set; }
    public string Body { get; set; }
    public bool IsHtml { get; set; }
    public MailPriority Priority { get; set; }
    public Attachment[] Attachments { get; set; }
    public string AipProtect { get; set; }
    public SystemSettings SmtpSettings { get; set; }
}
