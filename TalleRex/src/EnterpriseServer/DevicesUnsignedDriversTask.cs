/*
 * Builds an Excel report of devices with unsigned drivers, for one organization or for all, and
 * emails it as an attachment. DoWork reads EMAIL and ORGANIZATION_ID from the top task and loads
 * the devices from the WindowsAgentDataProvider singleton. The Windows agent controller renders
 * them to a spreadsheet, which is attached before SendMessage is called. SendMessage looks up the
 * owner's mail template and sends its subject and body as stored. Exceptions, including a missing
 * template, are logged in DoWork and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.Code.Common;

using DateTime = System.DateTime;

namespace TalleRex.EnterpriseServer
{
    public class DevicesUnsignedDriversTask : SchedulerTaskWithAttachment
    {
        private readonly Lazy<IPackageController> _packageController;
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IWindowsAgentController> _windowsAgentController;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;

        private readonly Lazy<IMailHelper> _mailHelper;

        private readonly string EMAIL = "EMAIL";
        private readonly string ORGANIZATION_ID = "ORGANIZATION_ID";

        public DevicesUnsignedDriversTask(Lazy<IPackageController> packageController, 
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
            _taskManager.Value.Write("Start DevicesUnsignedDriversTask");
            try
            {
                BackgroundTask topTask = _taskManager.Value.TopTask;

                string email = topTask.GetParamValue(EMAIL).ToString();
                string organizationId = topTask.GetParamValue(ORGANIZATION_ID).ToString();
                // An empty id becomes 0; a non-numeric value makes Convert.ToInt32 throw, and the
                // catch below logs it.
                int organizationIdInt = !String.IsNullOrEmpty(organizationId) ? Convert.ToInt32(organizationId) : 0;
                _taskManager.Value.WriteParameter("email", email);
                _taskManager.Value.WriteParameter("organizationId", organizationIdInt);

                UserInfo user = _packageController.Value.GetPackageOwner(topTask.PackageId);
                _taskManager.Value.WriteParameter("user", user.Username);

                //Create the attachment
                var dataProvider = Singleton<WindowsAgentDataProvider>.Inst;
                // The data provider takes a nullable id, so 0 is turned into null: 0 gives null
                // and 15 gives 15.
                var unsignedDriversDevices = dataProvider.GetUnsignedDriversDevices(organizationIdInt != 0 ? organizationIdInt: (int?)null);

                MemoryStream stream = _windowsAgentController.Value.GeneratDevicesUnsignedDriversReportExcelData(
                    unsignedDriversDevices);
                
                var attachments = new List<Attachment>();

                var org = _organizationController.Value.GetOrganization(organizationIdInt);

                // A null organization leaves "AllOrgs" in the file name; otherwise its
                // OrganizationId is used.
                var orgId = "AllOrgs";
                if (org != null)
                {
                    orgId = org.OrganizationId;
                }

                PrepareAttachment($"UnsignedDriversReport_{orgId}_{DateTime.Now.Date:yyyy-MM-dd}.xlsx", stream.ToArray(), attachments);

                //Send message
                string periodTitle = $"{DateTime.Now.Date:yyyy-MM-dd}";

                SendMessage(user, email, periodTitle, attachments);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }

            _taskManager.Value.Write("End DevicesUnsignedDriversTask");
        }

        private void SendMessage(UserInfo user, string email, string periodTitle, List<Attachment> attachments)
        {
            _taskManager.Value.Write("SendMessage");

            // The template is requested with a null name. When no template comes back, the
            // exception thrown here reaches the catch in DoWork, so the failure is logged and no
            // mail is sent.
            MailTemplateItem letterTemplate = _userController.Value.GetMailTemplate(user.UserId, null);
            if (letterTemplate == null)
                throw new System.Data.ObjectNotFoundException(
                    $"Mail template for user (id={user.UserId}) was not found.");

            // From and CC fall back to empty strings. Subject and body are sent exactly as the
            // template holds them, with no placeholder evaluation.
            var from = letterTemplate.From ?? String.Empty;
            var cc = letterTemplate.CC ?? String.Empty;
            var subject = letterTemplate.Subject;
            var isHtml = user.HtmlMail;
            var body = isHtml ? letterTemplate.HtmlBody : letterTemplate.TextBody;
            var priority = letterTemplate.Priority;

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
            // A non-zero result from the mail helper is logged as an error; 0 counts as success.
            if (result != 0)
            {
                _taskManager.Value.WriteError("SendMessage error ", "error code", result.ToString());
            }
            else
            {
                _taskManager.Value.Write("SendMessage OK");
            }
            _taskManager.Value.WriteParameter("", result);
            _taskManager.Value.Write("End SendMessage");
        }
    }
}
