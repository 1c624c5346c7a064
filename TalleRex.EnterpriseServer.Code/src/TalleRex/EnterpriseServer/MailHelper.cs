/*
 * Builds and sends email over SMTP for the enterprise server. Template-driven callers enter
 * through SendMessageBasedOnTemplate or SendMessageWithAttachedReport. These load a per-user mail
 * template, fill in its placeholders and hand off to the full SendMessage; the shorter SendMessage
 * overloads only supply defaults for that same method. The full overload inlines CSS into HTML
 * bodies through ParseMailBody, reads server, port, credentials and SSL from the stored
 * SmtpSettings, optionally swaps attachments for sensitivity-labelled copies made by Protect, and
 * sends with one retry. Outcomes are integers: 0 for success and negative codes for SMTP failures.
 */
using AngleSharp.Dom;
using AngleSharp.Dom.Html;
using AngleSharp.Parser.Html;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Backup;
using TalleRex.EnterpriseServer.Base.PackageTemplates;
using TalleRex.EnterpriseServer.Base.Web;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AipLabel.Get;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.Providers.ResultObjects;
using TalleRex.Providers.Common;
using TalleRex.Providers.DatabaseServers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnline.Arm;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Schema;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.Providers;
using System.Threading;
using System.Security.Authentication;
using RestSharp.Extensions;

namespace TalleRex.EnterpriseServer
{
	public class MailHelper
	{
		/// <summary>
		/// Convenience form with no BCC and normal priority; it returns the same result codes as
		/// the full SendMessage.
		/// </summary>
		public static int SendMessage(string from, string to, string subject, string body, string css, bool isHtml)
		{
			return SendMessage(from, to, null, subject, body, css, MailPriority.Normal, isHtml);
		}

		/// <summary>
		/// Same as the form above, but it also passes a BCC address.
		/// </summary>
		public static int SendMessage(string from, string to, string bcc, string subject, string body, string css, bool isHtml)
		{
			return SendMessage(from, to, bcc, subject, body, css, MailPriority.Normal, isHtml);
		}

        /// <summary>
        /// Plain-text bodies are returned untouched. For HTML, the CSS is placed in a style element
        /// in the parsed document's head, and PreMailer then runs over the serialized page so the
        /// rules end up as inline style attributes.
        /// </summary>
        public static string ParseMailBody(string body, string css, bool isHtml)
        {
            if (!isHtml) return body;

            // Blank or whitespace-only CSS is treated as none, so the style element stays empty
            // and no extra stylesheet reaches PreMailer.
            if (string.IsNullOrWhiteSpace(css))
            {
                css = null;
            }

            var parser = new HtmlParser();


            IHtmlDocument doc = parser.Parse(body);

            var style = doc.CreateElement("style");
            style.SetAttribute("type", "text/css");
            style.TextContent = css;
            doc.Head.AppendChild(style);
            // PreMailer gets the whole serialized document, including the style element appended
            // just above.
            var premailer = new PreMailer.Net.PreMailer(doc.DocumentElement.OuterHtml);
            // Arguments: style elements are kept, no elements are ignored, and the CSS string is
            // supplied as an additional stylesheet.
            var inline = premailer.MoveCssInline(false, null, css);
            return inline.Html;
        }

        /// <summary>
        /// Sends one message and returns 0 on success or a negative code from the status map below.
        /// Attachments are optional. When aipLabelId is non-empty it must be a GUID string, because
        /// it goes to new Guid; each attachment is then replaced by a protected copy for the to and
        /// bcc recipients. The CSS is inlined before any SMTP settings are read.
        /// </summary>
        public static int SendMessage(string from, string to, string bcc, string subject, string body, string css, MailPriority priority, bool isHtml, Attachment[] attachments, string aipLabelId)
		{
            TaskManager.Write($@"Sending email to {to} (from {from})");
			// parse template
			body = ParseMailBody(body, css, isHtml);

			// send message
			SmtpClient smtp = new SmtpClient();

			// SMTP configuration is read on every call, so changes to the stored settings apply to
			// the next message sent.
			SystemSettings settings = SystemController.GetSystemSettingsInternal("SmtpSettings", true);

			smtp.Host = settings["SmtpServer"];
			smtp.Port = settings.GetInt("SmtpPort");

			// Credentials are set only when a user name is configured; otherwise the client keeps
			// its default of no explicit credentials.
			if (!String.IsNullOrEmpty(settings["SmtpUsername"]))
            {
                var @new = new NetworkCredential(settings["SmtpUsername"], settings["SmtpPassword"]);
                smtp.Credentials = @new;
            }
            
			
			// An empty SSL setting leaves EnableSsl at its default; a value Utils.ParseBool cannot
			// read falls back to false.
			if (!String.IsNullOrEmpty(settings["SmtpEnableSsl"]))
				smtp.EnableSsl = Utils.ParseBool(settings["SmtpEnableSsl"], false);

            // create message
            MailMessage message = new MailMessage(from, to);
            message.Body = body;
            message.BodyEncoding = Encoding.UTF8;
            message.IsBodyHtml = isHtml;
            message.Subject = subject;
            message.SubjectEncoding = Encoding.UTF8;
            if (!String.IsNullOrEmpty(bcc))
                message.Bcc.Add(bcc);
            message.Priority = priority;

            if (attachments != null)
            {
                TaskManager.Write($"Attachments: {attachments.Length}, Protect: {!string.IsNullOrEmpty(aipLabelId)}");

                var recipients = (to + ";" + bcc).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Protect is an iterator, so each attachment is labelled inside the foreach below,
                // not at this line.
                var atts = string.IsNullOrEmpty(aipLabelId) ? attachments : Protect(attachments, recipients, new Guid(aipLabelId));
                foreach (var attachment in atts)
                {
                    // Size is logged in whole kilobytes by integer division, so a 1500-byte stream
                    // shows as 1 Kb.
                    TaskManager.Write($"Attachment {attachment.Name}, size: {attachment.ContentStream.Length / 1024} Kb");
                    message.Attachments.Add(attachment);
                }
            }

            
            #region Network issues tollerance
            // Two attempts with a one-second pause between them. Only SmtpException triggers a
            // retry, and the same message object is sent again.
            const int attempts = 2;
            for(int i = 1; i <= attempts; i++)
            {
                try
                {
                    smtp.Send(message);
                    message.Dispose();
                    TaskManager.Write("Email was sent successfully");
                    return 0;
                }
                catch (SmtpException e)
                {
                    // After the first failure a warning is logged and the send is retried; after
                    // the last failure control falls through to map the status code.
                    if (i < attempts)
                    {
                        TaskManager.WriteWarning($"Attempt {i} to send email failed. Error: {e.Message}, {e.InnerException?.Message}. Stack: {e.StackTrace}");
                        Thread.Sleep(1000);
                        continue;
                    }

                    TaskManager.WriteError(e);
                    message.Dispose();
                    // Each listed SmtpStatusCode maps to its own code between -1901 and -1920; any
                    // status not listed maps to -1921.
                    switch (e.StatusCode)
                    {
                        case SmtpStatusCode.CannotVerifyUserWillAttemptDelivery:
                            return -1902;
                        case SmtpStatusCode.GeneralFailure:
                            return -1908;
                        case SmtpStatusCode.ServiceClosingTransmissionChannel:
                            return -1915;
                        case SmtpStatusCode.UserNotLocalWillForward:
                            return -1920;
                        case SmtpStatusCode.BadCommandSequence:
                            return -1901;
                        case SmtpStatusCode.ClientNotPermitted:
                            return -1903;
                        case SmtpStatusCode.CommandNotImplemented:
                            return -1904;
                        case SmtpStatusCode.CommandParameterNotImplemented:
                            return -1905;
                        case SmtpStatusCode.CommandUnrecognized:
                            return -1906;
                        case SmtpStatusCode.ExceededStorageAllocation:
                            return -1907;
                        case SmtpStatusCode.InsufficientStorage:
                            return -1909;
                        case SmtpStatusCode.LocalErrorInProcessing:
                            return -1910;
                        case SmtpStatusCode.MailboxBusy:
                            return -1911;
                        case SmtpStatusCode.MailboxNameNotAllowed:
                            return -1912;
                        case SmtpStatusCode.MailboxUnavailable:
                            return -1913;
                        case SmtpStatusCode.MustIssueStartTlsFirst:
                            return -1914;
                        case SmtpStatusCode.ServiceNotAvailable:
                            return -1916;
                        case SmtpStatusCode.SyntaxError:
                            return -1917;
                        case SmtpStatusCode.TransactionFailed:
                            return -1918;
                        case SmtpStatusCode.UserNotLocalTryAlternatePath:
                            return -1919;
                        default:
                            return -1921;
                    }
                }    
            }
            #endregion
 
			return -1;
		}

        /// <summary>
        /// Yields the attachments to send, either unchanged or as labelled, protected copies. The
        /// Microsoft Online service id comes from the Azure policy of the current effective user,
        /// falling back to the first available service. If neither gives a non-zero id, protection
        /// is skipped with a warning and the originals are yielded. Because this is an iterator,
        /// none of it runs until the caller enumerates the result.
        /// </summary>
        public static IEnumerable<Attachment> Protect(Attachment[] attachments, string[] recipients,  Guid labelId)
        {
            var serviceId = AzurePolicyParameters.Inst(SecurityContext.User.EffectiveUserId).MsolServiceForAip;
            if (serviceId == 0)
            {
                TaskManager.Write("Microsoft Online Service is not defined in policy. First available Msol service will be used.");
                serviceId = MicrosoftOnlineServiceUtils.GetFirstMsolServiceId(SecurityContext.User.EffectiveUserId);
            }

            if (serviceId == 0)
            {
                TaskManager.WriteWarning($"Microsoft Online service is not found. Protection was disabled.");
                foreach (var attachment in attachments)
                {
                    yield return attachment;
                }
            }
            else
            {
                var mos = MicrosoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, 0);

                // Every recipient gets the same single DOCEDIT permission.
                var customPermissions = new CustomPermissions
                {
                    Permissions = new[] { Permission.DOCEDIT },
                    Users = recipients
                };
                
                foreach (var attachment in attachments)
                {
                    // Rewinds the stream so the full content is read even if the stream was read
                    // or written earlier.
                    attachment.ContentStream.Seek(0, SeekOrigin.Begin);
                    var data = attachment.ContentStream.ReadAsBytes();

                    var encrypted = mos.AddAipLabelAndProtectDocument(data, labelId,
                        customPermissions, Path.GetExtension(attachment.Name));

                    // Aggregate builds ";a;b" from the empty seed, and TrimStart drops the leading
                    // separator to give "a;b".
                    TaskManager.Write($"Protected. {attachment.Name}, {attachment.ContentType.MediaType} for {recipients.Aggregate("", (s, s1) => s + ";" + s1).TrimStart(';')}");

                    // The new attachment keeps the original name and media type but wraps the
                    // protected bytes; the original attachment is not yielded.
                    var protectedAttachment = new Attachment(new MemoryStream(encrypted), attachment.Name, attachment.ContentType.MediaType);
                    yield return protectedAttachment;
                }
            }
        }

        /// <summary>
        /// Same as the full overload with no attachments and no label, so the attachment block is
        /// skipped.
        /// </summary>
        public static int SendMessage(string from, string to, string bcc, string subject, string body, string css, MailPriority priority, bool isHtml)
        {
            return SendMessage(from, to, bcc, subject, body, css, priority, isHtml, null, null);
        }


        /// <summary>
        /// Adds a spreadsheet attachment only when there is data; null or empty arrays are ignored.
        /// The MemoryStream is handed to the Attachment and is not disposed here.
        /// </summary>
        public static void AddExcelAttachment(List<Attachment> attachments, string fileName, byte[] fileData)
        {
            if (fileData != null && fileData.Length > 0)
            {
                var ms = new MemoryStream(fileData);
                attachments.Add(new Attachment(ms, fileName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"));
            }
        }

        /// <summary>
        /// Loads the named mail template for the user and picks the HTML or text body from the
        /// user's HtmlMail flag. When a hashtable is given, placeholders in both body and subject
        /// are evaluated. The template's CC value is passed as the BCC argument of SendMessage.
        /// SMTP failures come back as a non-zero code and are only logged; nothing is returned to
        /// the caller.
        /// </summary>
        public static void SendMessageWithAttachedReport(UserInfo user, string mailTemplate, string emailTo, List<Attachment> attachments, TemplateHashtable templateHashtable = null)
        {
            TaskManager.Write("SendMessage");

            MailTemplateItem template = UserController.GetMailTemplate(user.UserId, mailTemplate);

            var emailFrom = template.From;
            var emailCC = template.CC;
            var subject = template.Subject;
            var isHTML = user.HtmlMail;
            var body = isHTML ? template.HtmlBody : template.TextBody;

            if (templateHashtable != null)
            {
                body = PackageController.EvaluateTemplate(body, templateHashtable);
                subject = PackageController.EvaluateTemplate(subject, templateHashtable);
            }

            TaskManager.WriteParameter("from", emailFrom);
            TaskManager.WriteParameter("email", emailTo);
            TaskManager.WriteParameter("subject", subject);
            TaskManager.WriteParameter("body", body);

            // The user's global mail CSS is inlined into the body. A null attachment list stays
            // null, so no attachment handling runs.
            var result = SendMessage(emailFrom, emailTo, emailCC, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), MailPriority.Normal, isHTML, attachments?.ToArray(), template.AipLabelId);
            if (result == 0)
            {
                TaskManager.Write("SendMessage OK");
            }
            else
            {
                TaskManager.WriteError("SendMessage error ", "error code", result.ToString());
            }

            TaskManager.WriteParameter("SendMessage Result", result);
            TaskManager.Write("End SendMessage");
        }


        /// <summary>
        /// Sends template mail without attachments, with the same placeholder handling as the
        /// method above.
        /// </summary>
        public static void SendMessageBasedOnTemplate(UserInfo user, string mailTemplate, string emailTo, TemplateHashtable templateHashtable = null)
        {
            SendMessageWithAttachedReport(user, mailTemplate, emailTo, null, templateHashtable);
        }

    }
}
