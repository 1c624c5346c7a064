/*
 * Builds an Excel report of devices with unsigned drivers and mails it as an attachment to the
 * address in the EMAIL parameter. DoWork reads EMAIL and ORGANIZATION_ID and asks the shared
 * WindowsAgentDataProvider for the device data. It turns that data into spreadsheet bytes,
 * attaches them through the base class and calls SendMessage. SendMessage uses a mail template of
 * the package owner and logs the send result. DoWork catches and logs any exception along the way.
 */
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Common;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Scheduler task for Unsigned Driver States
    /// </summary>
    public class DevicesUnsignedDriversTask : SchedulerTaskWithAttachment
    {
        /// <summary>
        /// Names of the task parameters that DoWork reads.
        /// </summary>
        readonly string EMAIL = "EMAIL";
        readonly string ORGANIZATION_ID = "ORGANIZATION_ID";
        public override void DoWork()
        {
            TaskManager.Write("Start DevicesUnsignedDriversTask");
            try
            {
                BackgroundTask topTask = TaskManager.TopTask;
                string email = ((string)topTask.GetParamValue(EMAIL)).ToString();
                string organizationId = ((string)topTask.GetParamValue(ORGANIZATION_ID)).ToString();
                // An empty ORGANIZATION_ID becomes 0. Below, 0 means all organizations, and the
                // provider receives null instead of an ID.
                int itemId = !string.IsNullOrEmpty(organizationId) ? Convert.ToInt32(organizationId) : 0;

                TaskManager.WriteParameter("email", email);
                TaskManager.WriteParameter("organizationId", itemId);

                UserInfo user = PackageController.GetPackageOwner(topTask.PackageId);
                TaskManager.WriteParameter("user", user.Username);

                WindowsAgentDataProvider windowsAgentProxy = Singleton<WindowsAgentDataProvider>.Inst;

                MemoryStream reportData = WindowsAgentController.GeneratDevicesUnsignedDriversReportExcelData(
                    windowsAgentProxy.GetUnsignedDriversDevices(itemId != 0 ? itemId : (int?)null));

                List<Attachment> attachments = new List<Attachment>();
                TalleRex.Providers.HostedSolution.Organization org = OrganizationController.GetOrganization(itemId);
                string accountName = "AllOrgs";
                // When no organization is returned, the file name uses "AllOrgs"; otherwise it
                // uses the organization's OrganizationId. This gives names such as
                // UnsignedDriversReport_AllOrgs_ followed by today's date as yyyy-MM-dd and .xlsx.
                if (org != null)
                    accountName = org.OrganizationId;

                base.PrepareAttachment(string.Format("UnsignedDriversReport_{0}_{1:yyyy-MM-dd}.xlsx", accountName, DateTime.Now.Date),
                reportData.ToArray(), attachments);

                string periodTitle = string.Format("{0:yyyy-MM-dd}", DateTime.Now.Date);
                SendMessage(user, email, periodTitle, attachments);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End DevicesUnsignedDriversTask");
        }

        private void SendMessage(UserInfo user, string email, string periodTitle, List<Attachment> attachments)
        {
            TaskManager.Write("SendMessage");
            // The template is requested with a null name. If nothing comes back,
            // ObjectNotFoundException is thrown, and DoWork catches and logs it.
            MailTemplateItem template = UserController.GetMailTemplate(user.UserId, null);
            if (template == null)
            {
                throw new ObjectNotFoundException(string.Format("Mail template for user (id={0}) was not found.", user.UserId));
            }
            // From and CC fall back to empty strings, so neither the logged parameters nor the
            // send call receive null.
            string from = template.From ?? string.Empty;
            string cc = template.CC ?? string.Empty;
            string subject = template.Subject;
            bool isHtml = user.HtmlMail;
            string body = isHtml ? template.HtmlBody : template.TextBody;
            MailPriority priority = template.Priority;

            TaskManager.WriteParameter("from", from);
            TaskManager.WriteParameter("cc", cc);
            TaskManager.WriteParameter("email", email);
            TaskManager.WriteParameter("subject", subject);
            TaskManager.WriteParameter("body", body);

            // The body is sent as the template stores it, with no template evaluation.
            var sendResult = MailHelper.SendMessage(from, email, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(user.UserId), priority, isHtml, attachments.ToArray(), template.AipLabelId);
            // A result of 0 counts as success; any other value is logged as an error code.
            if (sendResult == 0)
                TaskManager.Write("SendMessage OK");
            else
                TaskManager.WriteError("SendMessage error ", "error code", sendResult.ToString());
            TaskManager.WriteParameter("", sendResult);

            TaskManager.Write("End SendMessage");
        }
    }
}
