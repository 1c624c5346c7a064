/*
 * Builds an Excel report of devices with unsigned drivers and emails it to the address in the
 * EMAIL parameter. It covers one organization, or runs with no organization filter when
 * ORGANIZATION_ID is empty. DoWorkAsync reads the parameters, looks up the package owner, fetches
 * the devices, generates the workbook and labels it with the organization id. It then uploads a
 * copy through the report blob service and attaches the workbook before SendMessage mails it using
 * the owner's mail template. Any failure other than cancellation is written to the task log and
 * ends the run without mail, while cancellation propagates to the scheduler.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class DevicesUnsignedDriversTask: TalleRex.EnterpriseServer.Base.Scheduling.SchedulerTaskWithAttachment
{
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly TalleRex.EnterpriseServer.Code.Data.WindowsAgentDataProvider windowsAgentDataProvider;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly TalleRex.EnterpriseServer.Code.Tasks.ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IWindowsAgentController> _windowsAgentController;
    private readonly Defer<IReportBlobService> _reportBlobService;

    /// <summary>
    /// Keys of the scheduled task's parameters that DoWorkAsync reads from the top task.
    /// </summary>
    private readonly string EMAIL = "EMAIL";
    private readonly string ORGANIZATION_ID = "ORGANIZATION_ID";

    public DevicesUnsignedDriversTask(
        Defer<IPackageController> packageController,
        Defer<IOrganizationController> organizationController,
        Defer<IWindowsAgentController> windowsAgentController,
        Defer<IUserController> userController,
        TalleRex.EnterpriseServer.Code.Tasks.ITaskManager taskManager,
        Defer<IMailHelper> mailHelper,        
        TalleRex.EnterpriseServer.Code.Data.WindowsAgentDataProvider windowsAgentDataProvider,  
        Defer<IReportBlobService> reportBlobService

    )
    {
        _packageController = packageController;
        _organizationController = organizationController;
        _windowsAgentController = windowsAgentController;
        _userController = userController;
        _taskManager = taskManager;
        _mailHelper = mailHelper;
        this.windowsAgentDataProvider = windowsAgentDataProvider;
        _reportBlobService = reportBlobService;
    }

    public override async Task DoWorkAsync()
    {
        _taskManager.Write("Start DevicesUnsignedDriversTask");

        try
        {
            BackgroundTask topTask = _taskManager.TopTask;
                                 
            string email = topTask.GetParamValue(EMAIL).ToString();
            string organizationId = topTask.GetParamValue(ORGANIZATION_ID).ToString();

            // An empty ORGANIZATION_ID becomes 0, which later means no organization filter and the
            // "AllOrgs" label. A non-numeric value makes Convert.ToInt32 throw, which the catch
            // below logs, so no report is sent.
            int orgItemId = !string.IsNullOrEmpty(organizationId) ? Convert.ToInt32(organizationId) : 0;

            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("organizationId", orgItemId);

            UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
            _taskManager.WriteParameter("user", user.Username);

            // A zero id is turned into null, so the provider receives no organization id rather
            // than an id of 0.
            List<DeviceInfo> devices = windowsAgentDataProvider.GetUnsignedDriversDevices(orgItemId != 0 ? orgItemId : null);

            // generate report             
            MemoryStream data = _windowsAgentController.Value.GeneratDevicesUnsignedDriversReportExcelData(devices);
            List<Attachment> attachments = new List<Attachment>();

            // attach
            var org = _organizationController.Value.GetOrganization(orgItemId);
            // If no organization comes back for the id, as can happen for 0, the file name carries
            // the "AllOrgs" label instead of an organization id.
            string orgId = "AllOrgs";
            if (org is not null)
            {
                orgId = org.OrganizationId;
            }

            // The upload runs before the attachment is built. MemoryStream.ToArray copies the
            // whole buffer regardless of the stream position, so the attachment still gets the
            // full workbook after the upload has read the stream.
            await ReportBlobUploadHelper.TryUploadAsync(
               _reportBlobService.Value,
               user.UserId,
               data,
               "devices-unsigned-drivers",
               "devices-unsigned-drivers");


            // The attachment is named from the label and the server's local date in yyyy-MM-dd
            // form, for example UnsignedDriversReport_AllOrgs_ followed by that date. The same
            // date string is also passed on as periodTitle.
            PrepareAttachment($"UnsignedDriversReport_{orgId}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx", data.ToArray(), attachments);
            var periodTitle = $"{DateTime.Now.Date:yyyy-MM-dd}";

            // send notification to user
            SendMessage(user, email, periodTitle, attachments);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }

        _taskManager.Write("End DevicesUnsignedDriversTask");
    }    

    /// <summary>
    /// Sends the report to the given address with the package owner's mail template, looked up with
    /// no template name, and picks the HTML or text body from the user's HtmlMail setting. A
    /// missing template throws ObjectNotFoundException, which DoWorkAsync catches and logs. A
    /// nonzero return from the mail helper is logged as an error code rather than thrown.
    /// </summary>
    private void SendMessage(UserInfo user, string email, string periodTitle, List<Attachment> attachments)
    {
        _taskManager.Write("SendMessage");

        // load system message
        MailTemplateItem message = _userController.Value.GetMailTemplate(user.UserId, null);

        if (message == null)
        {
            throw new ObjectNotFoundException(
                $"Mail template for user (id={user.UserId}) was not found.");
        }

        string from = message.From ?? string.Empty;
        string cc = message.CC ?? string.Empty;
        string subject = message.Subject;
        bool htmlMail = user.HtmlMail;
        string body = htmlMail == true ? message.HtmlBody : message.TextBody;
        MailPriority priority = message.Priority;

        _taskManager.WriteParameter("from", from);
        _taskManager.WriteParameter("cc", cc);
        _taskManager.WriteParameter("email", email);
        _taskManager.WriteParameter("subject", subject);
        _taskManager.WriteParameter("body", body);

        // send
        int result = _mailHelper.Value.SendMessage(
            from,
            email,
            cc,
            subject,
            body,
            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
            priority,
            htmlMail,
            attachments.ToArray(),
            message.AipLabelId);
                
        // The mail helper signals success with 0, and any other value is treated as an error code.
        if (result == 0)
        {
            _taskManager.Write("SendMessage OK");

        }
        else
        {
            _taskManager.WriteError("SendMessage error ",
                new string[]
                {
                    "error code", result.ToString()
                });
        }
            
        // The raw result is written under an empty parameter name whether or not the send
        // succeeded.
        _taskManager.WriteParameter("", result);
        _taskManager.Write("End SendMessage");
    }
}
