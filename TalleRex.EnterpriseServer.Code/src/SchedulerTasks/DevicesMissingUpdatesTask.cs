/*
 * Builds an Excel report of devices missing updates, scoped by the task's ORGANIZATION_ID or by 0
 * when that is empty. It uploads the report as a blob and emails it as an attachment to the
 * address in the EMAIL parameter. DoWorkAsync fetches one device list through the Windows agent
 * controller and derives per-device and per-organization views from it. The resulting bytes go to
 * both the upload and the attachment. SendMessage then fills the owner's mail template and logs
 * the mail helper's result code.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class DevicesMissingUpdatesTask : SchedulerTaskWithAttachment
    {
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IWindowsAgentController> _windowsAgentController;
        private readonly Defer<IReportBlobService> _reportBlobService;

        /// <summary>
        /// These are the names read from the top task's parameters; the log calls below use
        /// lowercase names of their own.
        /// </summary>
        private readonly string EMAIL = "EMAIL";
        private readonly string ORGANIZATION_ID = "ORGANIZATION_ID";

        public DevicesMissingUpdatesTask(
          Defer<IPackageController> packageController,
          Defer<IOrganizationController> organizationController,
          Defer<IWindowsAgentController> windowsAgentController,
          Defer<IUserController> userController,
          ITaskManager taskManager,
          Defer<IMailHelper> mailHelper,
          Defer<IReportBlobService> reportBlobService)
        {
            _packageController = packageController;
            _organizationController = organizationController;
            _windowsAgentController = windowsAgentController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _reportBlobService = reportBlobService;
        }

        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start DevicesMissingUpdatesTask");

            try
            {
                var topTask = _taskManager.TopTask;

                var email = topTask.GetParamValue(EMAIL).ToString();
                var organizationIdText = topTask.GetParamValue(ORGANIZATION_ID).ToString();
                // An empty ORGANIZATION_ID becomes 0. A non-numeric value makes Convert.ToInt32
                // throw FormatException, which the general catch logs, so no report is sent.
                var organizationId = string.IsNullOrEmpty(organizationIdText) ? 0 : Convert.ToInt32(organizationIdText);

                _taskManager.WriteParameter("email", email);
                _taskManager.WriteParameter("organizationId", organizationId);

                // The package owner supplies the user id for the blob upload and the mail
                // template, and decides between HTML and text mail.
                var user = _packageController.Value.GetPackageOwner(topTask.PackageId);

                _taskManager.WriteParameter("user", user.Username);

                var devicesWithOrg = await _windowsAgentController.Value.GetDevicesForMissingUpdatesReport(organizationId);

                // Both report views come from the single device list fetched above, so device rows
                // and organization summaries in the workbook share one query.
                var devices = _windowsAgentController.Value.GetMissingUpdatesDevicesReport(devicesWithOrg);

                var organizations = _windowsAgentController.Value.GetOrganizationMissingUpdatesInfoReport(devicesWithOrg);

                var bytes = _windowsAgentController.Value.GenerateMissingUpdatesDevicesExcelData(devices, organizations);

                var attachments = new List<Attachment>();

                var organization = _organizationController.Value.GetOrganization(organizationId);
                // When no organization comes back, the file is named
                // MissingUpdatesReport_AllOrgs_<yyyy-MM-dd>.xlsx. Otherwise the organization's
                // OrganizationId string takes the place of AllOrgs.
                string orgId = "AllOrgs";

                if (organization != null)
                {
                    orgId = organization.OrganizationId;
                }

                // The same bytes are uploaded before being attached, and the upload is awaited, so
                // the email goes out only after it returns.
                await ReportBlobUploadHelper.TryUploadAsync(
                _reportBlobService.Value,
                user.UserId,
                bytes,
                "devices-missing-updates",
                "devices-missing-updates");
                PrepareAttachment($"MissingUpdatesReport_{orgId}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx", bytes.ToArray(), attachments);

                // The period is today's local date in yyyy-MM-dd form, and it also serves as the
                // subject text before template evaluation.
                var periodTitle = $"{DateTime.Now.Date:yyyy-MM-dd}";

                SendMessage(user, email, periodTitle, attachments);

            }
            catch (OperationCanceledException)
            {
                throw; // Re-throw to allow proper cancellation handling at higher levels
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            // This is not in a finally block, so a cancellation skips the end marker, while any
            // other exception still reaches it.
            _taskManager.Write("End DevicesMissingUpdatesTask");
        }

        /// <summary>
        /// Loads the DevicesMissingUpdatesLetter template for the user and falls back to empty
        /// strings for a missing sender, CC, subject or body. It then evaluates body and subject
        /// against values built from a letter model that carries only the period.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string periodTitle, List<Attachment> attachments)
        {
            _taskManager.Write("SendMessage");

            var template = _userController.Value.GetMailTemplate(user.UserId, "DevicesMissingUpdatesLetter");

            var model = new DevicesMissingUpdatesLetter
            {
                Period = periodTitle
            };

            var isHtml = user.HtmlMail;
            var from = template.From ?? string.Empty;
            var cc = template.CC ?? string.Empty;
            var subject = periodTitle ?? string.Empty;
            // user.HtmlMail picks HtmlBody or TextBody and is also passed to the mail helper as
            // the HTML flag, so body format and flag agree.
            var body = isHtml ? template.HtmlBody : template.TextBody;
            body ??= string.Empty;
            var importance = template.Priority;

            var dataValues = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            body = _packageController.Value.EvaluateTemplate(body, dataValues);
            subject = _packageController.Value.EvaluateTemplate(subject, dataValues);

            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("cc", cc);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("body", body);

            var result = _mailHelper.Value.SendMessage(from, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), importance, isHtml, attachments.ToArray(), template.AipLabelId, null, null);

            // A return of 0 counts as success; any other value is logged as an error code without
            // throwing.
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
}
