/*
 * Builds and sends e-mail over SMTP, logging each step through the task manager. Every SendMessage
 * overload funnels into the ten-argument version. That version inlines CSS into HTML bodies via
 * ParseMailBody and reads SMTP settings from system settings. It can pass attachments through
 * Protect to apply an Azure Information Protection label, and it tries the send twice before
 * mapping the SMTP status to a negative result code. Template-based sending loads the user's mail
 * template, fills in placeholders and hands the result to that same path. Dependencies are held as
 * Lazy values, so each service is resolved only on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading;
using RestSharp.Extensions;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.CoreTemplates;
using AngleSharp.Html.Parser;
using AngleSharp;
using PreMailer.Net;
using AngleSharp.Html.Dom;
using AngleSharp.Dom;

namespace TalleRex.EnterpriseServer
{
    public class MailHelper : IMailHelper
    {
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;
        private readonly Lazy<IPackageController> _packageController;

        /// <summary>
        /// Only stores the Lazy wrappers; none of the services is created here.
        /// </summary>
        public MailHelper(Lazy<ISystemController> systemController, Lazy<ITaskManager> taskManager,
            Lazy<IUserController> userController, Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Lazy<SecurityContext> securityContext, Lazy<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils, 
            Lazy<IPackageController> packageController)
        {
            _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
            _securityContext = securityContext;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _userController = userController;
            _systemController = systemController;
            _taskManager = taskManager;

            _packageController = packageController;
        }

        /// <summary>
        /// Sends message
        /// </summary>
        /// <param name="from">From</param>
        /// <param name="to">To</param>
        /// <param name="subject">Subject</param>
        /// <param name="body">Body</param>
        /// <param name="css">CSS (must fit classes and/or ids in body)</param>
        /// <param name="isHtml">Is HTML body</param>
        public int SendMessage(string from, string to, string subject, string body, string css, bool isHtml)
        {
            // Convenience overload with no BCC, normal priority, no attachments and no protection
            // label.
            return SendMessage(from, to, null, subject, body, css, MailPriority.Normal, isHtml);
        }
        public int SendMessage(string from, string to, string bcc, string subject, string body, string css, bool isHtml)
        {
            return SendMessage(from, to, bcc, subject, body, css, MailPriority.Normal, isHtml);
        }
        /// <summary>
        /// Turns an HTML body with a separate stylesheet into HTML whose rules are copied into
        /// inline style attributes.
        /// </summary>
        public string ParseMailBody(string body, string css, bool isHtml)
        {
            // Plain-text bodies are returned unchanged and css is ignored.
            if (!isHtml)
                return body;

            // Whitespace-only CSS is treated as no CSS, so both the style element and PreMailer
            // receive null.
            if (string.IsNullOrWhiteSpace(css))
                css = null;

            // Parse HTML
            var p = new HtmlParser();
            IHtmlDocument d = p.ParseDocument(body);
            // The stylesheet is added as a style element in the head, so it becomes part of the
            // document before inlining.
            IElement style = d.CreateElement("style");
            style.SetAttribute("type", "text/css");
            style.TextContent = css;
            d.Head.AppendChild(style);
            // PreMailer receives the serialized whole document, including the added style block,
            // and MoveCssInline writes matching rules onto the elements.
            var premailer = new PreMailer.Net.PreMailer(d.DocumentElement.OuterHtml);
            var parsed = premailer.MoveCssInline(css: css);

            // Only the rewritten HTML is returned; anything else in PreMailer's result is dropped.
            return parsed.Html;
        }

        /// <summary>
        /// Full send path: returns 0 on success, or a code from -1901 to -1921 when the last
        /// attempt ends in an SmtpException.
        /// </summary>
        public int SendMessage(
            string from,
            string to,
            string bcc,
            string subject,
            string body,
            string css,
            MailPriority priority,
            bool isHtml,
            Attachment[] attachments,
            string aipLabelId)
        {
            _taskManager.Value.Write("Sending email to " + to + " (from " + from + ")");
            // The body is rewritten before the message is built, so the inlined HTML is what gets
            // sent.
            body = ParseMailBody(body, css, isHtml);
            SmtpClient mailClient = new SmtpClient();
            // SMTP settings
            SystemSettings settings = _systemController.Value.GetSystemSettingsInternal("SmtpSettings", true);
            mailClient.Host = settings["SmtpServer"];
            mailClient.Port = settings.GetInt("SmtpPort");
            // Credentials are assigned only when a username is configured; otherwise none are set
            // on the client.
            if (!string.IsNullOrEmpty(settings["SmtpUsername"]))
                mailClient.Credentials = new NetworkCredential(settings["SmtpUsername"], settings["SmtpPassword"]);
            // SSL is changed only when the setting is present, with false passed to ParseBool as
            // its fallback.
            if (!string.IsNullOrEmpty(settings["SmtpEnableSsl"]))
                mailClient.EnableSsl = Utils.ParseBool(settings["SmtpEnableSsl"], false);

            // create message
            MailMessage message = new MailMessage(from, to)
            {
                Body = body,
                BodyEncoding = Encoding.UTF8,
                IsBodyHtml = isHtml,
                Subject = subject,
                SubjectEncoding = Encoding.UTF8
            };

            // A null or empty BCC adds no blind-copy recipient.
            if (!string.IsNullOrEmpty(bcc))
                message.Bcc.Add(bcc);

            message.Priority = priority;
            // A null attachment array skips both logging and protection.
            if (attachments != null)
            {
                _taskManager.Value.Write($"Attachments: {attachments.Length}, Protect: {!string.IsNullOrEmpty(aipLabelId)}");
                var recipients = (to + ";" + bcc).Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Guid.Parse runs eagerly and throws FormatException for a malformed label id
                // before anything is sent. Protect is an iterator, so its work runs while the loop
                // below enumerates it.
                var attachmentsToSend = string.IsNullOrEmpty(aipLabelId) ? attachments : this.Protect(attachments, recipients, Guid.Parse(aipLabelId));
                foreach (var attachment in attachmentsToSend)
                {
                    // Integer division truncates the size, so a 1500-byte attachment is logged as
                    // 1 Kb.
                    _taskManager.Value.Write($"Attachment {attachment.Name}, size: {attachment.ContentStream.Length / 1024} Kb");
                    message.Attachments.Add(attachment);
                }
            }

            // Two attempts in total: the first failure is retried once.
            int attempts = 2;

            // send email with retries
            for (int i = 1; i <= attempts; i++)
            {
                // Only SmtpException is caught; other exceptions leave the method and the message
                // is not disposed here.
                try
                {
                    // send message
                    mailClient.Send(message);
                    // Disposing the message also disposes its attachments and their streams.
                    message.Dispose();

                    _taskManager.Value.Write("Email was sent successfully");
                    return 0;
                }
                catch (SmtpException ex)
                {
                    SmtpStatusCode code = ex.StatusCode;
                    // A failure that is not on the last attempt is logged as a warning. The same
                    // message is then retried after a one-second pause.
                    if (i < attempts)
                    {
                        _taskManager.Value.WriteWarning(string.Format("Attempt {0} to send email failed. Error: {1}, {2}. Stack: {3}", i,
                            ex.Message, ex.InnerException?.Message, ex.StackTrace));
                        Thread.Sleep(1000);
                        continue;
                    }

                    // On the final failure the error is logged, the message is disposed and the
                    // status is mapped to a result code.
                    _taskManager.Value.WriteError(ex);
                    message.Dispose();
                    // Each listed SmtpStatusCode has its own code from -1901 to -1920. Any other
                    // status falls to -1921.
                    switch (code)
                    {
                        case SmtpStatusCode.BadCommandSequence:
                            return -1901;
                        case SmtpStatusCode.CannotVerifyUserWillAttemptDelivery:
                            return -1902;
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
                        case SmtpStatusCode.GeneralFailure:
                            return -1908;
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
                        case SmtpStatusCode.ServiceClosingTransmissionChannel:
                            return -1915;
                        case SmtpStatusCode.ServiceNotAvailable:
                            return -1916;
                        case SmtpStatusCode.SyntaxError:
                            return -1917;
                        case SmtpStatusCode.TransactionFailed:
                            return -1918;
                        case SmtpStatusCode.UserNotLocalTryAlternatePath:
                            return -1919;
                        case SmtpStatusCode.UserNotLocalWillForward:
                            return -1920;
                        default:
                            return -1921;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Lazy iterator yielding the attachments to send: the originals when no online service is
        /// found, otherwise protected copies.
        /// </summary>
        public IEnumerable<Attachment> Protect(Attachment[] attachments, string[] recipients, Guid labelId)
        {
            // The service comes from the policy parameters of the effective user; 0 means none is
            // configured there.
            var serviceId = AzurePolicyParameters
                .Inst(this._securityContext.Value.User.EffectiveUserId, this._userController.Value).MsolServiceForAip;
            if (serviceId == 0)
            {
                this._taskManager.Value.Write("Microsoft Online Service is not defined in policy. First available Msol service will be used." );
                // Falls back to the user's first available service, which may also be 0.
                serviceId = this._microsoftOnlineServiceUtils.Value.GetFirstMsolServiceId(this._securityContext.Value.User.EffectiveUserId);
            }

            // With no service at all, the original attachments pass through unprotected.
            if (serviceId == 0)
            {
                foreach (var attachment in attachments)
                {
                    yield return attachment;
                }

                yield break;
            }

            var mos = this._microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(serviceId, 0);
            // Every recipient gets View permission only.
            var permissions = new CustomPermissions()
            {
                Permissions = new[] { Permission.View },
                Users = recipients
            };

            foreach (var attch in attachments)
            {
                // Rewinds the stream so the whole attachment is read, whatever position earlier
                // reads left it at.
                attch.ContentStream.Seek(0, SeekOrigin.Begin);
                var content = attch.ContentStream.ReadAsBytes();
                // The label, permissions and the extension taken from the attachment name are
                // passed with the raw bytes.
                var newContent = mos.AddAipLabelAndProtectDocument(content, labelId, permissions, Path.GetExtension(attch.Name));
                // Aggregate yields ";a;b" for recipients a and b, and TrimStart turns that into
                // "a;b".
                this._taskManager.Value.Write($"Protected. {attch.Name}, {attch.ContentType.MediaType} for {recipients.Aggregate("", (s, s1) => s + ";" + s1).TrimStart(';')}");
                // A new attachment wraps the protected bytes with the original name and media
                // type; the original attachment is not yielded.
                yield return new Attachment(new MemoryStream(newContent), attch.Name, attch.ContentType.MediaType);
            }
        }

        /// <summary>
        /// Overload without attachments or label, which skips the protection step.
        /// </summary>
        public int SendMessage(
            string from,
            string to,
            string bcc,
            string subject,
            string body,
            string css,
            MailPriority priority,
            bool isHtml)
        {
            return this.SendMessage(from, to, bcc, subject, body, css, priority, isHtml, null, null);
        }

        /// <summary>
        /// Appends the bytes as an .xlsx attachment to the caller's list.
        /// </summary>
        public void AddExcelAttachment(List<Attachment> attachments, string fileName, byte[] fileData)
        {
            // Null or empty data adds nothing.
            if (fileData == null || fileData.Length <= 0)
                return;

            MemoryStream stream = new MemoryStream(fileData);
            // The stream is owned by the attachment and is disposed when the message that carries
            // it is disposed.
            attachments.Add(new Attachment(stream, fileName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"));
        }

        /// <summary>
        /// Sends mail built from a named template for the user, with optional attachments and
        /// placeholder values.
        /// </summary>
        public void SendMessageWithAttachedReport(UserInfo user, string mailTemplate, string emailTo, List<Attachment> attachments, EnterpriseServer.Common.MailTemplate.TemplateHashtable templateHashtable = null)
        {
            _taskManager.Value.Write("SendMessage");

            MailTemplate.MailTemplateItem templateItem = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

            string from = templateItem.From;
            string cc = templateItem.CC;
            string subject = templateItem.Subject;
            // The user's HTML-mail preference decides both which template body is used and how it
            // is sent.
            bool isHtml = user.HtmlMail;
            string body = isHtml ? templateItem.HtmlBody : templateItem.TextBody;

            // Placeholders in body and subject are evaluated only when a hashtable is supplied;
            // otherwise the template text is sent as stored.
            if (templateHashtable != null)
            {
                body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
                subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
            }

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("email", emailTo);
            _taskManager.Value.WriteParameter("subject", subject);
            _taskManager.Value.WriteParameter("body", body);                        

            // The template's CC value goes into the bcc argument, so those recipients get blind
            // copies and are also granted view rights. The CSS comes from the user's global mail
            // settings and the label from the template.
            int result = SendMessage(from, emailTo, cc, subject, body,
                    _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                    MailPriority.Normal, isHtml, attachments?.ToArray(), templateItem.AipLabelId);

            // A failure code is only logged; no exception is raised to the caller.
            if (result == 0)
                _taskManager.Value.Write("SendMessage OK");
            else
                _taskManager.Value.WriteError("SendMessage error ", "error code", result.ToString());

            _taskManager.Value.WriteParameter("SendMessage Result", result);

            _taskManager.Value.Write("End SendMessage");
        }

        /// <summary>
        /// The same template path with no attachments.
        /// </summary>
        public void SendMessageBasedOnTemplate(UserInfo user, string mailTemplate, string emailTo, EnterpriseServer.Common.MailTemplate.TemplateHashtable templateHashtable = null)
        {
            this.SendMessageWithAttachedReport(user, mailTemplate, emailTo, null, templateHashtable);            
        }
    }
}
