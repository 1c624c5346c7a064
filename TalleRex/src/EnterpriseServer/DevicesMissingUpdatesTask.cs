/*
 * Builds an Excel report of devices missing updates and emails it as an attachment. DoWork reads
 * the EMAIL and ORGANIZATION_ID parameters from the task manager's top task. It asks the Windows
 * agent controller for the devices and builds two reports from them, one per device and one per
 * organization, then turns both into one spreadsheet stream. The stream is attached and handed to
 * SendMessage, which fills the "DevicesMissingUpdatesLetter" template of the package owner and
 * sends it through the mail helper. Any exception during the run is logged through the task
 * manager and not rethrown, so the task still writes its closing log line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using Convert = System.Convert;

using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.MissingUpdatesReport;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.Parameters;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

using DateTime = System.DateTime;

namespace TalleRex.EnterpriseServer
{
    public class DevicesMissingUpdatesTask : SchedulerTaskWithAttachment
    {
        private readonly Lazy<IMailHelper> _mailHelper;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IWindowsAgentController> _windowsAgentController;

        /// <summary>
        /// Parameter keys looked up on the top task; DevicesUnsignedDriversTask uses the same two
        /// keys.
        /// </summary>
        private readonly string EMAIL = "EMAIL";
        private readonly string ORGANIZATION_ID = "ORGANIZATION_ID";

        public DevicesMissingUpdatesTask(
            Lazy<IPackageController> packageController, 
            Lazy<IOrganizationController> organizationController, 
            Lazy<IWindowsAgentController> windowsAgentController, 
            Lazy<IUserController> userController, 
            Lazy<ITaskManager> taskManager, 
            Lazy<IMailHelper> mailHelper)
        {
            _packageController = packageController;
            _organizationController = organizationController;
            _windowsAgentController = windowsAgentController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        public override void DoWork()
        {
            _taskManager.Value.Write("Start DevicesMissingUpdatesTask");
            try
            {
                BackgroundTask topTask = _taskManager.Value.TopTask;

                string email = topTask.GetParamValue(EMAIL).ToString();
                string organizationId = topTask.GetParamValue(ORGANIZATION_ID).ToString();
                // An empty id becomes 0, so "" gives 0 and "42" gives 42; a non-numeric value
                // makes Convert.ToInt32 throw FormatException, which the catch below logs, and
                // then no mail is sent.
                int organizationIdInt = !String.IsNullOrEmpty(organizationId) ? Convert.ToInt32(organizationId) : 0;
                _taskManager.Value.WriteParameter("email", email);
                _taskManager.Value.WriteParameter("organizationId", organizationIdInt);

                // The package owner supplies the mail template, the HTML-or-text choice and the
                // CSS settings that SendMessage uses.
                UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                //Create the attachment
                var devicesForTask = _windowsAgentController.Value.GetDevicesWithOrg(organizationIdInt);

                List<MissingUpdateDevice> missingUpdatesDevices = _windowsAgentController.Value.GetMissingUpdatesDevicesReport(devicesForTask);

                List<OrganizationMissingUpdatesInfo> organizationsMissingUpdates = _windowsAgentController.Value.GetOrganizationMissingUpdatesInfoReport(devicesForTask);

                // MemoryStream.ToArray below copies the whole buffer whatever the stream position
                // is, so the stream need not be rewound.
                MemoryStream stream = _windowsAgentController.Value.GenerateMissingUpdatesDevicesExcelData(missingUpdatesDevices, organizationsMissingUpdates);
                var attachments = new List<Attachment>();

                var org = _organizationController.Value.GetOrganization(organizationIdInt);

                // When GetOrganization returns null, the file name uses "AllOrgs"; otherwise it
                // uses the organization's OrganizationId, followed by the current local date as
                // yyyy-MM-dd.
                var orgId = "AllOrgs";
                if (org != null)
                {
                    orgId = org.OrganizationId;
                }

                // PrepareAttachment comes from SchedulerTaskWithAttachment and adds the report
                // bytes to the attachments list under this file name.
                PrepareAttachment($"MissingUpdatesReport_{orgId}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx", stream.ToArray(), attachments);

                //Send message
                string periodTitle = $"{DateTime.Now.Date:yyyy-MM-dd}";

                // The date string serves both as the letter model's Period and as the raw subject
                // before template evaluation.
                SendMessage(user, email, periodTitle, attachments);
            }
            catch (Exception ex)
            {
                // Failures are only logged; any step that throws before this point means no
                // message goes out.
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write("End DevicesMissingUpdatesTask");
        }

        /// <summary>
        /// Fills the letter template for the owner and sends one message with the given
        /// attachments, logging the sender, copy list, recipient, subject, body and the result
        /// code.
        /// </summary>
        private void SendMessage(UserInfo user, string email, string periodTitle, List<Attachment> attachments)
        {
            _taskManager.Value.Write("SendMessage");

            MailTemplateItem letterTemplate = _userController.Value.GetMailTemplate(user.UserId, "DevicesMissingUpdatesLetter");

            var missingUpdateReportMessageModel = new DevicesMissingUpdatesLetter { Period = periodTitle };

            bool isHtml = user.HtmlMail;
            // Null template fields become empty strings, so template evaluation and logging always
            // get a string.
            string from = letterTemplate.From ?? String.Empty;
            string cc = letterTemplate.CC ?? String.Empty;
            // The subject starts as the period title, not the template's Subject, and is then
            // evaluated like the body.
            string subject = periodTitle ?? String.Empty;
            string body = (isHtml ? letterTemplate.HtmlBody : letterTemplate.TextBody) ?? String.Empty;
            MailPriority priority = letterTemplate.Priority;

            // Subject and body are both evaluated against the same context, so a placeholder for
            // the period resolves in either.
            var templateContext = missingUpdateReportMessageModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            body = _packageController.Value.EvaluateTemplate(body, templateContext);
            subject = _packageController.Value.EvaluateTemplate(subject, templateContext);

            _taskManager.Value.WriteParameter("from", from);
            _taskManager.Value.WriteParameter("cc", cc);
            _taskManager.Value.WriteParameter("email", email);
            _taskManager.Value.WriteParameter("subject", subject);
            _taskManager.Value.WriteParameter("body", body);

            int result = _mailHelper.Value.SendMessage(
                from,
                email,
                cc,
                subject,
                body,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
                priority,
                isHtml,
                attachments.ToArray(),
                letterTemplate.AipLabelId);

            // A non-zero code from the mail helper counts as failure and is logged as an error; 0
            // counts as success.
            if (result != 0)
                _taskManager.Value.WriteError("SendMessage error ", "error code", result.ToString());
            else
                _taskManager.Value.Write("SendMessage OK");

            _taskManager.Value.WriteParameter("", result);
            _taskManager.Value.Write("End SendMessage");
        }
    }
}
