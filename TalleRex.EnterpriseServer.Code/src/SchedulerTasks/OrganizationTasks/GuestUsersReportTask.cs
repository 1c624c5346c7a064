/*
 * Builds a guest users spreadsheet for one organization, then sends it out. The report is handed
 * to the blob upload helper and mailed as an .xlsx attachment to the address in the task
 * parameters. It is also passed to the schedule's notification group, and then the package's
 * Reports directory is cleaned. Both mail paths share one rendered template, but each gets its own
 * attachment objects. Errors other than cancellation are logged and swallowed. When the remove
 * flag is set, the schedule is deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

/// <summary>
/// A scheduled task that emails the guest users report of one organization.
/// </summary>
public class GuestUsersReportTask : SchedulerTask
{
    private readonly IDataProvider _dataProvider;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IReportBlobService> _reportBlobService;
    private readonly SecurityContext _securityContext;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IFilesController> _filesController;
    private readonly Defer<IGuestUsersController> _guestUsersController;
    private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;

    public GuestUsersReportTask(
        SecurityContext securityContext,
        Defer<IPackageController> packageController,
        Defer<IMailHelper> mailHelper,
        Defer<IOrganizationController> organizationController,
        Defer<IUserController> userController,
        ITaskManager taskManager,
        IDataProvider dataProvider,
        Defer<IFilesController> filesController,
        Defer<IGuestUsersController> guestUsersController,
        Defer<INotificationGroupProcessor> notificationGroupProcessor,
        Defer<IReportBlobService> reportBlobService)
    {
        _securityContext = securityContext;
        _packageController = packageController;
        _organizationController = organizationController;
        _userController = userController;
        _taskManager = taskManager;
        _mailHelper = mailHelper;
        _dataProvider = dataProvider;
        _filesController = filesController;
        _guestUsersController = guestUsersController;
        _notificationGroupProcessor = notificationGroupProcessor;
        _reportBlobService = reportBlobService;
    }

    public override async Task DoWorkAsync()
    {
        // Declared before the try so the finally block can read it. It stays false if a parameter
        // read throws first.
        var removeScheduleAfterExecution = false;

        try
        {
            _taskManager.Write("Start GuestUsersReportTask");

            var topTask = _taskManager.TopTask;
            var email = topTask.GetParamValue(ScheduleTaskParamters.GuestUsersReportTask.EmailParameter).ToString();
            var organizationId = topTask.GetParamValue(ScheduleTaskParamters.GuestUsersReportTask.OrganizationIdParameter).ToString();
            removeScheduleAfterExecution = EsCodeCommonUtils.ParseBool(topTask.GetParamValue(ScheduleTaskParamters.GuestUsersReportTask.RemoveScheduleAfterExecutionParameter), false);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("organizationId", organizationId);
            _taskManager.WriteParameter("removeScheduleAfterExecution", removeScheduleAfterExecution);

            var user = _packageController.Value.GetPackageOwner(topTask.PackageId);
            _taskManager.WriteParameter("user", user.Username);

            var itemName = topTask.ItemName;

            // The TryParse result is ignored. A non-numeric organizationId leaves orgId at 0, and
            // that value is looked up.
            int.TryParse(organizationId, out var orgId);
            var org = _organizationController.Value.GetOrganization(orgId);

            // The raw parameter string is used, so organizationId "42" gives
            // "GuestUsersReport_42.xlsx".
            var reportName = $"GuestUsersReport_{organizationId}.xlsx";
            var reportData = _guestUsersController.Value.GenerateGuestUsersReport(org.Id);
            var organizationDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(org.Id);
            // The upload is awaited before any mail is built, so an exception from it skips
            // sending and cleanup.
            await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, reportData, "guest-users", "guest-users");

            await SendMessageWithAttachedReport(user, email, reportData, organizationId, organizationDisplayName, "GuestUsersReportSuccessNotificationLetter", reportName, topTask.ScheduleId);

            // Runs only after both sends finish. An earlier exception skips it.
            CleanReportsDirectory(topTask.PackageId, reportName);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        finally
        {
            // The schedule is deleted through the data provider, under the security context's user
            // id.
            if (removeScheduleAfterExecution == true)
            {
                _dataProvider.DeleteSchedule(_securityContext.User.UserId, _taskManager.TopTask.ScheduleId);
            }
        }

        _taskManager.Write("End GuestUsersReportTask");
    }

    /// <summary>
    /// The attachment wraps the report bytes in a new MemoryStream and uses the .xlsx MIME type.
    /// </summary>
    private static void PrepareAttachment(string name, byte[] reportData, ICollection<Attachment> attachments)
    {
        var attachment = new Attachment(new MemoryStream(reportData), name, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        attachments.Add(attachment);
    }

    /// <summary>
    /// Renders the template once, sends it straight to the email address, then passes the same
    /// rendered subject and body to the notification group.
    /// </summary>
    public async Task SendMessageWithAttachedReport(UserInfo user, string email, byte[] reportData, string organizationId, string organizationName, string mailTemplate, string reportName, int scheduleId)
    {
        _taskManager.Write("SendMessage");

        var attachments = new List<Attachment>();

        using var stream = new MemoryStream(reportData);
        // A null or empty report yields no attachment, but the mail is still sent.
        if (reportData is {Length: > 0})
        {
            PrepareAttachment(reportName, reportData, attachments);
        }

        var templateItem = _userController.Value.GetMailTemplate(user.UserId, mailTemplate);

        var from = templateItem.From;
        var cc = templateItem.CC;
        var subject = templateItem.Subject;

        // The package owner's HtmlMail setting picks between the HTML and text bodies. The flag is
        // passed on to both sends.
        var isHtml = user.HtmlMail;
        var body = isHtml ? templateItem.HtmlBody : templateItem.TextBody;

        var letterModel = new GuestUsersReportSuccessTaskLetter
        {
            OrganizationName = organizationName
        };

        var priority = templateItem.Priority;
        // The organization name reaches the template through this hashtable. Both the subject and
        // the body are evaluated against it.
        var templateHashtable = letterModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);
        body = _packageController.Value.EvaluateTemplate(body, templateHashtable);
        subject = _packageController.Value.EvaluateTemplate(subject, templateHashtable);

        SendReport(user, email, from, subject, body, cc, priority, isHtml, templateItem.AipLabelId, attachments);
        
        // For group processor, we must create NEW attachment objects (each can only be used once)
        attachments = new List<Attachment>();
        if (reportData is {Length: > 0})
        {
            PrepareAttachment(reportName, reportData, attachments);
        }
        
        // The task's email parameter is passed again here, as the manual recipient list of the
        // group processor.
        await SendNotificationGroupMessage(scheduleId, from, cc, subject, body, priority, isHtml, attachments, templateItem.AipLabelId, email);
    }

    /// <summary>
    /// The parameters are logged even when email is empty. An empty or null email skips sending,
    /// with no error.
    /// </summary>
    private void SendReport(UserInfo user, string email, string from, string subject, string body, string cc, MailPriority priority, bool isHtml, string aipLabelId, List<Attachment> attachments)
    {
        _taskManager.WriteParameter("from", from);
        _taskManager.WriteParameter("email", email);
        _taskManager.WriteParameter("subject", subject);
        _taskManager.WriteParameter("body", body);

        if (!string.IsNullOrEmpty(email))
        {
            var result = _mailHelper.Value.SendMessage(
                from,
                email,
                cc,
                subject,
                body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                priority,
                isHtml,
                attachments.ToArray(),
                aipLabelId
            );

            // Zero means the message was sent. Other codes are only logged, so the group send
            // below still runs.
            if (result == 0)
            {
                _taskManager.Write("SendMessage OK");
            }
            else
            {
                _taskManager.WriteError("SendMessage error ", "error code", result.ToString());
            }

            _taskManager.WriteParameter("", result);
            _taskManager.Write("End SendMessage");
        }
    }

    /// <summary>
    /// A blank manualEmails gives a null list, and anything else is split by SplitRecipients. Every
    /// exception, cancellation included, is reduced to a warning without its detail, so a group
    /// failure never fails the task.
    /// </summary>
    private async Task SendNotificationGroupMessage(int scheduleId, string @from, string cc, string subject, string body, MailPriority priority, bool isHtml, List<Attachment> attachments, string aipLabelId, string manualEmails = null)
    {
        try
        {
            var manualEmailList = string.IsNullOrWhiteSpace(manualEmails)
                ? null
                : ReportEmailHelper.SplitRecipients(manualEmails);

            await _notificationGroupProcessor.Value.SendMessage(scheduleId,
                from, cc, string.Empty, subject, body, string.Empty, priority,
                isHtml, attachments.ToArray(), aipLabelId, manualEmailList);
        }
        catch (Exception)
        {
            _taskManager.WriteWarning("Error sending notification group message");
        }
    }

    /// <summary>
    /// Cleans the package's whole Reports directory, not just the one report file.
    /// </summary>
    private void CleanReportsDirectory(int packageId, string fileName)
    {
        var path = "\\Reports\\" + fileName;
        // For "\Reports\GuestUsersReport_42.xlsx", "Reports" is found at index 1 and is 7
        // characters long. Slicing to index 8 leaves "\Reports".
        path = path[..(path.IndexOf(nameof(Reports), StringComparison.InvariantCultureIgnoreCase) + nameof(Reports).Length)];
        _filesController.Value.CleanDirectory(packageId, path, true);
    }
}
