/*
 * Emails scheduled reports and templated statements to a direct address string and, separately, to
 * the schedule's notification groups. Report mails render the mail template against a letter
 * carrying the organization name and attach each byte array as an .xlsx file named from the report
 * and sanitized organization name. A fresh set of attachment streams is built for each of the two
 * sends and disposed in finally blocks. Templated mails resolve a sender, falling back to the
 * global administrator, render subject and body, and fold the direct and group results into a
 * ReportEmailOutcome. Recipient strings are split on commas and semicolons.
 */
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

public class ReportEmailHelper
{
    private readonly IMailHelper _mailHelper;
    private readonly IOrganizationController _organizationController;
    private readonly IPackageController _packageController;
    private readonly ITaskManager _taskManager;
    private readonly IUserController _userController;
    private readonly INotificationGroupProcessor _notificationGroupProcessor;

    public ReportEmailHelper(
        IPackageController packageController,
        IMailHelper mailHelper,
        IOrganizationController organizationController,
        IUserController userController,
        ITaskManager taskManager,
        INotificationGroupProcessor notificationGroupProcessor)
    {
        _packageController = packageController;
        _organizationController = organizationController;
        _userController = userController;
        _taskManager = taskManager;
        _mailHelper = mailHelper;
        _notificationGroupProcessor = notificationGroupProcessor;
    }

    /// <summary>
    /// Wraps the single report in a one-element list, so the attachment gets the plain name without
    /// a part suffix.
    /// </summary>
    public async Task SendMessageWithAttachedReportAsync(UserInfo user, string email, byte[] reportData,
        string organizationName, string mailTemplate, string reportName, int scheduleId)
    {
        await SendMessageWithAttachedReportAsync(user, email, new List<byte[]> { reportData }, organizationName,
            mailTemplate, reportName, scheduleId);
    }

    public async Task SendMessageWithAttachedReportAsync(UserInfo user, string email, List<byte[]> reportsData,
        string organizationName, string mailTemplate, string reportName, int scheduleId)
    {
        // An empty list sends nothing at all, neither direct mail nor notification group mail.
        if (reportsData.Count == 0)
        {
            return;
        }

        _taskManager.Write("SendMessage");
        // The names line up with reportsData by index when CreateAttachments pairs them.
        List<string> attachmentNames = BuildAttachmentNames(reportName, organizationName, reportsData.Count);
        await SendReportAsync(user, email, organizationName, mailTemplate, reportsData, attachmentNames, scheduleId);
    }

    /// <summary>
    /// Sends the report with the supplied mail template. Recipients come from <paramref name="email"/> and,
    /// independently, from the schedule's notification groups.
    /// </summary>
    /// <returns>What happened.</returns>
    public async Task<ReportEmailOutcome> SendTemplatedMessageAsync<T>(UserInfo user, string email, T model,
        string mailTemplate, int scheduleId, T htmlBodyModel = default) where T : StatementModel
    {
        // Without a hosting space owner the global administrator is the sender.
        UserInfo senderAccount = user ?? _userController.GetUser(SecurityContext.AdminId);
        // Reached only when user was null and the administrator lookup returned null as well.
        if (senderAccount is null)
        {
            _taskManager.WriteWarning(
                $"Mail template '{mailTemplate}': neither the hosting space owner nor the global administrator was found - no message sent");
            return ReportEmailOutcome.NoSender;
        }

        // The sender here is the administrator, so the template, CSS and footer all come from the
        // administrator's settings.
        if (user is null)
        {
            _taskManager.WriteWarning(
                $"Mail template '{mailTemplate}': the hosting space owner was not found - using the global administrator's mail templates and footer");
        }

        _taskManager.Write("SendMessage");

        // A missing template is treated like a disabled one. In both cases nothing goes to the
        // direct list or to the notification groups.
        MailTemplateItem settings = _userController.GetMailTemplate(senderAccount.UserId, mailTemplate);
        if (settings is null || !settings.Enable)
        {
            _taskManager.Write($"Mail template '{mailTemplate}' is disabled - no message sent");
            return ReportEmailOutcome.TemplateDisabled;
        }

        // The sender account's HtmlMail flag, not the template, chooses the body variant, the
        // footer placed in the hash and the mail format.
        bool isHtml = senderAccount.HtmlMail;
        string css = _userController.GetUserGlobalMailCSSSettings(senderAccount.UserId);
        (string htmlFooter, string textFooter) =
            _userController.GetUserGlobalMailFooterSettings(senderAccount.UserId);

        TemplateHashtable hash = model.GetTemplateHashtable(_userController, _organizationController);
        hash["GlobalFooter"] = isHtml ? htmlFooter : textFooter;

        // Body and subject share one hash by default. When sending HTML with a separate
        // htmlBodyModel, only the body is rendered from that model, and the subject still uses
        // model.
        TemplateHashtable bodyHash = hash;
        if (isHtml && htmlBodyModel is not null)
        {
            bodyHash = htmlBodyModel.GetTemplateHashtable(_userController, _organizationController);
            bodyHash["GlobalFooter"] = htmlFooter;
        }

        string body = _packageController.EvaluateTemplate(isHtml ? settings.HtmlBody : settings.TextBody, bodyHash);
        string subject = _packageController.EvaluateTemplate(settings.Subject, hash);

        int recipientCount = CountRecipients(email);
        _taskManager.WriteParameter("from", settings.From);
        _taskManager.WriteParameter("email", email);
        _taskManager.WriteParameter("recipientCount", recipientCount);
        _taskManager.WriteParameter("subject", subject);

        // Stays NoRecipients unless a direct send is attempted, which sets Sent or Failed.
        ReportEmailOutcome outcome = ReportEmailOutcome.NoRecipients;

        if (recipientCount > 0)
        {
            int result = _mailHelper.SendMessage(settings.From, email, settings.CC, subject, body, css,
                settings.Priority, isHtml, [], settings.AipLabelId, htmlFooter, textFooter);
            // A result of 0 counts as success, and any other value is logged as an error code.
            // Templated mails carry no attachments.
            if (result == 0)
            {
                _taskManager.Write($"SendMessage OK (from '{settings.From}' to {recipientCount} recipients)");
                outcome = ReportEmailOutcome.Sent;
            }
            else
            {
                _taskManager.WriteError($"SendMessage error ", "error code", result.ToString());
                outcome = ReportEmailOutcome.Failed;
            }
        }
        else
        {
            _taskManager.Write("No email recipients specified, skipping direct email send");
        }

        // The notification groups configured for the schedule are an independent recipient channel.
        if (await _notificationGroupProcessor.HasNotificationGroups(scheduleId))
        {
            // Group mail gets the raw email string as manual addresses, along with the same
            // rendered subject, body and footers.
            bool groupsSent = await SendNotificationGroupMessageAsync(
                scheduleId, settings.From, settings.CC, subject, body, css, settings.Priority, isHtml, [],
                settings.AipLabelId, email, htmlFooter, textFooter);
            // Group success turns NoRecipients or Sent into Sent but keeps Failed. Group failure
            // turns NoRecipients into Failed and otherwise keeps the direct result. For example,
            // direct Sent with failing groups stays Sent, and no direct recipients with failing
            // groups gives Failed.
            outcome = groupsSent
                ? (outcome == ReportEmailOutcome.Failed ? ReportEmailOutcome.Failed : ReportEmailOutcome.Sent)
                : (outcome == ReportEmailOutcome.NoRecipients ? ReportEmailOutcome.Failed : outcome);
        }
        else if (outcome == ReportEmailOutcome.NoRecipients)
        {
            _taskManager.Write($"Schedule {scheduleId} has no email recipients and no Notification Groups - nobody to send the report to");
        }

        _taskManager.Write("End SendMessage");
        return outcome;
    }

    /// <summary>
    /// Number of email addresses in the given semicolon/comma separated string.
    /// </summary>
    public static int CountRecipients(string email)
    {
        // Null, empty and whitespace-only strings count as zero recipients.
        if (string.IsNullOrWhiteSpace(email))
        {
            return 0;
        }

        return email.Split([',', ';'], StringSplitOptions.RemoveEmptyEntries)
            .Count(e => !string.IsNullOrWhiteSpace(e));
    }

    /// <summary>
    /// A comma or semicolon separated list of email addresses cleaned up for use as SendMessage's manual email
    /// list - the addresses are trimmed and empty or duplicate entries are removed.
    /// </summary>
    public static string[] SplitRecipients(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            return [];
        }

        return email.Split([',', ';'], StringSplitOptions.RemoveEmptyEntries)
            .Select(e => e.Trim())
            .Where(e => !string.IsNullOrWhiteSpace(e))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    private async Task SendReportAsync(UserInfo user, string email, string organizationName, string mailTemplate,
        List<byte[]> reportsData, List<string> attachmentNames, int scheduleId)
    {
        // Needs a non-null user. Its id selects the template, CSS and footer, and its HtmlMail
        // flag selects the body variant.
        MailTemplateItem settings = _userController.GetMailTemplate(user.UserId, mailTemplate);
        // A missing or disabled template stops both the direct send and the notification group
        // send.
        if (settings is null || !settings.Enable)
        {
            _taskManager.Write($"Mail template '{mailTemplate}' is disabled - no message sent");
            return;
        }

        string from = settings.From;
        string cc = settings.CC;
        string subj = settings.Subject;
        bool isHtml = user.HtmlMail;
        string body = isHtml ? settings.HtmlBody : settings.TextBody;

        // The template hash comes from a letter carrying only the organization name, and
        // GlobalFooter is added to it afterwards.
        OrganizationUsersReportTaskLetter msg = new() { OrganizationName = organizationName };

        MailPriority priority = settings.Priority;

        TemplateHashtable hash = msg.GetTemplateHashtable(_userController, _organizationController);

        string css = _userController.GetUserGlobalMailCSSSettings(user.UserId);

        (string htmlFooter, string textFooter) = _userController.GetUserGlobalMailFooterSettings(user.UserId);
        hash["GlobalFooter"] = isHtml ? htmlFooter : textFooter;
        
        body = _packageController.EvaluateTemplate(body, hash);
        subj = _packageController.EvaluateTemplate(subj, hash);

        _taskManager.WriteParameter("from", from);
        _taskManager.WriteParameter("email", email);
        _taskManager.WriteParameter("subject", subj);
        _taskManager.WriteParameter("body", body);

        // A blank email skips only the direct send. The notification group send below still runs.
        if (!string.IsNullOrWhiteSpace(email))
        {
            (List<Attachment> attachments, List<MemoryStream> streams) =
                CreateAttachments(reportsData, attachmentNames);
            // The streams are disposed even if SendMessage throws, but such an exception still
            // propagates out of this method.
            try
            {
                int result = _mailHelper.SendMessage(from, email, cc, subj, body, css, priority, isHtml,
                    attachments.ToArray(), settings.AipLabelId, htmlFooter, textFooter);

                if (result == 0)
                {
                    _taskManager.Write("SendMessage OK");
                }
                else
                {
                    _taskManager.WriteError($"SendMessage error ", "error code", result.ToString());
                }

                // Logs the raw result code under an empty parameter name.
                _taskManager.WriteParameter("", result);
            }
            finally
            {
                DisposeStreams(streams);
            }
        }
        else
        {
            _taskManager.Write("No email recipients specified, skipping direct email send");
        }

        (List<Attachment> ngAttachments, List<MemoryStream> ngStreams) =
            CreateAttachments(reportsData, attachmentNames);
        // A second set of attachments is created because the first set's streams were disposed
        // after the direct send.
        try
        {
            // The returned flag is ignored here, because group failures are already logged inside
            // the called method.
            await SendNotificationGroupMessageAsync(scheduleId, from, cc, subj, body, css,
                priority, isHtml, ngAttachments, settings.AipLabelId, email, htmlFooter, textFooter);
        }
        finally
        {
            DisposeStreams(ngStreams);
        }

        _taskManager.Write("End SendMessage");
    }

    /// <summary>
    /// Returns true when the processor call completes and false when it throws. The exception is
    /// logged and not rethrown.
    /// </summary>
    private async Task<bool> SendNotificationGroupMessageAsync(int scheduleId, string from, string cc, string subject,
        string body, string css, MailPriority priority, bool isHtml, List<Attachment> attachments, string aipLabelId,
        string manualEmails = null, string htmlFooter = null, string textFooter = null)
    {
        try
        {
            // Blank manual emails become null rather than an empty array. Otherwise they are
            // trimmed and de-duplicated by SplitRecipients.
            string[] manual = string.IsNullOrWhiteSpace(manualEmails) ? null : SplitRecipients(manualEmails);
            await _notificationGroupProcessor.SendMessage(
                scheduleId, from, cc, string.Empty, subject, body, css, priority, isHtml, attachments.ToArray(),
                aipLabelId, manual, htmlFooter, textFooter);
            return true;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error sending notification group message");
            return false;
        }
    }

    /// <summary>
    /// With fileCount 3, report "Users" and organization "Org", the names run from
    /// Users_Org_1_3.xlsx to Users_Org_3_3.xlsx. With fileCount 1 the single name is
    /// Users_Org.xlsx.
    /// </summary>
    private static List<string> BuildAttachmentNames(string reportName, string organizationName, int fileCount)
    {
        // Only the organization name is sanitized, and the report name is inserted as given.
        string safeOrgName = FileUtils.SanitizeFileName(organizationName);
        List<string> attachmentNames = [];
        if (fileCount > 1)
        {
            for (int i = 1; i <= fileCount; i++)
            {
                attachmentNames.Add($"{reportName}_{safeOrgName}_{i}_{fileCount}.xlsx");
            }
        }
        else
        {
            attachmentNames.Add($"{reportName}_{safeOrgName}.xlsx");
        }

        return attachmentNames;
    }

    private static (List<Attachment> Attachments, List<MemoryStream> Streams) CreateAttachments(
        List<byte[]> reportsData, List<string> names)
    {
        List<Attachment> attachments = [];
        List<MemoryStream> streams = [];
        // Both lists are indexed by i, so names needs at least as many entries as reportsData.
        for (int i = 0; i < reportsData.Count; i++)
        {
            // The MemoryStream wraps the byte array without copying it. The caller owns the
            // returned streams and must dispose them.
            MemoryStream ms = new(reportsData[i]);
            streams.Add(ms);
            Attachment attachment = new(ms, names[i],
                @"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            attachments.Add(attachment);
        }

        return (attachments, streams);
    }

    private static void DisposeStreams(List<MemoryStream> streams)
    {
        foreach (MemoryStream ms in streams)
        {
            // A disposed MemoryStream reports CanRead as false, so streams already disposed
            // elsewhere are skipped.
            if (ms.CanRead)
            {
                ms.Dispose();
            }
        }
    }
}
