/*
 * Builds email messages and sends them through one of four transports picked from the
 * "SmtpSettings" system settings: System.Net SMTP, MailKit SMTP with an app-only OAuth token, the
 * SendGrid API, or Microsoft Graph. Every public send path ends in the full SendMessage overload.
 * That overload renders the body (footer token substitution, plus CSS inlining for HTML), waits
 * for room on a process-wide in-flight counter, and hands a MessageOptions to the builder for the
 * chosen transport. Attachments always pass through ProtectedAttachments, which may swap them for
 * AIP-protected copies before any transport sees them. Template-based methods load a user's mail
 * template, evaluate placeholders and delegate; results are 0 for success and a negative code for
 * failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using MailKit.Security;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureInformationProtection;
using MimeKit;
using MimeKit.Text;
using PreMailer.Net;
using SendGrid.Helpers.Mail;
using Attachment = System.Net.Mail.Attachment;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// Instances keep no per-message state; the only shared state is the static in-flight counter,
/// which all instances in the process use together to throttle concurrent SMTP sends.
/// </summary>
public class MailHelper : IMailHelper
{
    /// <summary>
    /// Deferred dependencies are reached through .Value at each use; the AIP controller is needed
    /// only when attachments are actually protected.
    /// </summary>
    private readonly Defer<IAzureInformationProtectionController> _azureInformationProtectionController;
    private readonly Defer<IPackageController> _packageController;
    private readonly SecurityContext _securityContext;
    private readonly Defer<ISystemController> _systemController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;
    /// <summary>
    /// Supplies the app client secret for both the Graph and the MailKit OAuth paths.
    /// </summary>
    private readonly ISmtpSettingsController _smtpSettingsController;
    /// <summary>
    /// Passed to OAuth2Utils when a token is requested for MailKit authentication.
    /// </summary>
    private readonly IHttpClientFactory _httpClientFactory;

    // Global static counter to track SMTP threads among class methods
    private static int _threadsCounter;
    
    /// <summary>
    /// Placeholder that template bodies may contain; ParseMailBody replaces it case-insensitively
    /// with the HTML or text footer, or removes it when no footer is given.
    /// </summary>
    private const string GlobalFooterToken = "#GlobalFooter#";

    public MailHelper(
        Defer<ISystemController> systemController,
        ITaskManager taskManager,
        Defer<IUserController> userController,
        SecurityContext securityContext,
        Defer<IPackageController> packageController,
        Defer<IAzureInformationProtectionController> azureInformationProtectionController,
        ISmtpSettingsController smtpSettingsController,
        IHttpClientFactory httpClientFactory,
        Defer<INotificationGroupProcessor> notificationGroupProcessor)
    {
        _securityContext = securityContext;
        _userController = userController;
        _systemController = systemController;
        _taskManager = taskManager;
        _packageController = packageController;
        _azureInformationProtectionController = azureInformationProtectionController;
        _smtpSettingsController = smtpSettingsController;
        _httpClientFactory = httpClientFactory;
        _notificationGroupProcessor = notificationGroupProcessor;
    }

    /// <summary>
    ///     Sends Message
    /// </summary>
    public int SendMessage(string from, string to, string subject, string body, string css,
        bool isHtml, string htmlFooter = null, string textFooter = null)
    {
        // Delegates with no CC, normal priority, no attachments and no AIP label.
        return SendMessage(from, to, null, subject, body, css, MailPriority.Normal, isHtml, null, null, htmlFooter, textFooter);
    }

    /// <summary>
    ///     Sends Message
    /// </summary>
    public int SendMessage(string from, string to, string cc, string subject, string body, string css,
        bool isHtml, string htmlFooter = null, string textFooter = null)
    {
        // Same as the overload above, but keeps the CC list.
        return SendMessage(from, to, cc, subject, body, css, MailPriority.Normal, isHtml, null, null, htmlFooter, textFooter);
    }

    /// <summary>
    /// Returns the body ready to send: footer token replaced, and for HTML, CSS inlined and a
    /// doctype ensured. Plain-text bodies skip all HTML work, so css is ignored for them.
    /// </summary>
    public string ParseMailBody(string body, string css, bool isHtml, string htmlFooter = null, string textFooter = null)
    {
        // Example: an HTML body "Hi #globalfooter#" with htmlFooter "Thanks" becomes "Hi "
        // followed by the footer wrapped in a div with class email-global-footer; every occurrence
        // of the token is replaced.
        if (!string.IsNullOrWhiteSpace(body) && body.Contains(GlobalFooterToken, StringComparison.OrdinalIgnoreCase))
        {
            if (isHtml)
            {
                // A null or blank HTML footer gives an empty string, so the token is removed
                // rather than left in the mail.
                var footer = string.IsNullOrWhiteSpace(htmlFooter)
                    ? string.Empty
                    : "<div class=\"email-global-footer\">" + htmlFooter + "</div>";
                body = body.Replace(GlobalFooterToken, footer, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                // The text footer is inserted as-is, without a wrapper; a null footer removes the
                // token.
                body = body.Replace(GlobalFooterToken, textFooter ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            }
        }
        
        // Plain text returns here, after footer substitution only.
        if (!isHtml)
        {
            return body;
        }
        
        // Blank CSS is treated as none, so no empty style element is added.
        if (string.IsNullOrWhiteSpace(css))
        {
            css = null;
        }
        
        // The HTML5 parser always builds html, head and body elements, even for a fragment; the
        // null-forgiving access to Head below relies on that.
        var parser = new HtmlParser();
        IHtmlDocument doc = parser.ParseDocument(body);
        // Stamps lang and xmlns on the root element before the HTML is serialized.
        FixHtmlTagAttributes(doc.DocumentElement);
        
        // for backward compatibility
        if (css != null)
        {
            // The extra style element is appended last in head, so its rules come after any styles
            // the template already contains when PreMailer resolves them.
            AngleSharp.Dom.IElement tag = doc.CreateElement("style");
            tag.SetAttribute("type", "text/css");
            tag.TextContent = css;
            
            doc.Head!.AppendChild(tag);
        }

        // PreMailer takes the root element's outer HTML and rewrites the style rules into inline
        // style attributes.
        var preMailer = new PreMailer.Net.PreMailer(doc.DocumentElement.OuterHtml);
        
        // this must return valid result, since we have some css on mail page
        var html = preMailer.MoveCssInline().Html;
        
        // OuterHtml of the root element carries no doctype, so one is added back here.
        return AddDocType(html);
    }

    /// <summary>
    /// Sets lang from the process-wide default thread culture, not from the calling thread's
    /// culture; when no default is set, "en" is used. Existing lang and xmlns values are
    /// overwritten.
    /// </summary>
    public static void FixHtmlTagAttributes(AngleSharp.Dom.IElement document)
    {
        var lang = CultureInfo.DefaultThreadCurrentCulture != null
            ? CultureInfo.DefaultThreadCurrentCulture.TwoLetterISOLanguageName
            : "en";

        document.SetAttribute("lang", lang);
        document.SetAttribute("xmlns", "http://www.w3.org/1999/xhtml");
    }

    /// <summary>
    /// The check is case-insensitive and matches anywhere in the text, so an existing doctype of
    /// any casing prevents a second one.
    /// </summary>
    private static string AddDocType(string document)
    {
        if (!document.Contains("<!DOCTYPE", StringComparison.InvariantCultureIgnoreCase))
        {
            document = @"<!DOCTYPE html>" + "\n" + document;
        }

        return document;
    }

    /// <summary>
    ///     Implements the message sending logic
    /// </summary>
    public int SendMessage(string from, string to, string cc, string subject, string body, string css,
        MailPriority priority, bool isHtml, Attachment[] attachments, string aipProtect,
        string htmlFooter = null, string textFooter = null)
    {
        // Same as the full overload with no BCC.
        return SendMessage(from, to, cc, null, subject, body, css, priority, isHtml, attachments, aipProtect, htmlFooter, textFooter);
    }
    /// <summary>
    /// Central send path. It renders the body, reads SMTP settings, throttles on the shared counter
    /// and dispatches by transport type. Returns 0 on success; failures come back as negative
    /// codes, and some, such as a missing SendGrid key or an unknown transport type, are thrown
    /// instead.
    /// </summary>
    public int SendMessage(string from, string to, string cc, string bcc, string subject, string body, string css,
        MailPriority priority, bool isHtml, Attachment[] attachments, string aipProtect,
        string htmlFooter = null, string textFooter = null)
    {
        // Logs before any work, so the attempt is recorded even when rendering or settings lookup
        // throws.
        _taskManager.Write($@"Sending email to {to} (from {from})");

        // Rendering happens before transport selection, so every transport receives the same final
        // body.
        body = ParseMailBody(body, css, isHtml, htmlFooter, textFooter);

        // Gets the SMTP settings
        SystemSettings systemSettings = _systemController.Value.GetSystemSettingsInternal("SmtpSettings", true);

        // A missing or non-numeric SmtpMaxConnections falls back to 10; parsing is
        // culture-invariant.
        if (!int.TryParse(systemSettings["SmtpMaxConnections"],
                CultureInfo.InvariantCulture, out int maxThreads))
        {
            maxThreads = 10;
        }

        // Wait if it is necessary
        int waitsCounter = 0;
        // Blocks the calling thread in one-second steps while the shared counter exceeds the
        // limit, for at most 30 waits. With a limit of 10, a call goes ahead at once while 10 or
        // fewer sends are in flight. The counter is only read here; each send increments it when
        // its attempt starts.
        while (_threadsCounter > maxThreads && waitsCounter < 30)
        {
            waitsCounter++;
            _taskManager.Write("Waiting " + waitsCounter.ToString() +
                $" second for an available SMTP thread. Occupied {_threadsCounter} of {maxThreads}"
            );

            Thread.Sleep(1000);

            // The warning is written on the 30th wait; the loop then ends and the send goes ahead
            // regardless of load.
            if (waitsCounter >= 30)
            {
                _taskManager.WriteWarning(
                    "Couldn't wait for a free SMTP thread for " + 30 + " seconds. " +
                    "Will try to send anyway.");
            }
        }

        // Addresses are trimmed here; null stays null. The settings travel along so the builders
        // can fall back to the configured mailbox address when From is empty.
        var options = new MessageOptions
        {
            From = from?.Trim(),
            To = to?.Trim(),
            Cc = cc?.Trim(),
            Bcc = bcc?.Trim(),
            Subject = subject,
            Body = body,
            IsHtml = isHtml,
            Priority = priority,
            Attachments = attachments,
            AipProtect = aipProtect,
            SmtpSettings = systemSettings,
        };

        // The older boolean SmtpOAuthEnabled setting supplies the default transport: true maps to
        // OAuth, false or missing to plain SMTP. bool.Parse throws if the stored text is not a
        // boolean.
        var prevValueBool = bool.Parse(systemSettings[SystemSettings.SmtpOAuthEnabled] ?? bool.FalseString);
        SystemSettingsEmailType prevValue = prevValueBool ? SystemSettingsEmailType.OAuth : SystemSettingsEmailType.Smtp;
        // An explicit SmtpEmailSettingsType value takes precedence over the default derived from
        // the older flag.
        SystemSettingsEmailType smtpEmailSetting = systemSettings.GetValueOrDefault(SystemSettings.SmtpEmailSettingsType, prevValue);
        
        switch (smtpEmailSetting)
        {
            // The MailKit client comes back already connected and, when the server offers an OAuth
            // mechanism, authenticated; both objects are disposed at the end of the block.
            case SystemSettingsEmailType.OAuth:
            {
                using MimeMessage mimeMessage = NewMimeMessage(options);
                using MailKit.Net.Smtp.SmtpClient updatedSmtpClient = NewSmtpClientMailKit(systemSettings);
                int result = SendMessageThread(updatedSmtpClient, mimeMessage);
                // Ends the SMTP session cleanly after a send that returned a result.
                updatedSmtpClient.Disconnect(true);
                return result;
            }
            // System.Net path: settings-driven host, port, credentials and SSL, with SMTP status
            // codes mapped to negative results.
            case SystemSettingsEmailType.Smtp:
            {
                using MailMessage mailMessage = NewMailMessage(options);
                using var smtpClient = NewSmtpClient(systemSettings);
                return SendMessageThread(smtpClient, mailMessage);
            }
            // SendGrid and Graph handle their own errors and return 0 or -1; they do not use the
            // shared counter.
            case SystemSettingsEmailType.SendGrid:
                return SendSendGridMessage(systemSettings, options);
            case SystemSettingsEmailType.EntraAppRegistration:
                return SendMicrosoftGraphApiMessage(systemSettings, options);
            default:
                // Reached only for an enum value not listed above.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Sends through the Graph sendMail endpoint as the From mailbox, or as the configured mailbox
    /// when From is empty. Misconfiguration or any exception yields -1 instead of throwing.
    /// </summary>
    private int SendMicrosoftGraphApiMessage(SystemSettings settings, MessageOptions messageOptions)
    {
        string tenantId = settings.GetValueOrDefault(SystemSettings.SmtpAppTenantId, string.Empty);
        string appClientId = settings.GetValueOrDefault(SystemSettings.SmtpAppClientId, string.Empty);
        string appClientSecret = _smtpSettingsController.GetAppClientSecret(settings);
        var userId = string.IsNullOrEmpty(messageOptions.From) 
            ? settings[SystemSettings.SmtpMailboxEmailAddress] 
            : messageOptions.From;
        
        // All four values must be present; the check returns before any client is created.
        if (string.IsNullOrWhiteSpace(appClientId)
            || string.IsNullOrWhiteSpace(appClientSecret)
            || string.IsNullOrWhiteSpace(tenantId)
            || string.IsNullOrWhiteSpace(userId))
        {
            _taskManager.WriteError("Microsoft Entra App Registration email settings are not configured correctly.");
            return -1;
        }

        try
        {
            // A new Graph client is built for each message from the app credentials.
            MicrosoftGraphApiClientMail licenses =
                new MicrosoftGraphApiClientMail(appClientId, appClientSecret, tenantId);
            Microsoft.Graph.Models.Message email = new Microsoft.Graph.Models.Message
            {
                Subject = messageOptions.Subject,
                Body = new Microsoft.Graph.Models.ItemBody
                {
                    ContentType = messageOptions.IsHtml ? Microsoft.Graph.Models.BodyType.Html : Microsoft.Graph.Models.BodyType.Text,
                    Content = messageOptions.Body
                },
                ToRecipients = messageOptions.To?.Split(new[] { ';', ',' })
                                   .Where(x => !string.IsNullOrWhiteSpace(x))
                                   .Select(x => new Microsoft.Graph.Models.Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = x.Trim() } })
                                   .ToList()
                               ?? new List<Microsoft.Graph.Models.Recipient>(),
                CcRecipients = string.IsNullOrWhiteSpace(messageOptions.Cc)
                                   ? new List<Microsoft.Graph.Models.Recipient>()
                                   : messageOptions.Cc.Split(new[] { ';', ',' })
                                       .Where(x => !string.IsNullOrWhiteSpace(x))
                                       .Select(x => new Microsoft.Graph.Models.Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = x.Trim() } })
                                       .ToList(),
                BccRecipients = string.IsNullOrWhiteSpace(messageOptions.Bcc)
                                    ? new List<Microsoft.Graph.Models.Recipient>()
                                    : messageOptions.Bcc.Split(new[] { ';', ',' })
                                        .Where(x => !string.IsNullOrWhiteSpace(x))
                                        .Select(x => new Microsoft.Graph.Models.Recipient { EmailAddress = new Microsoft.Graph.Models.EmailAddress { Address = x.Trim() } })
                                        .ToList(),
                Attachments = new List<Microsoft.Graph.Models.Attachment>()
            };

            // Attachments go through ProtectedAttachments first, so Graph receives AIP-protected
            // bytes whenever protection applies.
            if (messageOptions.Attachments != null && messageOptions.Attachments.Length > 0)
            {
                foreach (Attachment attachment in ProtectedAttachments(messageOptions.To, messageOptions.Cc, messageOptions.Bcc, messageOptions.Attachments, messageOptions.AipProtect))
                {
                    using var msAttachmentStream = new MemoryStream();
                    // Copies from the stream's current position into a buffer, because Graph file
                    // attachments carry the content as a byte array.
                    attachment.ContentStream.CopyTo(msAttachmentStream);
                    var bytes = msAttachmentStream.ToArray();

                    email.Attachments.Add(new Microsoft.Graph.Models.FileAttachment
                    {
                        Name = attachment.Name,
                        ContentType = attachment.ContentType?.MediaType,
                        ContentBytes = bytes
                    });
                }
            }

            Microsoft.Graph.Users.Item.SendMail.SendMailPostRequestBody requestBody =
                new Microsoft.Graph.Users.Item.SendMail.SendMailPostRequestBody
                {
                    Message = email
                };

            // Blocks on the async call; a failure comes out as an exception and is caught below.
            licenses.Client.Users[userId].SendMail.PostAsync(requestBody).GetAwaiter().GetResult();

            _taskManager.Write(@"Email was sent successfully via Microsoft Graph API");
            return 0;
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);

            return -1;
        }
    }

    /// <summary>
    /// Sends through the SendGrid API. A missing API key throws outside the try, so it reaches the
    /// caller; transport failures and non-success status codes return -1.
    /// </summary>
    private int SendSendGridMessage(SystemSettings settings, MessageOptions messageOptions)
    {
        string apiKey = settings.GetValueOrDefault(SystemSettings.SmtpSendGridApiKey, string.Empty);

        if(string.IsNullOrWhiteSpace(apiKey))
        {
            throw new ArgumentException("SendGrid api key cannot be null or whitespace.", nameof(apiKey));
        }
        
        // The message, including any protected attachments, is built before the client exists;
        // errors while building it also escape the try below.
        var mail = NewSendGridMessage(messageOptions);

        // Reliability settings allow up to five retries with back-off between zero and thirty
        // seconds, handled inside the SendGrid client.
        var client = new SendGrid.SendGridClient(new SendGrid.SendGridClientOptions
        {
            ApiKey = apiKey,
            ReliabilitySettings = new SendGrid.Helpers.Reliability.ReliabilitySettings(
                5,
                TimeSpan.Zero,
                TimeSpan.FromSeconds(30),
                TimeSpan.Zero
            ),
        });

        try
        {
            // A failing HTTP status does not throw; it is checked below.
            SendGrid.Response response = client.SendEmailAsync(mail).GetAwaiter().GetResult();
            if (response.IsSuccessStatusCode)
            {
                _taskManager.Write(@"Email was sent successfully");
                return 0;
            }
            
            // The :D format writes the status as its numeric value, for example 401.
            _taskManager.WriteError($"Error sending email via SendGrid!. Status Code: '{response.StatusCode:D}'.");

            return -1;
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);

            return -1;
        }
    }

    /// <summary>
    /// Builds a System.Net MailMessage. Any exception disposes the partly built message, and with
    /// it the attachments already added, before rethrowing.
    /// </summary>
    private MailMessage NewMailMessage(MessageOptions options)
    {
        MailMessage? mailMessage = null;
        try
        {
            // System.Net.Mail takes a list separated by commas only, so semicolons become commas.
            mailMessage = new MailMessage(options.From, options.To?.Replace(';', ','));

            mailMessage.Body = options.Body;
            mailMessage.BodyEncoding = Encoding.UTF8;
            mailMessage.IsBodyHtml = options.IsHtml;
            mailMessage.Subject = options.Subject;
            mailMessage.SubjectEncoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(options.Cc))
            {
                // The CC collection accepts a comma-separated list and parses each address.
                mailMessage.CC.Add(options.Cc.Replace(';', ','));
            }

            if (!string.IsNullOrEmpty(options.Bcc))
            {
                mailMessage.Bcc.Add(options.Bcc.Replace(';', ','));
            }

            mailMessage.Priority = options.Priority;
            // A null attachment array skips protection entirely; a non-null array, even an empty
            // one, goes through AddAttachments.
            if (options.Attachments != null)
            {
                AddAttachments(options.To, options.Cc, options.Bcc, options.Attachments, options.AipProtect, mailMessage);
            }

            return mailMessage;
        }
        catch
        {
            mailMessage?.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Builds a SendGrid message. Each display name is the address's local part passed through
    /// FirstCharToUpper; for example, a local part of "reports" gives a name built from "reports".
    /// To must not be null, since it is split unconditionally.
    /// </summary>
    private SendGridMessage NewSendGridMessage(MessageOptions messageOptions)
    {
        var userId = string.IsNullOrEmpty(messageOptions.From) 
            ? messageOptions.SmtpSettings[SystemSettings.SmtpMailboxEmailAddress] 
            : messageOptions.From;
        
        var mail = new SendGridMessage
        {
            From = new EmailAddress(userId, userId.Split('@')[0].FirstCharToUpper()),
            Subject = messageOptions.Subject,
            Headers = new Dictionary<string, string>()
        };
        
        // Both separators are accepted and empty entries are dropped, so "a;;b" yields two
        // recipients.
        string[] recipients = messageOptions.To.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
        
        foreach (string recipient in recipients)
        {
            mail.AddTo(new EmailAddress(recipient, recipient.Split('@')[0].FirstCharToUpper()));
        }
        
        if(messageOptions.IsHtml)
        {
            mail.HtmlContent = messageOptions.Body;
        }
        else
        {
            mail.PlainTextContent = messageOptions.Body;
        }
        
        if(!string.IsNullOrWhiteSpace(messageOptions.Cc))
        {
            string[] ccs = messageOptions.Cc.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string cc in ccs)
            {
                mail.AddCc(new EmailAddress(cc, cc.Split('@')[0].FirstCharToUpper()));
            }
        }

        if (!string.IsNullOrWhiteSpace(messageOptions.Bcc))
        {
            string[] bccs = messageOptions.Bcc.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string bcc in bccs)
            {
                mail.AddBcc(new EmailAddress(bcc, bcc.Split('@')[0].FirstCharToUpper()));
            }
        }
        
        // Maps System.Net priority onto the MimeKit enum; Normal and any other value map to
        // Normal.
        MessagePriority priority = messageOptions.Priority switch
        {
            MailPriority.High => MessagePriority.Urgent,
            MailPriority.Low => MessagePriority.NonUrgent,
            _ => MessagePriority.Normal
        };
        
        // Sent as a custom Priority header carrying the enum name, for example "Urgent" for high
        // priority.
        mail.Headers.Add("Priority", priority.ToString("G"));
        
        // Each attachment, after protection, is read through ReadBytes and sent as Base64 text
        // with its media type.
        if(messageOptions.Attachments is { Length: > 0 })
        {
            foreach (Attachment attachment in ProtectedAttachments(messageOptions.To, messageOptions.Cc, messageOptions.Bcc, messageOptions.Attachments, messageOptions.AipProtect))
            {
                mail.AddAttachment(attachment.Name, 
                    Convert.ToBase64String(attachment.ContentStream.ReadBytes()), 
                    attachment.ContentType?.MediaType);
            }
        }

        return mail;
    }

    /// <summary>
    /// Builds the MimeKit message for the OAuth SMTP path. On any exception the partial message is
    /// disposed and the error rethrown.
    /// </summary>
    private MimeMessage NewMimeMessage(MessageOptions messageOptions)
    {
        MimeMessage? message = null;
        try
        {
            // Falls back to the configured mailbox when From is empty; the sender's display name
            // comes from its local part, as for recipients.
            var userId = string.IsNullOrEmpty(messageOptions.From) 
                ? messageOptions.SmtpSettings[SystemSettings.SmtpMailboxEmailAddress] 
                : messageOptions.From;
            
            var from = new MailboxAddress(userId.Split('@')[0].FirstCharToUpper(), userId);
            message = new MimeMessage { From = { from } };
            // To recipients are split but not trimmed, while CC and BCC below are trimmed and get
            // no display name.
            string[] recipients = messageOptions.To.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string recipient in recipients)
            {
                message.To.Add(new MailboxAddress(recipient.Split('@')[0].FirstCharToUpper(), recipient));
            }

            // The body starts as a single text part; AddAttachments later wraps it in a
            // multipart/mixed container.
            message.Body = messageOptions.IsHtml
                ? new TextPart(TextFormat.Html)
                {
                    Text = messageOptions.Body
                }
                : new TextPart(TextFormat.Plain)
                {
                    Text = messageOptions.Body
                };
            message.Subject = messageOptions.Subject;

            if (!string.IsNullOrEmpty(messageOptions.Cc))
            {
                foreach (string ccAddress in messageOptions.Cc.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    message.Cc.Add(new MailboxAddress("", ccAddress));
                }
            }

            if (!string.IsNullOrEmpty(messageOptions.Bcc))
            {
                foreach (string bccAddress in messageOptions.Bcc.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    message.Bcc.Add(new MailboxAddress("", bccAddress));
                }
            }

            // Must run after Body is set, because AddAttachments puts the current body first in
            // the new multipart.
            if (messageOptions.Attachments != null)
            {
                AddAttachments(messageOptions.To, messageOptions.Cc, messageOptions.Bcc, messageOptions.Attachments, messageOptions.AipProtect, message);
            }

            message.Priority = messageOptions.Priority switch
            {
                MailPriority.High => MessagePriority.Urgent,
                MailPriority.Low => MessagePriority.NonUrgent,
                _ => MessagePriority.Normal
            };

            return message;
        }
        catch
        {
            message?.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Credentials are set only when a username exists. EnableSsl is changed only when the setting
    /// is present, otherwise the SmtpClient default stays; an unparseable value becomes false.
    /// </summary>
    private static SmtpClient NewSmtpClient(SystemSettings settings)
    {
        var smtpClient = new SmtpClient
        {
            Host = settings["SmtpServer"],
            Port = settings.GetInt("SmtpPort")
        };

        if (!string.IsNullOrEmpty(settings["SmtpUsername"]))
        {
            smtpClient.Credentials = new NetworkCredential(settings["SmtpUsername"], settings["SmtpPassword"]);
        }

        if (!string.IsNullOrEmpty(settings["SmtpEnableSsl"]))
        {
            smtpClient.EnableSsl = EsCodeCommonUtils.ParseBool(settings["SmtpEnableSsl"], false);
        }

        return smtpClient;
    }

    /// <summary>
    /// Connects to the fixed Microsoft 365 submission host on port 587 with
    /// SecureSocketOptions.Auto. It authenticates only when the server advertises OAUTHBEARER or
    /// XOAUTH2; otherwise the client is returned connected but unauthenticated.
    /// </summary>
    private MailKit.Net.Smtp.SmtpClient NewSmtpClientMailKit(SystemSettings settings)
    {
        // The secret is resolved before connecting, so a failure here leaves no open connection.
        string appClientSecret = _smtpSettingsController.GetAppClientSecret(settings);
        
        var smtpClient = new MailKit.Net.Smtp.SmtpClient();
        smtpClient.Connect("outlook.office365.com", 587, SecureSocketOptions.Auto);
        if (smtpClient.AuthenticationMechanisms.Contains("OAUTHBEARER") 
            || smtpClient.AuthenticationMechanisms.Contains("XOAUTH2"))
        {
           Authenticate(smtpClient, 
               settings[SystemSettings.SmtpMailboxEmailAddress], 
               settings[SystemSettings.SmtpAppClientId],
               settings[SystemSettings.SmtpAppTenantId],
               appClientSecret);
        }
        return smtpClient;
    }

    /// <summary>
    /// Gets an app-only token for the tenant and authenticates the open SMTP session as the
    /// configured mailbox. Username and client id must be non-blank; tenant and secret are passed
    /// through unchecked.
    /// </summary>
    private void Authenticate(MailKit.Net.Smtp.SmtpClient client, string username, string appClientId, string appTenantId, string appClientSecret)
    {
        ArgumentNullException.ThrowIfNull(client);
        
        if (string.IsNullOrWhiteSpace(username))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(username));
        }
        
        if (string.IsNullOrWhiteSpace(appClientId))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(appClientId));
        }

        var scopes = new[] { "email", "openid", "offline_access", "https://outlook.office.com/.default" };
        
        var utils = new OAuth2Utils(_httpClientFactory);
        // Task.Run moves the async token call onto the thread pool before blocking on Result, so
        // no caller synchronization context is captured; failures surface wrapped in an
        // AggregateException.
        string tokenPacket = Task.Run(async () =>
        {
            return await utils.GetAccessTokenForApp(appTenantId, scopes, appClientId, appClientSecret);
        }).Result;

        // OAUTHBEARER is used when advertised; otherwise XOAUTH2, which the caller has already
        // confirmed is available.
        SaslMechanism saslMechanism = !client.AuthenticationMechanisms.Contains("OAUTHBEARER")
            ? new SaslMechanismOAuth2(username, tokenPacket)
            : new SaslMechanismOAuthBearer(username, tokenPacket);

        client.Authenticate(saslMechanism);
    }

    /// <summary>
    /// Adds the protected (or original) attachments to a MailMessage, logging each size in
    /// kilobytes; for example, 2048 bytes logs as 2. Errors are logged and rethrown, so
    /// NewMailMessage disposes the message.
    /// </summary>
    private void AddAttachments(string to, string cc, string bcc, Attachment[] attachments, string aipProtect, MailMessage message)
    {
        try
        {
            foreach (Attachment attachment in ProtectedAttachments(to, cc, bcc, attachments, aipProtect))
            {
                _taskManager.Write($@"Attachment {attachment.Name}, size: {attachment.ContentStream.Length / 1024.0} Kb");
                message.Attachments.Add(attachment);
            }
        }
        catch (Exception exc)
        {
            _taskManager.WriteError(exc);
            throw;
        }
    }

    /// <summary>
    /// MimeKit version: converts each System.Net attachment into a Base64 MimePart and wraps the
    /// existing body plus the parts in multipart/mixed, replacing message.Body.
    /// </summary>
    private void AddAttachments(string to, string cc, string bcc, Attachment[] attachments, string aipProtect, IMimeMessage message)
    {
        try
        {
            var protectedAttachments = ProtectedAttachments(to, cc, bcc, attachments, aipProtect);
            var parts = new List<MimePart>();

            foreach (Attachment attachment in protectedAttachments)
            {
                _taskManager.Write($@"Attachment {attachment.Name}, size: {attachment.ContentStream.Length / 1024.0} Kb");
                // MimeContent reads from the stream's current position, so it is rewound first.
                attachment.ContentStream.Position = 0;
                // Media type and disposition are copied over by reparsing their System.Net string
                // forms.
                var part = new MimePart(ContentType.Parse(attachment.ContentType.MediaType))
                {
                    Content = new MimeContent(attachment.ContentStream),
                    ContentDisposition = ContentDisposition.Parse(attachment.ContentDisposition?.ToString()),
                    ContentTransferEncoding = ContentEncoding.Base64,
                    FileName = attachment.Name
                };
                parts.Add(part);
            }

            var bodyWithAttachments = new Multipart("mixed");
            // The original text part goes first, so mail clients show it as the message body.
            bodyWithAttachments.Add(message.Body);
            bodyWithAttachments.AddRange(parts);

            message.Body = bodyWithAttachments;
        }
        catch (Exception exc)
        {
            _taskManager.WriteError(exc);
            throw;
        }
    }

    /// <summary>
    /// Returns the attachments to send. When the current user's policy has AIP enabled and a label
    /// id is given, each file is protected for every To, CC and BCC recipient; otherwise the array
    /// is returned unchanged.
    /// </summary>
    private Attachment[] ProtectedAttachments(string to, string cc, string bcc, Attachment[] attachments, string aipProtect)
    {
        try
        {
            // The policy is looked up for the user in the security context, not for the sender or
            // the recipients.
            var azurePolicy = new AzurePolicyParameters(_securityContext.User.UserId, _userController.Value);

            bool protect = azurePolicy.AipEnabled && !string.IsNullOrEmpty(aipProtect);

            _taskManager.Write(
                $"Attachments: {attachments.Length}, Protect: {protect}, azurePolicy.AipEnabled: {azurePolicy.AipEnabled} ");

            // Null lists concatenate as empty text, so to "a,b" with no CC or BCC gives "a,b;;",
            // which splits to the two trimmed entries a and b.
            var recipients = (to + ';' + cc + ';' + bcc)
                .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .ToArray();
            
            // Protect is a lazy iterator; ToArray runs it inside this try, so protection errors
            // are caught and logged here.
            return !protect ? attachments : Protect(attachments, recipients).ToArray();
        }
        catch (Exception exc)
        {
            _taskManager.WriteError(exc,
				$"Error while protecting attachments (UserId={_securityContext.User.UserId}, " +
				$"attachments={attachments?.Length ?? 0}, aipProtect='{aipProtect}').");
            // Without a requested label, failures (including the policy lookup) fall back to the
            // original attachments. With a label, the error is rethrown, so files that should be
            // protected are never sent unprotected.
            if (string.IsNullOrEmpty(aipProtect))
            {
                return attachments;
            }

            throw;
        }
    }

    /// <summary>
    /// Sends with System.Net, making at most two attempts one second apart. The shared counter is
    /// raised for each attempt and lowered on success or SmtpException. The final SmtpException is
    /// logged and mapped to a negative code by status; other exception types propagate to the
    /// caller.
    /// </summary>
    private int SendMessageThread(SmtpClient client, MailMessage message)
    {
        const int maxAttempts = 2;

        for (int attempt = 1; attempt <= maxAttempts; attempt++)
        {
            try
            {
                Interlocked.Increment(ref _threadsCounter);

                client.Send(message);

                // The logged number is the shared in-flight count at that moment, not an id for
                // this thread.
                _taskManager.Write("Email was sent successfully (thread " + _threadsCounter.ToString() + ")");
                Interlocked.Decrement(ref _threadsCounter);
                return 0;
            }
            catch (SmtpException ex)
            {
                Interlocked.Decrement(ref _threadsCounter);
                if (attempt < maxAttempts)
                {
                    _taskManager.WriteWarning(
                        $@"Attempt {attempt} to send email failed in thread {_threadsCounter}. Error: {ex.Message}, {ex.InnerException?.Message}. Stack: {ex.StackTrace}"
                    );
                    Thread.Sleep(1000);
                }
                else
                {
                    _taskManager.WriteError(ex);
                    return GetResultBySmtpCode(ex);
                }
            }
        }

        return -1;
    }
    
    /// <summary>
    /// MailKit version of the retry loop. A CommandException on the last attempt returns -1906, the
    /// value the System.Net table gives CommandUnrecognized; the listed transport exceptions return
    /// -1921, the table's default. Any other exception propagates.
    /// </summary>
    private int SendMessageThread(MailKit.Net.Smtp.SmtpClient client, MimeMessage message)
    {
        const int maxAttempts = 2;

        for (int attempt = 1; attempt <= maxAttempts; attempt++)
        {
            try
            {
                Interlocked.Increment(ref _threadsCounter);

                client.Send(message);

                _taskManager.Write("Email was sent successfully (thread " + _threadsCounter.ToString() + ")");
                Interlocked.Decrement(ref _threadsCounter);
                return 0;
            }
            catch (MailKit.CommandException ex)
            {
                // Returns true when another attempt remains, after the counter has been lowered
                // and a one-second pause taken.
                if (ProcessSendExceptionAttempt(attempt, maxAttempts, ex))
                {
                    continue;
                }

                _taskManager.WriteError(ex);

                return -1906;
            }
            catch (Exception ex) when (IsSendMessageException(ex))
            {
                if (ProcessSendExceptionAttempt(attempt, maxAttempts, ex))
                {
                    continue;
                }

                _taskManager.WriteError(ex);

                return -1921;
            }
        }

        return -1;
    }

    /// <summary>
    /// Selects the connection, protocol, I/O and cancellation failures that the MailKit send loop
    /// retries and then maps to -1921.
    /// </summary>
    private static bool IsSendMessageException(Exception ex)
    {
        if (ex is ObjectDisposedException or
            MailKit.ServiceNotConnectedException or
            InvalidOperationException or
            IOException or
            OperationCanceledException or
            MailKit.ProtocolException)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Always lowers the shared counter for the failed attempt. It returns true, after logging a
    /// warning and sleeping one second, only while attempt i is below maxAttempts.
    /// </summary>
    private bool ProcessSendExceptionAttempt(int i, int maxAttempts, Exception ex)
    {
        Interlocked.Decrement(ref _threadsCounter);
        if (i < maxAttempts)
        {
            _taskManager.WriteWarning(
                $@"Attempt {i} to send email failed in thread {_threadsCounter}. Error: {ex.Message}, {ex.InnerException?.Message}. Stack: {ex.StackTrace}"
            );
            Thread.Sleep(1000);
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Maps each listed SMTP status to its own code from -1901 to -1920; for example, MailboxBusy
    /// gives -1911. Any status not listed gives -1921.
    /// </summary>
    private static int GetResultBySmtpCode(SmtpException ex)
    {
        int errorCode = ex.StatusCode switch
        {
            SmtpStatusCode.BadCommandSequence => -1901,
            SmtpStatusCode.CannotVerifyUserWillAttemptDelivery => -1902,
            SmtpStatusCode.ClientNotPermitted => -1903,
            SmtpStatusCode.CommandNotImplemented => -1904,
            SmtpStatusCode.CommandParameterNotImplemented => -1905,
            SmtpStatusCode.CommandUnrecognized => -1906,
            SmtpStatusCode.ExceededStorageAllocation => -1907,
            SmtpStatusCode.GeneralFailure => -1908,
            SmtpStatusCode.InsufficientStorage => -1909,
            SmtpStatusCode.LocalErrorInProcessing => -1910,
            SmtpStatusCode.MailboxBusy => -1911,
            SmtpStatusCode.MailboxNameNotAllowed => -1912,
            SmtpStatusCode.MailboxUnavailable => -1913,
            SmtpStatusCode.MustIssueStartTlsFirst => -1914,
            SmtpStatusCode.ServiceClosingTransmissionChannel => -1915,
            SmtpStatusCode.ServiceNotAvailable => -1916,
            SmtpStatusCode.SyntaxError => -1917,
            SmtpStatusCode.TransactionFailed => -1918,
            SmtpStatusCode.UserNotLocalTryAlternatePath => -1919,
            SmtpStatusCode.UserNotLocalWillForward => -1920,
            _ => -1921
        };

        return errorCode;
    }
    
    /// <summary>
    /// Lazily yields one attachment per input. Empty files pass through unchanged; every other file
    /// is replaced by a protected copy and its original is disposed, so the caller's array then
    /// holds disposed attachments. All recipients get copy, print and edit rights.
    /// </summary>
    public IEnumerable<Attachment> Protect(Attachment[] attachments, string[] recipients)
    {
        const Permission defPermissions =
            Permission.Copy |
            Permission.Print |
            Permission.Edit;

        var customPermissions = new CustomPermissions
        {
            Permissions = new[]
            {
                defPermissions
            },
            Users = recipients
        };

        foreach (var attachment in attachments)
        {
            Attachment? protectedAttachment = null;
            // Rewinds the source stream before the full read, since earlier code may have left it
            // at the end.
            attachment.ContentStream.Seek(0, SeekOrigin.Begin);
            attachment.ContentStream.Position = 0;
            var content = attachment.ContentStream.ReadBytes();

            _taskManager.Write(
                $@"Begin Protecting. '{attachment.Name}', bytes {content.Length}, stream {attachment.ContentStream.Length}");

            if (content.Length == 0)
            {
                // Empty content is neither protected nor disposed; the original is yielded as-is.
                _taskManager.WriteWarning(
                    $@"Attachment '{attachment.Name}' is empty. Skipping protection.");
                yield return attachment;
                continue;
            }

            var sourceFileName = attachment.Name;
            var sourceMediaType = attachment.ContentType.MediaType;
            // The controller returns the protected bytes and may propose a new file name through
            // requiredFileName.
            byte[] protectedData = _azureInformationProtectionController.Value.ProtectDocumentAndAddLabel(
                content, customPermissions, Path.GetExtension(sourceFileName), sourceFileName, out string requiredFileName);

            _taskManager.Write(
                $@"Protected. '{sourceFileName}' " +
                $@"for '{recipients.Aggregate("", (s, s1) => s + ";" + s1).TrimStart(';')}'");

            // A blank proposed name keeps the source name.
            string protectedFileName = string.IsNullOrWhiteSpace(requiredFileName)
                ? sourceFileName
                : requiredFileName;
            // The media type is kept only when the extension is unchanged; for example, a.xlsx
            // returned as a.xlsx keeps the spreadsheet type, while any other extension becomes
            // application/octet-stream.
            var protectedMediaType = string.Equals(
                Path.GetExtension(protectedFileName),
                Path.GetExtension(sourceFileName),
                StringComparison.OrdinalIgnoreCase)
                ? sourceMediaType
                : "application/octet-stream";

            // The new attachment owns a fresh memory stream at position 0, independent of the
            // source.
            protectedAttachment = new Attachment(new MemoryStream(protectedData), protectedFileName, protectedMediaType);

            _taskManager.Write(
                $@"Initialized protected attachment. '{protectedAttachment.Name}' ({protectedMediaType})");

            // The original is disposed only after its replacement exists and before it is yielded.
            attachment.Dispose();
            yield return protectedAttachment;
        }
    }

    /// <summary>
    ///     Sends Message
    /// </summary>
    public int SendMessage(string from, string to, string cc, string subject, string body, string css,
        MailPriority priority, bool isHtml)
    {
        // No attachments, no AIP label and no footers, so the footer token is simply removed.
        return SendMessage(from, to, cc, subject, body, css, priority, isHtml, null, null,null,null);
    }

    /// <summary>
    /// Null or empty data is skipped silently. The memory stream belongs to the new attachment and
    /// is released when that attachment is disposed.
    /// </summary>
    public void AddExcelAttachment(List<Attachment> attachments, string fileName, byte[] fileData)
    {
        if (fileData == null || fileData.Length == 0)
        {
            return;
        }

        var msAttachment = new MemoryStream(fileData);
        attachments.Add(new Attachment(msAttachment, fileName,
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"));
    }

    /// <summary>
    /// Same rules as AddExcelAttachment, with the PDF media type.
    /// </summary>
    public void AddPdfAttachment(List<Attachment> attachments, string fileName, byte[] fileData)
    {
        if (fileData == null || fileData.Length == 0)
        {
            return;
        }

        var msAttachment = new MemoryStream(fileData);
        attachments.Add(new Attachment(msAttachment, fileName, "application/pdf"));
    }

    /// <summary>
    /// Loads the named template for the user, chooses the HTML or text body by the user's HtmlMail
    /// flag, evaluates placeholders and sends with the user's global CSS and footers. The
    /// template's AIP label controls attachment protection. Returns the send code and logs the
    /// outcome.
    /// </summary>
    public int SendMessageWithAttachedReport(UserInfo user, string mailTemplate, string emailTo,
        List<Attachment> attachments, TemplateHashtable templateHashtable = null)
    {
        _taskManager.Write("Start SendMessage");

        MailTemplateItem mailTemplateItem = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

        string from = mailTemplateItem.From;
        string cc = mailTemplateItem.CC;
        string subject = mailTemplateItem.Subject;
        var isHtml = user.HtmlMail;
        string body = isHtml ? mailTemplateItem.HtmlBody : mailTemplateItem.TextBody;
        (string globalMailFooterHtml, string globalMailFooterText) = _userController.Value.GetUserGlobalMailFooterSettings(user.UserId);
        
        
        // The GlobalFooter placeholder is filled only when a hashtable is given; the footers also
        // go to SendMessage, so a literal footer token is still replaced during rendering.
        if (templateHashtable != null)
        {
            templateHashtable["GlobalFooter"] = isHtml ? globalMailFooterHtml : globalMailFooterText;
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
        }
        
        // Any exception from the send propagates; only returned codes are logged here.
        int r = SendMessage(from, emailTo, cc, subject, body,
            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
            MailPriority.Normal, isHtml, attachments?.ToArray(), mailTemplateItem.AipLabelId, globalMailFooterHtml, globalMailFooterText);

        if (r == 0)
        {
            _taskManager.Write("SendMessage OK");
        }
        else
        {
            _taskManager.WriteError("SendMessage error ", "error code", r.ToString());
        }

        _taskManager.WriteParameter("SendMessage Result", r);
        _taskManager.Write("End SendMessage");
        return r;
    }

    /// <summary>
    /// Sends the template mail to emailTo, then sends the same content through the notification
    /// group for scheduleId. Each step logs its own failures and does not rethrow, so the group
    /// send runs even when the first send fails. Template placeholders are not evaluated here.
    /// </summary>
    public async Task SendMessageWithAttachedReportAndNotificationGroup(int scheduleId, UserInfo user, string mailTemplate, string emailTo,
        List<Attachment> attachments)
    {
        _taskManager.Write("Start SendMessage");

        MailTemplateItem mailTemplateItem = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

        string from = mailTemplateItem.From;
        string cc = mailTemplateItem.CC;
        string subject = mailTemplateItem.Subject;
        var isHtml = user.HtmlMail;
        string body = isHtml ? mailTemplateItem.HtmlBody : mailTemplateItem.TextBody;
        string aipLabelId = mailTemplateItem.AipLabelId;
        string globalMailFooterCss = _userController.Value.GetUserGlobalMailCSSSettings(user.UserId);
        (string globalMailFooterHtml, string globalMailFooterText) = _userController.Value.GetUserGlobalMailFooterSettings(user.UserId);
        MailPriority priority = mailTemplateItem.Priority;
        // Attachment bytes are copied before the first send, because that send may dispose the
        // originals (Protect disposes them, and MailMessage disposal releases its attachments).
        var attachmentStreams = (attachments ?? new List<Attachment>())
            .Select(a =>
            {
                // Rewinds before copying and again afterwards, so the first send reads the stream
                // from the start.
                a.ContentStream.Position = 0;
                using MemoryStream ms = new MemoryStream();
                a.ContentStream.CopyTo(ms);
                a.ContentStream.Position = 0;
                return (a.Name, a.ContentType?.MediaType, ms.ToArray());
            }).ToList();
        try
        {
            int result = SendMessage(from, emailTo, cc, subject, body,
                globalMailFooterCss,
                priority,
                isHtml,
                attachments?.ToArray(), aipLabelId,globalMailFooterHtml, globalMailFooterText);

            if (result == 0)
            {
                _taskManager.Write("SendMessage OK");
            }
            else
            {
                _taskManager.WriteError("SendMessage error ", "error code", result.ToString());
            }

            _taskManager.WriteParameter("SendMessage Result", result);
            _taskManager.Write("End SendMessage");
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
        }

        try
        {
            _taskManager.Write("Start NotificationGroup SendMessage");

            // Only commas separate these extra recipients; entries are trimmed and blanks dropped,
            // and a blank emailTo gives null.
            var additionalRecipients = string.IsNullOrWhiteSpace(emailTo)
                ? null
                : emailTo.Split(',').Select(e => e.Trim()).Where((e) => !string.IsNullOrWhiteSpace(e)).ToArray();

            // Fresh attachments are built from the copied bytes, independent of the first send.
            var notificationAttachments = attachmentStreams.Select(c => new Attachment(new MemoryStream(c.Item3), c.Name, c.MediaType)).ToArray();
            // BCC is passed as empty, and the priority and AIP label come from the template as in
            // the first send.
            await _notificationGroupProcessor.Value.SendMessage(
                scheduleId,
                from,
                cc,
                string.Empty,
                subject,
                body,
                globalMailFooterCss,
                priority,
                isHtml,
                notificationAttachments,
                aipLabelId, additionalRecipients, globalMailFooterHtml, globalMailFooterText);

            _taskManager.Write("End NotificationGroup SendMessage");
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e);
        }
    }

    /// <summary>
    /// Template send with no attachments.
    /// </summary>
    public int SendMessageBasedOnTemplate(UserInfo user, string mailTemplate, string emailTo,
        TemplateHashtable templateHashtable = null)
    {
        return SendMessageWithAttachedReport(user, mailTemplate, emailTo, null, templateHashtable);
    }


    /// <summary>
    /// Attaches the map image only when the body references it, either as "cid:" plus its ContentId
    /// or by the given HTML tag, compared case-insensitively; otherwise the mail goes without it.
    /// The image is never AIP-protected, since no label is passed.
    /// </summary>
    public int SendMessageWithMapImageAttachment(string from, string to, string bcc, string subject, string body,
        string css, MailPriority priority, bool isHtml, Attachment mapImageAttachment, string mapImageHtmlTag,
        string htmlFooter = null, string textFooter = null)
    {
        if (mapImageAttachment != null)
        {
            // Example: with ContentId "map1", a body containing "CID:MAP1" matches. A null tag
            // becomes an empty string, which every body contains, so the image is then always
            // attached.
            if (body.ToLower().Contains(("cid:" + mapImageAttachment.ContentId).ToLower()) ||
                body.ToLower().Contains((mapImageHtmlTag ?? string.Empty).ToLower()))
            {
                return SendMessage(from, to, bcc, subject, body, css, priority, isHtml,
                    new[] { mapImageAttachment },null, htmlFooter, textFooter);
            }
        }

        return SendMessage(from, to, bcc, subject, body, css, priority, isHtml, null, null, htmlFooter, textFooter);
    }

    /// <summary>
    /// Template version of the map-image send. Placeholders are evaluated without setting
    /// GlobalFooter, so the footer reaches the mail only through the footer token during rendering.
    /// </summary>
    public int SendMessageWithMapImageAttachment(UserInfo user, string mailTemplate, string emailTo,
        Attachment mapImageAttachment, string mapImageHtmlTag, TemplateHashtable templateHashtable = null)
    {
        _taskManager.Write("Start SendMessage");

        MailTemplateItem mailTemplateItem = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

        string from = mailTemplateItem.From;
        string cc = mailTemplateItem.CC;
        string subject = mailTemplateItem.Subject;
        var isHtml = user.HtmlMail;
        string body = isHtml ? mailTemplateItem.HtmlBody : mailTemplateItem.TextBody;

        if (templateHashtable != null)
        {
            body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);
        }
        
        (string globalMailFooterHtml, string globalMailFooterText) = _userController.Value.GetUserGlobalMailFooterSettings(user.UserId);

        int r = SendMessageWithMapImageAttachment(from, emailTo, cc, subject, body,
            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
            MailPriority.Normal, isHtml, mapImageAttachment, mapImageHtmlTag, globalMailFooterHtml, globalMailFooterText);

        if (r == 0)
        {
            _taskManager.Write("SendMessage OK");
        }
        else
        {
            _taskManager.WriteError("SendMessage error ", "error code", r.ToString());
        }

        _taskManager.WriteParameter("SendMessage Result", r);
        _taskManager.Write("End SendMessage");
        return r;
    }

    /// <summary>
    ///     Sends a plain-text message with no style sheet or footer
    /// </summary>
    public int SendMessage(string from, string to, string subject, string body)
    {
        // Plain text with no CSS and no footers, so any footer token is removed.
        return SendMessage(from, to, subject, body, null, false);
    }
}
